/*
 * Edits the restart-prompt and custom-message settings in the post-repair section of a project's
 * deploy script. DoOpen copies the values from the project, DoSave writes them back and DoClose
 * resets them. ReactOnPropertyChange keeps dependent fields in step with their checkboxes by
 * setting enable flags, clearing values and prefilling timeouts, and each of its assignments
 * raises a nested notification of its own. Every change except those of the enable flags is then
 * forwarded as a GlobalPropertyChangedEvent.
 */
using System.Collections.Generic;
using MasterWrapper.AppDeployToolkit;
using MasterWrapper.UI.Events;
using CommunityToolkit.Mvvm.Messaging;

namespace MasterWrapper.UI.PostRepair;

public class PostRepairViewModel : AbstractAppDeployToolkitEditableViewModel
{
    private bool _showInstallationRestartPrompt;

    private bool _countdown;

    private int _countdownSeconds;

    private int _countdownNoHideSeconds;

    private bool _showCustomMessage;

    private string? _customMessageText;

    private bool _isRestartPromptFieldsEnabled;

    private bool _isCountdownSecondsEnabled;

    private bool _isCountdownNoHideSecondsEnabled;

    private bool _isCustomMessageTextEnabled;

    public PostRepairViewModel()
    {
        // Subscribed before the forwarder, so the dependency logic runs first on every change and
        // also handles the direct raises below.
        PropertyChanged += ReactOnPropertyChange;

        // Disable the form elements now.
        OnPropertyChanged("ShowInstallationRestartPrompt");
        OnPropertyChanged("NoCountdown");
        // The forwarder is attached only after these calls, so construction sends no
        // GlobalPropertyChangedEvent; with ShowCustomMessage false, this keeps the text field
        // disabled and its value null.
        OnPropertyChanged("ShowCustomMessage");

        // This will propagate the change of Post-Repair tab properties
        // to the global change bus (IsModified and other props)
        PropertyChanged += (o, e) => RaiseGlobalPropertyChangedEvent(e);
    }

    #region Properties
    public bool ShowInstallationRestartPrompt
    {
        get => _showInstallationRestartPrompt;
        set => SetProperty(ref _showInstallationRestartPrompt, value);
    }

    public bool Countdown
    {
        get => _countdown;
        set => SetProperty(ref _countdown, value);
    }

    public int CountdownSeconds
    {
        get => _countdownSeconds;
        set => SetProperty(ref _countdownSeconds, value);
    }

    public int CountdownNoHideSeconds
    {
        get => _countdownNoHideSeconds;
        set => SetProperty(ref _countdownNoHideSeconds, value);
    }

    public bool ShowCustomMessage
    {
        get => _showCustomMessage;
        set => SetProperty(ref _showCustomMessage, value);
    }

    public string? CustomMessageText
    {
        get => _customMessageText;
        set => SetProperty(ref _customMessageText, value);
    }

    public bool IsRestartPromptFieldsEnabled
    {
        get => _isRestartPromptFieldsEnabled;
        set => SetProperty(ref _isRestartPromptFieldsEnabled, value);
    }

    public bool IsCountdownSecondsEnabled
    {
        get => _isCountdownSecondsEnabled;
        set => SetProperty(ref _isCountdownSecondsEnabled, value);
    }

    public bool IsCountdownNoHideSecondsEnabled
    {
        get => _isCountdownNoHideSecondsEnabled;
        set => SetProperty(ref _isCountdownNoHideSecondsEnabled, value);
    }

    public bool IsCustomMessageTextEnabled
    {
        get => _isCustomMessageTextEnabled;
        set => SetProperty(ref _isCustomMessageTextEnabled, value);
    }
    #endregion

    #region Overriden Methods
    protected override void DoOpen(AppDeployToolkitProject project)
    {
        ShowInstallationRestartPrompt = project.DeployApplicationPs1File.PostRepair.ShowInstallRestartPromptCommand.ShowInstallationRestartPrompt;
        Countdown = project.DeployApplicationPs1File.PostRepair.ShowInstallRestartPromptCommand.Countdown;
        // Assigned after Countdown, whose change to true prefills 1800 and 300, so the project's
        // own timeouts overwrite the prefill.
        CountdownSeconds = project.DeployApplicationPs1File.PostRepair.ShowInstallRestartPromptCommand.CountdownSeconds;
        CountdownNoHideSeconds = project.DeployApplicationPs1File.PostRepair.ShowInstallRestartPromptCommand.CountdownNoHideSeconds;

        ShowCustomMessage = project.DeployApplicationPs1File.PostRepair.ShowInstallPromptCommand.ShowCustomMessage;
        // Assigned after ShowCustomMessage, whose change to false sets the text to null, so the
        // project's text is kept.
        CustomMessageText = project.DeployApplicationPs1File.PostRepair.ShowInstallPromptCommand.CustomMessageText;
    }


