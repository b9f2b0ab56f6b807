/*
 * View model for the signing settings window. It builds three signing method view models over one
 * shared SigningSettings object, preselects the one whose type name was stored, and combines its
 * own validation with that of the selected method. Sign, and Save when SignOnSaveSettings is set,
 * close the window, store the settings and save pending package edits through the menu's save
 * command. Only then do they run DoSign in the background, which closes the database, signs the
 * file on disk, and always reopens it and announces the refresh.
 */
using System;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Commons.Config;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Events;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.Signature;
using SelraTix.ViewModels;

namespace SelraTix.UI.MSISigning
{
    internal class MsiSigningViewModel : WindowViewModel
    {
        #region Constructor

        private readonly SigningSettings _signingSettingsConfig;
        private readonly GenericStatusBarViewModel _genericStatusBarViewModel;
        private readonly MenuViewModel _menuViewModel;

        public MsiSigningViewModel(bool validateOnOpen = false)
        {
            _signingSettingsConfig = DependencyManager.Find<SigningSettings>();
            _genericStatusBarViewModel = DependencyManager.Find<GenericStatusBarViewModel>();
            _menuViewModel = DependencyManager.Find<MenuViewModel>();

            SaveCommand = new AsyncCommandDelegate(Save);
            SignCommand = new AsyncCommandDelegate(Sign);
            CancelCommand = new CommandDelegate(Cancel);

            // A missing EnableSigning value counts as false. This assignment goes through the
            // setter, whose ClearErrors calls find no selected method yet.
            EnableSigning = DependencyManager.Find<SigningSettings>().EnableSigning ?? false;

            // Certificate thumbprint is the default sign method, because it needs to be able to
            // sign when no previous config exists
            CertificateThumbprintViewModel certificateStore = new CertificateThumbprintViewModel(_signingSettingsConfig);
            CertificateFileViewModel certificateFile = new CertificateFileViewModel(_signingSettingsConfig);
            TrustedSigningViewModel trustedSigning = new TrustedSigningViewModel(_signingSettingsConfig);
            // All three methods share one settings object, so whichever one is saved writes its
            // fields into the same configuration.
            SigningMethods = new ObservableList<SigningMethodViewModel>{certificateFile, certificateStore, trustedSigning};

            // The stored value is a type name. An empty value or "CertificateThumbprintViewModel"
            // selects the store method. A name matching none of the three leaves the selection
            // null, which the required validator on SelectedSigningMethod then rejects.
            if (_signingSettingsConfig.SelectedSigningMethod.IsEmpty()
                || _signingSettingsConfig.SelectedSigningMethod.Equals(certificateStore.GetType().Name))
                SelectedSigningMethod = certificateStore;
            else if (_signingSettingsConfig.SelectedSigningMethod.Equals(certificateFile.GetType().Name))
                SelectedSigningMethod = certificateFile;
            else if (_signingSettingsConfig.SelectedSigningMethod.Equals(trustedSigning.GetType().Name))
                SelectedSigningMethod = trustedSigning;

            if (validateOnOpen)
                Validate();
        }


        #endregion

        #region Browse

        public ICommand OpenBrowseWindowCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ICommand SaveCommand { get; private set; }

        public IAsyncCommand SignCommand { get; private set; }

        private bool _enableSigning;
        public bool EnableSigning
        {
            get { return _enableSigning; }
            set
            {
                // Errors from the previous state are cleared before the change, so messages for
                // fields that no longer apply do not linger.
                _selectedSigningMethod?.ClearErrors();
                ClearErrors();

                SetProperty(ref _enableSigning, value);
            }
        }

        private SigningMethodViewModel _selectedSigningMethod;
        [PropertyValidator("SelectedSigningMethod", Validator = typeof(FieldRequiredValidator),
            Error = "Signing method is required.", UpdateSourceOnError = true)]
        public SigningMethodViewModel SelectedSigningMethod
        {
            get { return _selectedSigningMethod; }
            set
            {
                // Errors are cleared on the outgoing method before switching, so its messages do
                // not remain on the window's error state.
                _selectedSigningMethod?.ClearErrors();
                ClearErrors();

                SetProperty(ref _selectedSigningMethod, value);
            }
        }

        private ObservableList<SigningMethodViewModel> _signingMethods;
        public ObservableList<SigningMethodViewModel> SigningMethods
        {
            get { return _signingMethods; }
            set { SetProperty(ref _signingMethods, value); }
        }

        /// <summary>
        /// When a caller sets this flag, Save goes on to save the package and sign it after storing
        /// the settings.
        /// </summary>
        public bool SignOnSaveSettings { get; set; }

