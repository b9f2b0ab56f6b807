/*
 * Displays one PSADT function: the navigation parameter becomes Function, and bindings refresh on
 * Loaded so the view shows it.
 */
using CommunityToolkit.Mvvm.Input;
using MasterWrapper.UI.Commands;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Navigation;
using WinRT;

namespace MasterWrapper.UI.PsadtDocs;

/// <summary>
/// Detailed documentation for a single PSADT function.
/// </summary>
public sealed partial class PsadtFunctionPage : Page
{
    public PsadtFunctionPage()
    {
        this.InitializeComponent();
        this.Loaded += this.PsadtFunctionPage_Loaded;
    }

    internal PsadtFunctionItem Function { get; private set; }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        // A parameter of another type throws InvalidCastException here.
        this.Function = (PsadtFunctionItem)e.Parameter;
    }

    private void PsadtFunctionPage_Loaded(object sender, RoutedEventArgs e)
    {
        // Function raises no change notification, so bindings must be re-evaluated after it is
        // set.
        this.Bindings.Update();
    }
}
