using SelraTix.Toolbox.Config;
using SelraTix.WinUI.Commons.Dialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.Intune;

/// <summary>
/// View model for Intune upload settings.
/// </summary>
internal partial class IntuneUploadSettingsViewModel : ObservableObject
{
    /// <summary>
    /// The <see cref="MptAppSettings"/> object containing the application settings.
    /// </summary>
    private readonly MptAppSettings _mptAppSettings;

    /// <summary>
    /// The <see cref="IDialogManager"/> interface used to display dialogs.
    /// </summary>
    private readonly IDialogManager _dialogManager;

    /// <summary>
    /// Gets or sets the current configured maximum concurrency override, if any.
    /// </summary>
    [ObservableProperty]
    public partial int? MaximumConcurrency { get; set; }

    /// <summary>
    /// Gets or sets the default maximum concurrency from local Azure Storage settings.
    /// </summary>
    [ObservableProperty]
    public partial int? DefaultMaximumConcurrency { get; set; }

    /// <summary>
    /// Gets or sets the current configured initial transfer size override, if any.
    /// </summary>
    [ObservableProperty]
    public partial long? InitialTransferSize { get; set; }

    /// <summary>
    /// Gets or sets the default initial transfer size from local Azure Storage settings.
    /// </summary>
    [ObservableProperty]
    public partial long? DefaultInitialTransferSize { get; set; }

    /// <summary>
    /// Gets or sets the current configured maximum transfer size override, if any.
    /// </summary>
    [ObservableProperty]
    public partial long? MaximumTransferSize { get; set; }

    /// <summary>
    /// Gets or sets the default maximum transfer size from local Azure Storage settings.
    /// </summary>
    [ObservableProperty]
    public partial long? DefaultMaximumTransferSize { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="IntuneUploadSettingsViewModel"/> class.
    /// </summary>
    /// <param name="mptAppSettings">Contains the application settings.</param>
    /// <param name="dialogManager">Shows dialogs.</param>
    public IntuneUploadSettingsViewModel
    (
        MptAppSettings mptAppSettings,
        IDialogManager dialogManager
    )
    {
        _mptAppSettings = mptAppSettings;
        _dialogManager = dialogManager;

        // Each setting is loaded as a pair: the override, which may be null, and the default from
        // local Azure Storage settings, so the dialog can show the default when no override is
        // set.
        MaximumConcurrency = _mptAppSettings.Intune.Upload.MaximumConcurrency;
        DefaultMaximumConcurrency = _mptAppSettings.Intune.Upload.DefaultMaximumConcurrency;

        InitialTransferSize = _mptAppSettings.Intune.Upload.InitialTransferSize;
        DefaultInitialTransferSize = _mptAppSettings.Intune.Upload.DefaultInitialTransferSize;

        MaximumTransferSize = _mptAppSettings.Intune.Upload.MaximumTransferSize;
        DefaultMaximumTransferSize = _mptAppSettings.Intune.Upload.DefaultMaximumTransferSize;
    }

    /// <summary>
    /// Copies the settings from the specified object.
    /// </summary>
    /// <param name="self">The source object to copy settings from.</param>
    private IntuneUploadSettingsViewModel(IntuneUploadSettingsViewModel self)
    {
        // Copies share the same settings object and dialog manager but hold their own values, so
        // edits in the dialog touch neither this view model nor the settings until confirmed.
        _mptAppSettings = self._mptAppSettings;
        _dialogManager = self._dialogManager;

        MaximumConcurrency = self.MaximumConcurrency;
        DefaultMaximumConcurrency = self.DefaultMaximumConcurrency;

        InitialTransferSize = self.InitialTransferSize;
        DefaultInitialTransferSize = self.DefaultInitialTransferSize;

        MaximumTransferSize = self.MaximumTransferSize;
        DefaultMaximumTransferSize = self.DefaultMaximumTransferSize;
    }

    /// <summary>
    /// Shows the dialog for editing Intune package upload settings.
    /// </summary>
    /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
    [RelayCommand]
    private async Task Edit()
    {
        // The dialog is bound to a copy so that Cancel discards edits simply by dropping it.
        IntuneUploadSettingsViewModel editedSettings = new(this);
        ContentDialogResult result = await _dialogManager.ShowDialogAsync(editedSettings);

        if (result is ContentDialogResult.Primary)
        {
            // A field cleared in the dialog falls back to the default, so the saved value is the
            // default rather than null; it stays null only if the default is null too.
            int? maximumConcurrency =
                editedSettings.MaximumConcurrency ??
                _mptAppSettings.Intune.Upload.DefaultMaximumConcurrency;

            long? initialTransferSize =
                editedSettings.InitialTransferSize ??
                _mptAppSettings.Intune.Upload.DefaultInitialTransferSize;

            long? maximumTransferSize =
                editedSettings.MaximumTransferSize ??
                _mptAppSettings.Intune.Upload.DefaultMaximumTransferSize;

            // Settings are written before saving and the shown values are updated last, so the
            // page only reflects values that went through the save call.
            _mptAppSettings.Intune.Upload.MaximumConcurrency = maximumConcurrency;
            _mptAppSettings.Intune.Upload.InitialTransferSize = initialTransferSize;
            _mptAppSettings.Intune.Upload.MaximumTransferSize = maximumTransferSize;

            _mptAppSettings.Intune.Save(true, false);

            // Updating the displayed properties after saving keeps the page in step with what the
            // next Edit copy will start from.
            MaximumConcurrency = maximumConcurrency;
            InitialTransferSize = initialTransferSize;
            MaximumTransferSize = maximumTransferSize;
        }
    }
}
