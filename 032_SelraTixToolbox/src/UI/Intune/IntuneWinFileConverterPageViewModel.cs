/*
 * Groups the convert and extract view models into one page view model. Both arrive through the
 * constructor and are exposed unchanged as read-only properties, so the page can bind to each
 * section separately.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.Commons.Interfaces;
using SelraTix.WinUI.Commons.Navigation;

namespace SelraTix.Toolbox.UI.Intune
{
    internal class IntuneWinFileConverterPageViewModel : ObservableObject, INavigableViewModel
    {
        private readonly IntuneConvertViewModel _intuneConvert;
        private readonly IntuneExtractViewModel _intuneExtract;
        public IntuneWinFileConverterPageViewModel(IntuneConvertViewModel intuneConvert, IntuneExtractViewModel intuneExtract)
        {
            _intuneConvert = intuneConvert;
            _intuneExtract = intuneExtract;
        }
        public IntuneConvertViewModel IntuneConvert => _intuneConvert;
        public IntuneExtractViewModel IntuneExtract => _intuneExtract;
    }
}