    protected override void DoSave(AppDeployToolkitProject project)
    {
        // All six values are written back as they stand; the enable flags are view state and are
        // never saved.
        project.DeployApplicationPs1File.PostRepair.ShowInstallRestartPromptCommand.ShowInstallationRestartPrompt = ShowInstallationRestartPrompt;
        project.DeployApplicationPs1File.PostRepair.ShowInstallRestartPromptCommand.Countdown = Countdown;
        project.DeployApplicationPs1File.PostRepair.ShowInstallRestartPromptCommand.CountdownSeconds = CountdownSeconds;
        project.DeployApplicationPs1File.PostRepair.ShowInstallRestartPromptCommand.CountdownNoHideSeconds = CountdownNoHideSeconds;

        project.DeployApplicationPs1File.PostRepair.ShowInstallPromptCommand.ShowCustomMessage = ShowCustomMessage;
        project.DeployApplicationPs1File.PostRepair.ShowInstallPromptCommand.CustomMessageText = CustomMessageText;
    }


    protected override void DoClose()
    {
        ShowInstallationRestartPrompt = false;
        Countdown = false;
        CountdownSeconds = 0;
        CountdownNoHideSeconds = 0;

        ShowCustomMessage = false;
        CustomMessageText = null;

        // The flags are cleared directly because SetProperty stays silent for a property that is
        // already false, in which case the reaction handler would not run.
        IsRestartPromptFieldsEnabled = false;
        IsCountdownSecondsEnabled = false;
        IsCountdownNoHideSecondsEnabled = false;
        IsCustomMessageTextEnabled = false;
    }


    protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
    {
        // Returns the post-repair section's IsMatch flag unchanged.
        return project.DeployApplicationPs1File.PostRepair.IsMatch;
    }
    #endregion

    #region Reactive Property/interdependencies
    /// <summary>
    /// Changes to these view-only enable flags are not forwarded, so toggling a field's enabled
    /// state alone reports no project change.
    /// </summary>
    private static readonly HashSet<string> SilentProperties = new HashSet<string>
    {
        nameof(IsRestartPromptFieldsEnabled),
        nameof(IsCountdownSecondsEnabled),
        nameof(IsCountdownNoHideSecondsEnabled),
        nameof(IsCustomMessageTextEnabled)
    };

    // react on value changes (nullify if it changed value when checkbox is
    // unchecked and needed) and IsEnabled prop changes for fields
    private void ReactOnPropertyChange(object? sender, System.ComponentModel.PropertyChangedEventArgs args)
    {
        // Apart from the constructor's direct raises, a branch runs only on a real value change,
        // because SetProperty raises nothing when the new value equals the old.
        if (args.PropertyName == nameof(ShowInstallationRestartPrompt))
        {
            // Enable restart fields only if the main checkbox is checked
            IsRestartPromptFieldsEnabled = ShowInstallationRestartPrompt;

            // Uncheck Countdown if main checkbox is unchecked
            if (!ShowInstallationRestartPrompt)
            {
                // This cascades into the Countdown branch, which disables both timeout fields and
                // sets them to 0.
                Countdown = false;
            }
        }
        else if (args.PropertyName == nameof(Countdown))
        {
            // Enable fields only if Countdown checkbox is checked
            IsCountdownSecondsEnabled = Countdown;
            IsCountdownNoHideSecondsEnabled = Countdown;

            // Reset Timeout values if Countdown checkbox is unchecked
            if (!Countdown)
            {
                CountdownSeconds = 0;
                CountdownNoHideSeconds = 0;
            }
            else
            {
                // Prefill
                CountdownSeconds = 1800;
                // Checking Countdown gives 1800 seconds (thirty minutes) and 300 seconds (five
                // minutes), and each assignment raises its own forwarded notification.
                CountdownNoHideSeconds = 300;
            }
        }
        else if (args.PropertyName == nameof(ShowCustomMessage))
        {
            // Enable fields only if ShowCustomMessage checkbox is checked
            IsCustomMessageTextEnabled = ShowCustomMessage;

            // Reset value if ShowCustomMessage checkbox is unchecked
            if (!ShowCustomMessage)
            {
                // Clearing the text raises its own notification, which the forwarder reports as a
                // change.
                CustomMessageText = null;
            }
        }
    }

    private void RaiseGlobalPropertyChangedEvent(System.ComponentModel.PropertyChangedEventArgs args)
    {
        // Enable-flag changes return early; every other property name, cascaded ones included,
        // sends one message per change.
        if (SilentProperties.Contains(args.PropertyName!))
        {
            return;
        }
        WeakReferenceMessenger.Default.Send(new GlobalPropertyChangedEvent());
    }
    #endregion
}
