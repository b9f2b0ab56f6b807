using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using WinUI.TableView;

namespace SelraTix.Toolbox.UI.InstalledApps;

/// <summary>
/// The list of installed apps. The filter text narrows the rows through the scan's own filter;
/// clicking a row opens the app's page; the selection drives the copy commands.
/// </summary>
public sealed partial class InstalledAppsPage : Page
{
    private CancellationTokenSource? _filterCancellationTokenSource;

    public InstalledAppsPage()
    {
        InitializeComponent();
        ViewModel = ViewModelLocator.InstalledApps;

        FilterTextBox.TextChanged += FilterTextBox_TextChanged;
        AppsTable.FilterDescriptions.Add(new FilterDescription(string.Empty, item => ViewModel.Filter(FilterTextBox.Text, item!)));
        AppsTable.SelectionChanged += AppsTable_SelectionChanged;
        AppsTable.ItemClick += AppsTable_ItemClick;
    }

    internal InstalledAppsPageViewModel ViewModel { get; }

    private async void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        // The rows are filtered once the text has stayed unchanged for 250 ms.
        _filterCancellationTokenSource?.Cancel();
        _filterCancellationTokenSource = new CancellationTokenSource();
        try
        {
            await Task.Delay(250, _filterCancellationTokenSource.Token);
        }
        catch
        {
            return;
        }

        _filterCancellationTokenSource = null;
        AppsTable.RefreshFilter();
    }

    private void AppsTable_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // No selection is passed as null, which the copy commands read as "nothing selected".
        ViewModel.SelectedApps = AppsTable.SelectedItems.Count > 0 ? AppsTable.SelectedItems.ToList() : null;
        ViewModel.CopyUninstallStringsCommand.NotifyCanExecuteChanged();
        ViewModel.CopyQuietUninstallStringsCommand.NotifyCanExecuteChanged();
        ViewModel.CopyPSADTV3UninstallScriptsCommand.NotifyCanExecuteChanged();
        ViewModel.CopyPSADTV4UninstallScriptsCommand.NotifyCanExecuteChanged();
    }

    private void AppsTable_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (e.ClickedItem is InstalledApp app)
        {
            ViewModel.OpenAppCommand.Execute(app);
        }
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
        ViewModel.ReadAppsCommand.Execute(null);
    }
}
