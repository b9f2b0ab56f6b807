using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Commands;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.Intune;

public partial class IntuneWinFileConverterPage : Page
{
    /// <summary>
    /// Both view models come from ViewModelLocator rather than being created here, so state
    /// survives navigating away from the page and back.
    /// </summary>
    public IntuneWinFileConverterPage()
    {
        InitializeComponent();
        // Assigned after InitializeComponent; x:Bind reads these only when bindings initialize on
        // load.
        IntuneConvert = ViewModelLocator.IntuneWinFileConverterPage.IntuneConvert;
        IntuneExtract = ViewModelLocator.IntuneWinFileConverterPage.IntuneExtract;
    }

    /// <summary>
    /// The Intune package conversion ViewModel.
    /// </summary>
    internal IntuneConvertViewModel IntuneConvert { get; }
	
	/// <summary>
	/// The Intune App Extractor ViewModel.
	/// </summary>
	internal IntuneExtractViewModel IntuneExtract { get; }
}
