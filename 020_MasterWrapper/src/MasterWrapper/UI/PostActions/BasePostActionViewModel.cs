using System;
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.AppDeployToolkit;
using SelraTix.Commons;

namespace MasterWrapper.UI.PostActions;

/// <summary>
/// A post-action section (after install, uninstall or repair): a custom message, the restart prompt
/// and the registry key of the app detection command. The constructor's selector picks the section
/// of the script. A new project's detection key starts as the one set in the settings.
/// </summary>
internal abstract partial class BasePostActionViewModel : AbstractAppDeployToolkitViewModel
{
    private readonly Func<AppDeployToolkitProject, IPostInstallPhaseFragment?> _fragmentSelector;
    private readonly MwAppSettings _settings;

    [ObservableProperty]
    private bool _showCustomMessage;

    [ObservableProperty]
    private string? _customMessageText;

    [ObservableProperty]
    private bool _showInstallationRestartPrompt;

    [ObservableProperty]
    private bool _countdown;

    [ObservableProperty]
    private int _countdownSeconds;

    [ObservableProperty]
    private int _countdownNoHideSeconds;

    [ObservableProperty]
    private bool _hasAppDetectionCommand;

    [ObservableProperty]
    private string? _detectionKey;

    protected BasePostActionViewModel(MwAppSettings settings, Func<AppDeployToolkitProject, IPostInstallPhaseFragment?> fragmentSelector)
    {
        _settings = settings;
        _fragmentSelector = fragmentSelector;
    }

    protected override void DoRead(AppDeployToolkitProject project, ProjectAction projectAction)
    {
        var fragment = _fragmentSelector(project)!;
        ShowCustomMessage = fragment.ShowInstallPromptCommand.ShowCustomMessage;
        CustomMessageText = fragment.ShowInstallPromptCommand.CustomMessageText;
        ShowInstallationRestartPrompt = fragment.ShowInstallRestartPromptCommand.ShowInstallationRestartPrompt;
        Countdown = fragment.ShowInstallRestartPromptCommand.Countdown;
        CountdownSeconds = fragment.ShowInstallRestartPromptCommand.CountdownSeconds;
        CountdownNoHideSeconds = fragment.ShowInstallRestartPromptCommand.CountdownNoHideSeconds;
        HasAppDetectionCommand = fragment.AppDetectionCommand is not null;
        DetectionKey = fragment.AppDetectionCommand?.DetectionKey;
        if (HasAppDetectionCommand && project.IsDraft && DetectionKey.IsEmpty())
        {
            DetectionKey = _settings.DetectionKey;
        }
    }

    protected override void DoWrite(AppDeployToolkitProject project)
    {
        var fragment = _fragmentSelector(project)!;
        fragment.ShowInstallPromptCommand.ShowCustomMessage = ShowCustomMessage;
        fragment.ShowInstallPromptCommand.CustomMessageText = CustomMessageText;
        fragment.ShowInstallRestartPromptCommand.ShowInstallationRestartPrompt = ShowInstallationRestartPrompt;
        fragment.ShowInstallRestartPromptCommand.Countdown = Countdown;
        fragment.ShowInstallRestartPromptCommand.CountdownSeconds = CountdownSeconds;
        fragment.ShowInstallRestartPromptCommand.CountdownNoHideSeconds = CountdownNoHideSeconds;
        if (fragment.AppDetectionCommand is { } detectionCommand)
        {
            detectionCommand.DetectionKey = DetectionKey;
        }
    }

    protected override void DoReset()
    {
        ShowCustomMessage = false;
        CustomMessageText = null;
        ShowInstallationRestartPrompt = false;
        Countdown = false;
        CountdownSeconds = 0;
        CountdownNoHideSeconds = 0;
        HasAppDetectionCommand = false;
        DetectionKey = null;
    }

    protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
    {
        return _fragmentSelector(project)?.IsMatch == true;
    }

    /// <summary>
    /// Turning an option off clears what belongs to it, so no hidden values are saved.
    /// </summary>
    partial void OnShowCustomMessageChanged(bool value)
    {
        if (!value && !IsUpdating)
        {
            CustomMessageText = null;
        }
    }

    partial void OnShowInstallationRestartPromptChanged(bool value)
    {
        if (!value && !IsUpdating)
        {
            Countdown = false;
        }
    }

    partial void OnCountdownChanged(bool value)
    {
        if (!value && !IsUpdating)
        {
            CountdownSeconds = 0;
            CountdownNoHideSeconds = 0;
        }
    }
}
