using System.Collections.ObjectModel;
using Microsoft.Windows.Storage.Pickers;
using SelraTix.Commons;
using SelraTix.Intune;
using SelraTix.Logging;
using SelraTix.Toolbox.UI.Messages;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.Intune;

/// <summary>
/// View model a single Intune Upload on the Intune tenant.
/// </summary>
internal partial class IntuneUpload : ObservableRecipient
{
    /// <summary>
    /// Field for the Intune tenant to which the app will be added.
    /// </summary>
    private readonly IntuneTenant _tenant;

    /// <summary>
    /// Gets or sets the observable collection of <see cref="IntuneApp"/> objects
    /// representing the .intunewin apps.
    /// </summary>
    [ObservableProperty]
    public partial ObservableCollection<IntuneApp> Apps { get; set; } = [];

    /// <summary>
    /// Gets or sets a value indicating whether the Apps cards are expanded.
    /// </summary>
    [ObservableProperty]
    public partial bool IsAppsExpanded { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="IntuneUpload"/> class.
    /// </summary>
    /// <param name="tenant">The Intune tenant to which the app will be added.</param>
    public IntuneUpload(IntuneTenant tenant)
    {
        // The registration keeps this view model reachable from the messenger, which is how it
        // answers the close prompt while uploads run.
        _tenant = tenant;

        // Register the message to receive AppClosingMessage
        Messenger.Register<IntuneUpload, AppClosingMessage>(this, (r, m) => r.Receive(m));
    }

    /// <summary>
    /// Adds an app package to the tenant.
    /// </summary>
    /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
    [RelayCommand]
    private async Task AddPackage()
    {
        // The picker offers the raw installer types as well as .intunewin, so IntuneApp.Initialize
        // is the step that has to turn any of these into an uploadable package.
        PickFileResult fileResult =
            await _tenant.DialogManager.PickFile([".intunewin", ".exe", ".msi", ".mst", ".msp", ".ps1"]);

        if (fileResult is null || string.IsNullOrEmpty(fileResult.Path))
        {
            return;
        }

        IntuneApp app = new(_tenant, fileResult.Path);

        // The card is added before initialization so it shows while the package is prepared; every
        // failure path below removes it again, so a failed add leaves the list as it was.
        Apps.Add(app);
        IsAppsExpanded = true;

        try
        {
            await app.Initialize();
        }
        catch (Exception ex)
        {
            // A cancellation is a user choice, not a fault, so only other exceptions are logged;
            // the dialog still shows the cancellation's own message.
            if (ex is not IntuneAppInitializationCancelledException)
            {
                Logger.Error("Failed to prepare selected intunewin package for Intune upload review.", ex);
            }

            Apps.Remove(app);
            // Returns to the tenant view in case the failed app's page was opened while it was
            // being prepared.
            _tenant.NavigationService.Navigate(_tenant);

            // Long paths get a specific hint only when the processing error's inner exception is a
            // path-length failure for this file; any other processing error falls through to the
            // generic message.
            string dialogMessage =
                ex is IntunewinProcessingException processingException
                    && processingException.InnerException.IsFilePathTooLongException(fileResult.Path)
                ? "Path needed to read the metadata of the selected .intunewin file is too long. " +
                  "Please move the file to a directory with a shorter path or enable " +
                  "long path support in Windows and try again."
                : ex is IntuneAppInitializationCancelledException
                    ? ex.Message
                    : "Unable to initialize application details.";

            // A cancellation with an empty message shows no dialog, so a silent cancel stays
            // silent.
            if (dialogMessage.IsNotEmpty())
            {
                await _tenant.DialogManager.ShowErrorAsync(dialogMessage);
            }
        }
    }

    /// <summary>
    /// Opens the selected Intune app.
    /// </summary>
    /// <param name="selectedApp">The selected Intune app to open.</param>
    [RelayCommand]
    private void OpenApp(IntuneApp selectedApp)
    {
        // Navigate to the selected IntunePackageApp view
        _tenant.NavigationService.Navigate(selectedApp);
    }

    /// <summary>
    /// Closes the currently open Intune app.
    /// </summary>
    [RelayCommand]
    private void CloseApp()
    {
        // Closing an app is navigating back to the tenant view; the app stays in Apps.
        _tenant.NavigationService.Navigate(_tenant);
    }

    /// <summary>
    /// Deletes the selected Intune app after user confirmation.
    /// </summary>
    /// <param name="selectedApp">The Intune app selected for deletion.</param>
    /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
    [RelayCommand(CanExecute = nameof(CanDeleteApp))]
    private async Task DeleteApp(IntuneApp selectedApp)
    {
        // Prompt the user for confirmation
        ContentDialogResult result = await _tenant.DialogManager.ShowDialogAsync
        (
            "Confirm application deletion",
            "Are you sure you want to delete this application from the SelraTix Toolbox? " +
            "This action will not delete the app from Intune.",
            "Yes", "No"
        );

        // Check if the user confirmed
        if (result is ContentDialogResult.Primary)
        {
            // Remove the app from the collection
            Apps.Remove(selectedApp);
            // Leaves the removed app's page, which would otherwise stay on screen with no card
            // behind it.
            _tenant.NavigationService.Navigate(_tenant);
        }
    }

    /// <summary>
    /// Determines whether the delete command can execute for the selected app.
    /// </summary>
    /// <param name="selectedApp">The currently selected app.</param>
    /// <returns>
    /// <c>true</c> if the app can be deleted; otherwise, <c>false</c>.
    /// </returns>
    private bool CanDeleteApp(IntuneApp selectedApp)
    {
        // Allow delete only if an app is selected and it's not currently being processed
        return selectedApp is not null && !selectedApp.IsProcessing;
    }

    /// <summary>
    /// Receives and processes the <see cref="AppClosingMessage"/>.
    /// </summary>
    /// <param name="message">The message containing reply functionality.</param>
    private void Receive(AppClosingMessage message)
    {
        // Check if any app in Apps is determinate and processing
        if (Apps.Any(app => app.IsDeterminateProcessing))
        {
            // Send a reply with a message to display
            message.Reply("Your Intune package is still uploading. Do you want to close the application?");
        }
    }
}
