using Microsoft.UI.Xaml.Controls;
using MasterWrapper.UI.MainMenu;
using MasterWrapper.UI.StartMenu;
using MasterWrapper.UI.Templates.HslItems;
using Windows.System;

namespace MasterWrapper.UI.Templates;

/// <summary>
/// An empty page that can be used on its own or navigated to within a Frame.
/// </summary>
public sealed partial class TemplatesPage : Page
{
    public TemplatesPage()
    {
        // InitializeComponent loads the page's XAML. Its named controls are null until this runs.
        InitializeComponent();
    }
}