        #endregion

        #region Validation

        /// <summary>
        /// This hides the base member, so it only applies to callers holding this type. It reports
        /// errors from either this view model or the selected method.
        /// </summary>
        public new bool HasErrors
        {
            get { return base.HasErrors || (_selectedSigningMethod?.HasErrors ?? false); }
        }

        /// <summary>
        /// Validates this view model's own properties, then the selected method's. Like HasErrors,
        /// it only applies through this type.
        /// </summary>
        public new void Validate()
        {
            base.Validate();
            _selectedSigningMethod?.Validate();
        }

        #endregion

        #region Commands

        private async Task Sign()
        {
            // Transforms are not signed; the command returns without any message.
            if (MsiDatabaseManager.GetDatabase().IsTransform)
                return;

            Validate();
            if (HasErrors)
                return;

            // The window closes before any saving, and the settings are stored before the package
            // save.
            CloseWindow();

            SaveSettings();
            // Settings and pending edits are saved first because the package file is signed on
            // disk, not in memory; the save shows its own progress dialog, from the UI thread.
            if (_menuViewModel.MenuCommands.SaveFileCommand.CanExecute(true))
                await _menuViewModel.MenuCommands.SaveFileCommand.ExecuteAsync(true);

            //The file still has unsaved changes
            if (_menuViewModel.MenuCommands.SaveFileCommand.CanExecute(true))
                return;

            // DoSign runs in the background behind a progress dialog that shows "Signing...".
            await ActionWithProgressDialog.Create()
                .WithInitialMessage("Signing...")
                .InvokeBackground(awpd => DoSign());
        }

        private void DoSign()
        {
            MsiDatabase currentDatabase = MsiDatabaseManager.GetDatabase();
            string msiFilePath = currentDatabase.MsiFilePath;

            // The database is closed before signing and reopened in finally, so it is reopened
            // even if the signing throws. The exception still propagates after the reopen.
            currentDatabase.Close();

            try
            {
                _selectedSigningMethod?.Sign(msiFilePath);

                // The status message is stamped with the local time, for example "14:05:09".
                StatusBarUpdateModel statusBarUpdateModel =
                    new StatusBarUpdateModel(DateTime.Now.ToString("HH:mm:ss"), "MSI was successfully signed.");
                _genericStatusBarViewModel.UpdateStatusBar(statusBarUpdateModel);
            }
            finally
            {
                //The signing tool loads the file to recalculate the DB hash, so we need to reload the DB
                currentDatabase.OpenDatabase(msiFilePath, null);

                // Notify all listeners that we refreshed the database
                DependencyManager.Find<ApplicationEventManager>().PublishEvent(new DatabaseRefreshedEvent());
            }
        }

        private async Task Save()
        {
            // Validation only runs when signing is enabled. With signing disabled, the old errors
            // are cleared so that settings with incomplete method fields can still be saved.
            if (_enableSigning)
                Validate();
            else
            {
                _selectedSigningMethod?.ClearErrors();
                ClearErrors();
            }

            if (HasErrors)
                return;

            // Settings are stored before the window closes, so an error check that fails keeps the
            // window open with nothing saved.
            SaveSettings();
            CloseWindow();

            if (SignOnSaveSettings)
            {
                // As in Sign: pending edits are saved first, from the UI thread.
                if (_menuViewModel.MenuCommands.SaveFileCommand.CanExecute(true))
                    await _menuViewModel.MenuCommands.SaveFileCommand.ExecuteAsync(true);

                //The file still has unsaved changes
                if (_menuViewModel.MenuCommands.SaveFileCommand.CanExecute(true))
                    return;

                await ActionWithProgressDialog.Create().WithInitialMessage("Signing...")
                    .InvokeBackground(awpd =>
                    {
                        DoSign();
                    });
            }
        }

        private void SaveSettings()
        {
            // Stores the flag and the selected method's type name, for example
            // "CertificateFileViewModel", then lets the method write its own fields before the
            // shared configuration is persisted.
            _signingSettingsConfig.EnableSigning = EnableSigning;
            if (_selectedSigningMethod != null)
            {
                _signingSettingsConfig.SelectedSigningMethod = _selectedSigningMethod.GetType().Name;
                _selectedSigningMethod.Save();
            }

            _signingSettingsConfig.Save(true, false);
        }

        private void Cancel()
        {
            // Closes without calling SaveSettings, so this view model writes nothing into the
            // shared settings.
            CloseWindow();
        }

        #endregion
    }
}
