/*
 * View model for the Intune upload settings: the concurrency limit, the initial transfer size and
 * the maximum transfer size, each shown beside its default. It loads the current and default
 * values from the shared MptAppSettings. Edit opens a dialog on a copy of itself, so Cancel leaves
 * the shown values alone. Save writes the edited values back to the settings and persists them,
 * falling back to the defaults for any value left empty. It then updates its own properties so
 * bound views show what was saved.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Toolbox.Config;
using System.Threading.Tasks;
using Wpf.Ui;
using Wpf.Ui.Extensions;

namespace SelraTix.Toolbox.ViewModels
{
    internal partial class IntuneUploadSettings : ObservableObject
    {
        /// <summary>
        /// Shared settings object; the Upload section is read at construction and written by Edit.
        /// </summary>
        private readonly MptAppSettings _mptAppSettings;
        private readonly IContentDialogService _contentDialogService;

        [ObservableProperty]
        private int? _maximumConcurrency;
        [ObservableProperty]
        private int? _defaultMaximumConcurrency;
        [ObservableProperty]
        private long? _initialTransferSize;
        [ObservableProperty]
        private long? _defaultInitialTransferSize;
        [ObservableProperty]
        private long? _maximumTransferSize;
        [ObservableProperty]
        private long? _defaultMaximumTransferSize;

        /// <summary>
        /// Starts from the values currently stored in the settings, so the view matches what was
        /// last saved.
        /// </summary>
        public IntuneUploadSettings(MptAppSettings mptAppSettings, IContentDialogService contentDialogService)
        {
            _mptAppSettings = mptAppSettings;
            _contentDialogService = contentDialogService;

            _maximumConcurrency = _mptAppSettings.Intune.Upload.MaximumConcurrency;
            _defaultMaximumConcurrency = _mptAppSettings.Intune.Upload.DefaultMaximumConcurrency;
            _initialTransferSize = _mptAppSettings.Intune.Upload.InitialTransferSize;
            _defaultInitialTransferSize = _mptAppSettings.Intune.Upload.DefaultInitialTransferSize;
            _maximumTransferSize = _mptAppSettings.Intune.Upload.MaximumTransferSize;
            _defaultMaximumTransferSize = _mptAppSettings.Intune.Upload.DefaultMaximumTransferSize;
        }

        /// <summary>
        /// Copy constructor used only for the edit dialog; it copies the shown values rather than
        /// re-reading settings, so the dialog opens with exactly what the user sees.
        /// </summary>
        private IntuneUploadSettings(IntuneUploadSettings self, MptAppSettings mptAppSettings, IContentDialogService contentDialogService)
        {
            _mptAppSettings = mptAppSettings;
            _contentDialogService = contentDialogService;

            _maximumConcurrency = self.MaximumConcurrency;
            _defaultMaximumConcurrency = self.DefaultMaximumConcurrency;
            _initialTransferSize = self.InitialTransferSize;
            _defaultInitialTransferSize = self.DefaultInitialTransferSize;
            _maximumTransferSize = self.MaximumTransferSize;
            _defaultMaximumTransferSize = self.DefaultMaximumTransferSize;
        }

        [RelayCommand]
        private async Task Edit()
        {
            // A copy is edited so that cancelling leaves this instance unchanged and nothing needs
            // rolling back.
            IntuneUploadSettings editedSettings = new IntuneUploadSettings(this, _mptAppSettings, _contentDialogService);
            SimpleContentDialogCreateOptions dialogOptions = new SimpleContentDialogCreateOptions
            {
                Title = "Edit Intune upload settings",
                Content = editedSettings,
                PrimaryButtonText = "Save",
                CloseButtonText = "Cancel"
            };

            Wpf.Ui.Controls.ContentDialogResult result = await _contentDialogService.ShowSimpleDialogAsync(dialogOptions);

            if (result == Wpf.Ui.Controls.ContentDialogResult.Primary)
            {
                // An empty field means "use the default": if MaximumConcurrency is cleared to null
                // and DefaultMaximumConcurrency is 4, then 4 is stored and shown.
                int? maximumConcurrency = editedSettings.MaximumConcurrency ?? _mptAppSettings.Intune.Upload.DefaultMaximumConcurrency;
                long? initialTransferSize = editedSettings.InitialTransferSize ?? _mptAppSettings.Intune.Upload.DefaultInitialTransferSize;
                long? maximumTransferSize = editedSettings.MaximumTransferSize ?? _mptAppSettings.Intune.Upload.DefaultMaximumTransferSize;

                _mptAppSettings.Intune.Upload.MaximumConcurrency = maximumConcurrency;
                _mptAppSettings.Intune.Upload.InitialTransferSize = initialTransferSize;
                _mptAppSettings.Intune.Upload.MaximumTransferSize = maximumTransferSize;
                // Save runs after all three values are assigned, so one call persists them
                // together.
                _mptAppSettings.Intune.Save();

                // Setting the properties, not the fields, raises change notifications, so the
                // bound view refreshes; the defaults are not edited here.
                MaximumConcurrency = maximumConcurrency;
                InitialTransferSize = initialTransferSize;
                MaximumTransferSize = maximumTransferSize;
            }
        }
    }
}
