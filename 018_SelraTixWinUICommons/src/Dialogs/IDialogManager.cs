using Microsoft.UI.Xaml.Controls;
using Windows.Foundation;
using Microsoft.Windows.Storage.Pickers;

namespace SelraTix.WinUI.Commons.Dialogs;

/// <summary>
/// Represents a service providing methods for showing various dialogs.
/// </summary>
public interface IDialogManager
{
    /// <summary>
    /// Shows a message dialog with a close button only.
    /// </summary>
    /// <param name="title">The title of the dialog window.</param>
    /// <param name="message">The message to be shown in the dialog message box.</param>
    /// <param name="closeButtonLabel">The text for the close button.</param>
    Task<ContentDialogResult> ShowDialogAsync(string title, string message, string closeButtonLabel);

    /// <summary>
    /// Shows a dialog with the specified message and button text values.
    /// </summary>
    /// <param name="title">The title of the dialog window.</param>
    /// <param name="message">The message to be shown in the dialog message box.</param>
    /// <param name="primaryButtonText">The text for the first button in the dialog, typically the 'positive' response.</param>
    /// <param name="closeButtonText">The text for the close button in the dialog, typically the 'negative' response.</param>
    Task<ContentDialogResult> ShowDialogAsync(string title, string message, string primaryButtonText, string closeButtonText);

    /// <summary>
    /// Shows a dialog with the specified message and button text values.
    /// </summary>
    /// <param name="title">The title of the dialog window.</param>
    /// <param name="message">The message to be shown in the dialog message box.</param>
    /// <param name="primaryButtonText">The text for the first button in the dialog, typically the 'positive' response.</param>
    /// <param name="secondaryButtonText">The text for the second button in the dialog.</param>
    /// <param name="closeButtonText">The text for the close button in the dialog, typically the 'negative' response.</param>
    Task<ContentDialogResult> ShowDialogAsync(string title, string message, string primaryButtonText, string secondaryButtonText, string closeButtonText);

    /// <summary>
    /// Shows a standard delete confirmation dialog.
    /// </summary>
    Task<ContentDialogResult> ShowDeleteConfirmation();

    /// <summary>
    /// Shows an error dialog with the specified content.
    /// </summary>
    /// <param name="content"> The content to be shown in the main content area of the dialog.</param>
    Task ShowErrorAsync(string content);
    /// <summary>
    /// Shows an error dialog with the specified title and content.
    /// </summary>
    /// <param name="title">The title of the dialog window.</param>
    /// <param name="content"> The content to be shown in the main content area of the dialog.</param>
    Task ShowErrorAsync(string title, string content);

    /// <summary>
    /// Shows a content dialog with the specified content.
    /// </summary>
    /// <param name="content">The content of the dialog</param>
    Task<ContentDialogResult> ShowDialogAsync(object content);

    /// <summary>
    /// Shows a progress dialog
    /// </summary>
    Task ShowProgressDialogAsync(IProgressDialog progressDialog);
    
    /// <summary>
    /// Opens a file dialog that allows the user to browse and pick files
    /// </summary>
    /// <param name="filters">Filters that define the files to be selected</param>
    IAsyncOperation<PickFileResult> PickFile(params string[] filters);

    /// <summary>
    /// Opens a folder picker; a null title or initial directory leaves the picker's defaults in
    /// place.
    /// </summary>
    IAsyncOperation<PickFolderResult> PickFolder(string title = null, string initialDirectory = null);
}

/// <summary>
/// Work shown inside a progress dialog started by ShowProgressDialogAsync.
/// </summary>
public interface IProgressDialog 
{ 
    /// <summary>
    /// Performs the work; the returned task signals when it has finished.
    /// </summary>
    Task Run(); 
}
