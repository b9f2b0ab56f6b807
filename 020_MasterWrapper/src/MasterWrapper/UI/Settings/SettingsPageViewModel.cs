using CommunityToolkit.Mvvm.Messaging;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Settings;

/// <summary>
/// The Settings page. Each change is saved at once and announced with SettingsUpdatedMessage, naming
/// the setting.
/// </summary>
internal partial class SettingsPageViewModel : ObservableRecipient
{
    private readonly MwAppSettings _settings;
    private readonly IDialogManager _dialogManager;

    [ObservableProperty]
    private bool _promptToOpenFilesDirectory;

    [ObservableProperty]
    private bool _checkIfSaveDirectoryIsEmpty;

    [ObservableProperty]
    private bool _enablePSES;

    [ObservableProperty]
    private string? _userSnippetsFile;

    [ObservableProperty]
    private string? _processesToCloseExclusion;

    [ObservableProperty]
    private string? _detectionKey;

    public SettingsPageViewModel(MwAppSettings settings, IDialogManager dialogManager, AboutAppViewModel aboutApp)
    {
        _settings = settings;
        _dialogManager = dialogManager;
        AboutApp = aboutApp;

        _promptToOpenFilesDirectory = settings.PromptToOpenFilesDirectory;
        _checkIfSaveDirectoryIsEmpty = settings.CheckIfSaveDirectoryIsEmpty;
        _enablePSES = settings.EnablePSES;
        _userSnippetsFile = settings.UserSnippetsFile;
        _processesToCloseExclusion = settings.ProcessesToCloseExclusion;
        _detectionKey = settings.DetectionKey;
    }

    public AboutAppViewModel AboutApp { get; }

    partial void OnPromptToOpenFilesDirectoryChanged(bool value) => Update(nameof(MwAppSettings.PromptToOpenFilesDirectory), () => _settings.PromptToOpenFilesDirectory = value);

    partial void OnCheckIfSaveDirectoryIsEmptyChanged(bool value) => Update(nameof(MwAppSettings.CheckIfSaveDirectoryIsEmpty), () => _settings.CheckIfSaveDirectoryIsEmpty = value);

    partial void OnEnablePSESChanged(bool value) => Update(nameof(MwAppSettings.EnablePSES), () => _settings.EnablePSES = value);

    partial void OnUserSnippetsFileChanged(string? value) => Update(nameof(MwAppSettings.UserSnippetsFile), () => _settings.UserSnippetsFile = value);

    partial void OnProcessesToCloseExclusionChanged(string? value) => Update(nameof(MwAppSettings.ProcessesToCloseExclusion), () => _settings.ProcessesToCloseExclusion = value);

    partial void OnDetectionKeyChanged(string? value) => Update(nameof(MwAppSettings.DetectionKey), () => _settings.DetectionKey = value);

    [RelayCommand]
    private async Task EditDetectionKey()
    {
        var viewModel = new RegistryKeyDetectionMethodViewModel { KeyPath = DetectionKey };
        if (await _dialogManager.ShowDialogAsync(viewModel) == ContentDialogResult.Primary)
        {
            DetectionKey = viewModel.KeyPath;
        }
    }

    [RelayCommand]
    private async Task SelectUserSnippetsFile()
    {
        var result = await _dialogManager.PickFile(".json");
        if (result is not null)
        {
            UserSnippetsFile = result.Path;
        }
    }

    private void Update(string settingName, System.Action apply)
    {
        apply();
        _settings.Save();
        Messenger.Send(new SettingsUpdatedMessage(_settings, [settingName]));
    }
}
