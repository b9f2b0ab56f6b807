/*
 * WinUI page code-behind that loads its markup, then exposes the view model from
 * ViewModelLocator.PsadtDocs for the markup's bindings.
 */
using CommunityToolkit.WinUI.Controls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;

namespace MasterWrapper.UI.PsadtDocs;

public sealed partial class PsadtFunctionsPage : Page
{
    internal PsadtDocsWindowViewModel ViewModel { get; }

    public PsadtFunctionsPage()
    {
        InitializeComponent();
        ViewModel = ViewModelLocator.PsadtDocs;
    }
}
