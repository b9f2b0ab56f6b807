/*
 * Tracks the Intune sign-in state shown in the UI and drives sign-in through the
 * client-application manager. The constructor opens the manager on a background task and restores
 * any earlier authentication, moving the status from Loading to Connected, NotConnected or Error.
 * The connect, sign-out and edit-settings commands update the observable fields and then raise
 * change notifications for ApplicationId and TenantId. Those two values are computed from the
 * settings and the connected tenant, not stored. The manager must be opened through
 * InitAuthConnection before SignIn is called, so ConnectAsync reopens it whenever IsOpen is false.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Commons;
using SelraTix.Logging;
using SelraTix.Toolbox.Config;
using SelraTix.Toolbox.Identity;
using SelraTix.Toolbox.ViewModels;
using Microsoft.Identity.Client;

namespace SelraTix.Toolbox.ViewModels
{
    internal partial class IntuneConnection : ObservableObject
    {
        /// <summary>
        /// Status shown in the UI. Only the constructor sets Loading, and it stays Loading until
        /// the background start-up work ends.
        /// </summary>
        internal enum IntuneConnectionStatus
        {
            Loading,
            NotConnected,
            Connected,
            Error

        }

        /// <summary>
        /// Source of the Intune.Auth values passed to Open and of the fallback values behind
        /// ApplicationId and TenantId.
        /// </summary>
        private readonly MptAppSettings _mptAppSettings;

        private readonly IPublicClientApplicationManager _publicClientApplicationManager;
        
        [ObservableProperty]
        private string _connectionName;

        [ObservableProperty]
        private IntuneConnectionStatus _connectionStatus;

        [ObservableProperty]
        private string _connectionError;

        [ObservableProperty] 
        private string _connectionTenantId;

        [ObservableProperty]
        private bool _isConnectionControlExpanded;

        public IntuneConnection(MptAppSettings mptAppSettings, IPublicClientApplicationManager publicClientApplicationManager)
        {
            _mptAppSettings = mptAppSettings;
            _publicClientApplicationManager = publicClientApplicationManager;

            // Loading is set before the background task starts, and the control is expanded so the
            // connection controls stay visible until a connection succeeds.
            ConnectionStatus = IntuneConnectionStatus.Loading;
            IsConnectionControlExpanded = true;

            // The task is started but not awaited, so the constructor returns at once and the
            // property changes below are raised from a thread-pool thread. Every exception is
            // caught inside the task.
            Task.Run(async () =>
            {
                try
                {
                    await InitAuthConnection();

                    // A null result means no earlier authentication could be restored, and the
                    // status becomes NotConnected.
                    var lastResult = await _publicClientApplicationManager.GetLastAuthentication();
                    if (lastResult != null)
                    {
                        OnSuccessfulConnection(lastResult);
                    }
                    else
                    {
                        ConnectionStatus = IntuneConnectionStatus.NotConnected;
                    }
                }
                catch (Exception ex)
                {
                    // On a start-up failure only the status and message change; the name and
                    // tenant stay unset.
                    ConnectionStatus = IntuneConnectionStatus.Error;
                    ConnectionError = ex.Message;
                    Logger.Error("Authentication failed", ex);
                }
            });
        }

        public string ApplicationId => _mptAppSettings.Intune.Auth.ClientId;

        /// <summary>
        /// Prefers the tenant from the last successful authentication and falls back to the
        /// configured tenant when none is held. For example, with configured tenant X: after
        /// connecting to tenant Y the value is Y, and after sign-out or a failure it is X again.
        /// </summary>
        public string TenantId => ConnectionTenantId.IsNotEmpty() ? ConnectionTenantId : _mptAppSettings.Intune.Auth.TenantId;

        [RelayCommand]
        private async Task ConnectAsync()
        {
            try
            {
                // Opens the manager only if it is not already open, for example when start-up
                // initialisation threw before completing.
                if (!_publicClientApplicationManager.IsOpen)
                {
                    await InitAuthConnection();
                }

                // Any exception from opening or signing in goes to OnUnsuccessfulConnection and is
                // not logged here.
                var authenticationResult = await _publicClientApplicationManager.SignIn();

                OnSuccessfulConnection(authenticationResult);
            }
            catch (Exception ex)
            {
                OnUnsuccessfulConnection(ex.Message);
            }
        }

        private async Task InitAuthConnection()
        {
            // GetMainWindowHandle is passed as a method group, not invoked here, so the window
            // handle is read only when the manager calls it.
            await _publicClientApplicationManager.Open(_mptAppSettings.Intune.Auth.ClientId,
                _mptAppSettings.Intune.Auth.TenantId, _mptAppSettings.Intune.Auth.Scopes,
                _mptAppSettings.Intune.Auth.CacheFileName, _mptAppSettings.AppDataDir, GetMainWindowHandle);
        }

        private void OnSuccessfulConnection(AuthenticationResult result)
        {
            ConnectionName = result.Account.Username;
            ConnectionStatus = IntuneConnectionStatus.Connected;
            ConnectionTenantId = result.TenantId;
            IsConnectionControlExpanded = false;

            // ApplicationId and TenantId are computed properties that the generated setters do not
            // notify, so they are raised by hand after each change.
            OnPropertyChanged(nameof(ApplicationId));
            OnPropertyChanged(nameof(TenantId));
        }

        private void OnUnsuccessfulConnection(string error)
        {
            // Clearing the tenant makes TenantId fall back to the configured value, and the
            // control is re-expanded so the user can retry.
            ConnectionName = null;
            ConnectionStatus = IntuneConnectionStatus.Error;
            ConnectionTenantId = null;
            ConnectionError = error;
            IsConnectionControlExpanded = true;

            OnPropertyChanged(nameof(ApplicationId));
            OnPropertyChanged(nameof(TenantId));
        }

        [RelayCommand]
        private async Task SignOutAsync()
        {
            // SignOut is awaited first; if it throws, the fields below stay unchanged and the
            // exception leaves the command. The expanded state is not touched.
            await _publicClientApplicationManager.SignOut();

            ConnectionName = null;
            ConnectionError = null;
            ConnectionTenantId = null;
            ConnectionStatus = IntuneConnectionStatus.NotConnected;

            OnPropertyChanged(nameof(ApplicationId));
            OnPropertyChanged(nameof(TenantId));
        }

        [RelayCommand]
        private async Task EditConnectionSettings()
        {
            // Resolves the settings view model from the default IoC container and awaits its
            // partial-edit command, which shows the dialog and returns after it closes.
            var intuneConnectionSettings = Ioc.Default.GetService<IntuneConnectionSettings>();
            await intuneConnectionSettings.EditPartialConnectionSettingsCommand.ExecuteAsync(null);

            OnPropertyChanged(nameof(ApplicationId));
            OnPropertyChanged(nameof(TenantId));
        }

        private object GetMainWindowHandle()
        {
            // WindowInteropHelper.Handle is zero if the main window's native window has not been
            // created yet. The handle is returned boxed as object.
            var windowInteropHelper = new WindowInteropHelper(Application.Current.MainWindow);

            return windowInteropHelper.Handle;
        }
    }
}
