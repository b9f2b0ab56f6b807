/*
 * Shows a list of Intune apps from the view model passed as the navigation parameter. Keyboard
 * shortcuts focus the filter, reload with the filter text, or close. More apps are loaded as the
 * user scrolls down near the bottom.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Navigation;

namespace SelraTix.Toolbox.UI.Intune;

public sealed partial class IntuneAppsPage : Page
{
    private double _lastVerticalOffset;

    public IntuneAppsPage()
    {
        InitializeComponent();
    }

    internal IntuneApps ViewModel { get; private set; }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        // `as` leaves ViewModel null for a parameter of another type; Bindings.Update re-evaluates
        // the x:Bind bindings against it.
        ViewModel = e.Parameter as IntuneApps;
        Bindings.Update();
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        // Detaches the page from the view model once navigation leaves.
        ViewModel = null;
        Bindings.Update();
    }

    private void ControlFKeyboardAccelerator_Invoked(KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
    {
        args.Handled = true;
        FilterTextBox.Focus(FocusState.Keyboard);
        FilterTextBox.SelectAll();
    }

    private void F5KeyboardAccelerator_Invoked(KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
    {
        args.Handled = true;
        ViewModel.InitializeApps(FilterTextBox.Text);
    }

    private void EscapeKeyboardAccelerator_Invoked(KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
    {
        args.Handled = true;
        CloseIntuneApps();
    }

    private void BackKeyboardAccelerator_Invoked(KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
    {
        // While the filter box has any focus, the accelerator stays unhandled so the key reaches
        // the text box.
        if (FilterTextBox.FocusState != FocusState.Unfocused)
        {
            return;
        }

        args.Handled = true;
        CloseIntuneApps();
    }

    private void CloseIntuneApps()
    {
        if (ViewModel.CloseCommand.CanExecute(null))
        {
            ViewModel.CloseCommand.Execute(null);
        }
    }

    private void ScrollViewer_ViewChanged(object sender, ScrollViewerViewChangedEventArgs e)
    {
        if (ViewModel.Apps == null || ViewModel.Apps.Count == 0)
        {
            return;
        }

        var scrollViewer = (ScrollViewer)sender;
        var currentVerticalOffset = scrollViewer.VerticalOffset;
        // Saved before the comparison so the next event compares against this offset.
        var previousVerticalOffset = _lastVerticalOffset;
        _lastVerticalOffset = currentVerticalOffset;

        // Scrolling upward never loads more apps.
        if (currentVerticalOffset < previousVerticalOffset)
        {
            return;
        }

        // Loads within 10 units of the bottom: with ScrollableHeight 500, offset 492 loads and 480
        // does not.
        if (currentVerticalOffset >= scrollViewer.ScrollableHeight - 10)
        {
            ViewModel.LoadNextApps();
        }
    }
}
