/*
 * Holds the code-behind for a dialog that edits a log path, plus its view model. The dialog
 * reaches the view model through its DataContext. The view model holds the path as an observable
 * property and offers a fixed list of suggested locations.
 */
using System.Collections.Immutable;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;

namespace MasterWrapper.UI.Config;

public sealed partial class EditLogPathDialog : UserControl
{
    public EditLogPathDialog()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Null when the DataContext is missing or of another type.
    /// </summary>
    internal EditLogPathDialogViewModel? ViewModel => DataContext as EditLogPathDialogViewModel;

    private void ComboBox_CharacterReceived(UIElement sender, CharacterReceivedRoutedEventArgs args)
    {
        // When typing leaves the box's text empty, the selection is dropped so no earlier
        // suggestion stays chosen.
        if (sender is ComboBox c && string.IsNullOrEmpty(c.Text))
            c.SelectedItem = null;
    }
}

internal partial class EditLogPathDialogViewModel : ObservableObject
{
    [ObservableProperty]
    private string _logPath;
    
    /// <summary>
    /// The $-prefixed tokens stay literal text here; nothing in this class expands them.
    /// </summary>
    private static readonly ImmutableList<string> LogLocationConfig = ["$envWinDir\\Logs\\Software", "$envProgramData\\Microsoft\\IntuneManagementExtension\\Logs"];
    
    public static ImmutableList<string> LogLocations => LogLocationConfig;
}
