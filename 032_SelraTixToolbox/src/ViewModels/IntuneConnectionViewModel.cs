/*
 * Tracks and drives the sign-in state of an Intune connection through an injected public client
 * application manager, exposing observable properties for a view to bind. The constructor fills
 * the editable settings from app settings, then runs a background task that opens the manager and
 * tries to restore a previous sign-in, moving the status from Loading to Connected, NotConnected
 * or Error. The manager's Open, called through InitAuthConnection, runs before sign-in, and again
 * after settings are edited so that it uses the new client and tenant IDs.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Commons;
using SelraTix.Toolbox.Config;
using SelraTix.Toolbox.Identity;
using SelraTix.Toolbox.Models;
using Wpf.Ui;
using Wpf.Ui.Controls;
using Wpf.Ui.Extensions;

namespace SelraTix.Toolbox.ViewModels;

internal partial class IntuneConnectionViewModel : ObservableObject
{
    private readonly MptAppSettings _appSettings;
    private readonly IContentDialogService _contentDialogService;
    private readonly IPublicClientApplicationManager _publicClientApplicationManager;

    public IntuneConnectionViewModel(
        MptAppSettings appSettings,
        IContentDialogService contentDialogService,
        IPublicClientApplicationManager publicClientApplicationManager)
    {
        _appSettings = appSettings;
        _contentDialogService = contentDialogService;
        _publicClientApplicationManager = publicClientApplicationManager;

        // Status stays Loading until the background task below settles it.
        ConnectionStatus = IntuneConnectionStatus.Loading;
        IsConnectionControlExpanded = true;

        IntuneConnectionSettings = new IntuneConnectionSettings
        {
            ApplicationId = _appSettings.Intune.Auth.ClientId,
            DefaultApplicationId = _appSettings.Intune.Auth.DefaultClientId,
            TenantId = _appSettings.Intune.Auth.TenantId,
            DefaultTenantId = _appSettings.Intune.Auth.DefaultTenantId,
        };

        // The constructor does not wait for this task, so any exception is caught inside it and
        // turned into the Error status. Otherwise it would be lost with the discarded task.
        _ = Task.Run(async () =>
        {
            try
            {
                await InitAuthConnection();
                var result = await _publicClientApplicationManager.GetLastAuthentication();
                // A null result means no earlier authentication is available, so the user must
                // sign in with the connect command.
                if (result is not null)
                {
                    OnSuccessfulConnection(result);
                }
                else
                {
                    ConnectionStatus = IntuneConnectionStatus.NotConnected;
                }
            }
            catch (Exception ex)
            {
                ConnectionStatus = IntuneConnectionStatus.Error;
                ConnectionError = ex.Message;
            }
        });
    }

    [ObservableProperty] private string? _connectionName;
    [ObservableProperty] private IntuneConnectionStatus _connectionStatus;
    [ObservableProperty] private string? _connectionError;
    [ObservableProperty] private bool _isConnectionControlExpanded;
    [ObservableProperty] private IntuneConnectionSettings? _intuneConnectionSettings;

    [RelayCommand]
    private async Task ConnectAsync()
    {
        try
        {
            // Open is only called when the manager reports it is not open, so a sign-in retry
            // reuses an already opened manager.
            if (!_publicClientApplicationManager.IsOpen)
            {
                await InitAuthConnection();
            }
            var result = await _publicClientApplicationManager.SignIn();
            OnSuccessfulConnection(result);
        }
        catch (Exception ex)
        {
            OnUnsuccessfulConnection(ex.Message);
        }
    }

    /// <summary>
    /// Open is passed the current ClientId and TenantId, so it must be called again after they
    /// change. The window handle is passed as a method rather than a value.
    /// </summary>
    private async Task InitAuthConnection()
    {
        await _publicClientApplicationManager.Open(
            _appSettings.Intune.Auth.ClientId,
            _appSettings.Intune.Auth.TenantId,
            _appSettings.Intune.Auth.Scopes,
            _appSettings.Intune.Auth.CacheFileName,
            _appSettings.AppDataDir,
            GetMainWindowHandle);
    }

    private void OnSuccessfulConnection(Microsoft.Identity.Client.AuthenticationResult result)
    {
        ConnectionName = result.Account.Username;
        ConnectionStatus = IntuneConnectionStatus.Connected;
        // The shown tenant is replaced with the one the account actually signed into. The
        // null-forgiving operator relies on the constructor having set the settings object.
        IntuneConnectionSettings!.TenantId = result.TenantId;
        IsConnectionControlExpanded = true;
    }

    private void OnUnsuccessfulConnection(string error)
    {
        ConnectionName = null;
        ConnectionStatus = IntuneConnectionStatus.Error;
        ConnectionError = error;
        IsConnectionControlExpanded = true;
    }

    private object GetMainWindowHandle()
    {
        // Returns the main window's native handle boxed as an object.
        var windowInteropHelper = new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow);
        return windowInteropHelper.Handle;
    }

    [RelayCommand]
    private async Task SignOutAsync()
    {
        await _publicClientApplicationManager.SignOut();
        ConnectionName = null;
        ConnectionError = null;
        // Restores the configured tenant that OnSuccessfulConnection had replaced.
        IntuneConnectionSettings!.TenantId = _appSettings.Intune.Auth.TenantId;
        ConnectionStatus = IntuneConnectionStatus.NotConnected;
    }

    [RelayCommand]
    private async Task EditConnectionSettingsAsync()
    {
        // The dialog edits a copy, so Cancel leaves the bound settings untouched. Its tenant is
        // reset to the configured value, not the signed-in one.
        var intuneConnectionSettings = new IntuneConnectionSettings(IntuneConnectionSettings!);
        intuneConnectionSettings.TenantId = _appSettings.Intune.Auth.TenantId;

        var contentDialogCreateOptions = new SimpleContentDialogCreateOptions
        {
            Title = "Edit Intune connection settings",
            Content = intuneConnectionSettings,
            PrimaryButtonText = "Save",
            CloseButtonText = "Cancel",
        };

        var result = await _contentDialogService.ShowSimpleDialogAsync(contentDialogCreateOptions);
        if (result == ContentDialogResult.Primary)
        {
#pragma warning disable CA1508 // Avoid dead conditional code
            // Empty fields fall back to the defaults; for example, clearing the application ID
            // saves DefaultClientId.
            var clientId = intuneConnectionSettings.ApplicationId.IsNotEmpty() ? intuneConnectionSettings.ApplicationId : _appSettings.Intune.Auth.DefaultClientId;
            var tenantId = intuneConnectionSettings.TenantId.IsNotEmpty() ? intuneConnectionSettings.TenantId : _appSettings.Intune.Auth.DefaultTenantId;
#pragma warning restore CA1508 // Avoid dead conditional code

            // Settings are written only when at least one ID differs from the stored value. The
            // bound settings are refreshed only in that case too.
            var needsToSaveAppSettings = false;
            if (!string.Equals(_appSettings.Intune.Auth.ClientId, clientId))
            {
                _appSettings.Intune.Auth.ClientId = clientId!;
                needsToSaveAppSettings = true;
            }
            if (!string.Equals(_appSettings.Intune.Auth.TenantId, tenantId))
            {
                _appSettings.Intune.Auth.TenantId = tenantId!;
                needsToSaveAppSettings = true;
            }
            if (needsToSaveAppSettings)
            {
                _appSettings.Save();
                IntuneConnectionSettings.ApplicationId = clientId;
                IntuneConnectionSettings.TenantId = tenantId;
            }

            // The manager is reopened even when nothing changed. On success the status becomes
            // NotConnected, so a fresh sign-in is needed. On failure the manager is closed and the
            // error is shown.
            try
            {
                await InitAuthConnection();
                ConnectionStatus = IntuneConnectionStatus.NotConnected;
                ConnectionError = null;
            }
            catch (Exception ex)
            {
                _publicClientApplicationManager.Close();
                OnUnsuccessfulConnection(ex.Message);
            }
        }
    }

    /// <summary>
    /// Loading covers the constructor's background restore. Error is set when that restore, a
    /// sign-in or a reopen after editing fails.
    /// </summary>
    internal enum IntuneConnectionStatus
    {
        Loading,
        NotConnected,
        Connected,
        Error,
    }
}
