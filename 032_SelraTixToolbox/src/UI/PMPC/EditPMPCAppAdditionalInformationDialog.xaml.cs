/*
 * Code-behind for a dialog control that loads its XAML and offers typed access to its data
 * context.
 */
using SelraTix.WinUI.Commons.Controls;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.PMPC;

public sealed partial class EditPMPCAppAdditionalInformationDialog : UserControl
{
    public EditPMPCAppAdditionalInformationDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Returns null when DataContext is unset or holds another type, so callers must check before
    /// use.
    /// </summary>
    internal PMPCAppAdditionalInformation? ViewModel => DataContext as PMPCAppAdditionalInformation;
}
