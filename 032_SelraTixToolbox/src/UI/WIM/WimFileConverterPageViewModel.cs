/*
 * Page view model that holds the WIM convert and extract view models supplied by its constructor
 * and exposes them read-only for the page to bind each section to.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.Toolbox.UI.WIM;
using SelraTix.WinUI.Commons.Navigation;

namespace SelraTix.Toolbox.UI.WIM;

internal class WimFileConverterPageViewModel : ObservableObject, INavigableViewModel
{
    private readonly WimConvertViewModel _wimConvert;
    private readonly WimExtractViewModel _wimExtract;

    public WimFileConverterPageViewModel(WimConvertViewModel wimConvert, WimExtractViewModel wimExtract)
    {
        _wimConvert = wimConvert;
        _wimExtract = wimExtract;
    }

    public WimConvertViewModel WimConvert => _wimConvert;

    public WimExtractViewModel WimExtract => _wimExtract;
}
