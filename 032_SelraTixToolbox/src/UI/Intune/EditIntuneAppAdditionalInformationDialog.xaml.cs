/*
 * Code-behind that loads its XAML markup and exposes its DataContext as a typed view model.
 */
using SelraTix.WinUI.Commons.Controls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Windows.Graphics;

namespace SelraTix.Toolbox.UI.Intune;

public sealed partial class EditIntuneAppAdditionalInformationDialog : UserControl
{

    public EditIntuneAppAdditionalInformationDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Returns null, rather than throwing, when DataContext is unset or holds another type.
    /// </summary>
    internal IntuneAppAdditionalInformation ViewModel => DataContext as IntuneAppAdditionalInformation;

}
