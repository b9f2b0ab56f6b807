/*
 * Holds a deployment project's post-install restart-prompt and custom-message settings and keeps
 * dependent values in step with their toggles. ReactOnPropertyChange handles the three toggles: it
 * sets the matching enable flags and clears or defaults the values they govern, and turning the
 * restart prompt off cascades into the countdown branch. DoOpen and DoSave copy values from and to
 * the project, and DoOpen's assignment order matters because the handler overwrites dependent
 * values. Changes to every property except the four enable flags are broadcast as
 * GlobalPropertyChangedEvent.
 */
using CommunityToolkit.Mvvm.Messaging;
using MasterWrapper.AppDeployToolkit;
using MasterWrapper.UI.Events;
using System;
using System.Collections.Generic;

namespace MasterWrapper.UI.PostInstallation
{
    public class PostInstallationViewModel : AbstractAppDeployToolkitEditableViewModel
    {
        /// <summary>
        /// Names RaiseGlobalPropertyChangedEvent skips; they are the enable flags that
        /// ReactOnPropertyChange sets.
        /// </summary>
        private static readonly HashSet<string> SilentProperties = new HashSet<string>()
        {
            nameof(IsRestartPromptFieldsEnabled),
            nameof(IsCountdownSecondsEnabled),
            nameof(IsCountdownNoHideSecondsEnabled),
            nameof(IsCustomMessageTextEnabled)
        };

        private bool _showInstallationRestartPrompt;
        private bool _countdown;
        private int _countdownSeconds;
        private int _countdownNoHideSeconds;
        private bool _showCustomMessage;
        private string _customMessageText;

        private bool _isRestartPromptFieldsEnabled;
        private bool _isCountdownSecondsEnabled;
        private bool _isCountdownNoHideSecondsEnabled;
        private bool _isCustomMessageTextEnabled;

        public PostInstallationViewModel()
        {
            // Attached before the raises below so the enable flags are derived from the initial
            // field values.
            PropertyChanged += ReactOnPropertyChange;
            OnPropertyChanged(nameof(ShowInstallationRestartPrompt));
            OnPropertyChanged("NoCountdown");
            OnPropertyChanged(nameof(ShowCustomMessage));

            // Attached last, so the constructor's raises send no global event; for later changes
            // ReactOnPropertyChange runs first.
            PropertyChanged += (o, e) => RaiseGlobalPropertyChangedEvent(e);
        }

        public bool ShowInstallationRestartPrompt { get => _showInstallationRestartPrompt; set => SetProperty(ref _showInstallationRestartPrompt, value); }
        public bool Countdown { get => _countdown; set => SetProperty(ref _countdown, value); }
        public int CountdownSeconds { get => _countdownSeconds; set => SetProperty(ref _countdownSeconds, value); }
        public int CountdownNoHideSeconds { get => _countdownNoHideSeconds; set => SetProperty(ref _countdownNoHideSeconds, value); }
        public bool ShowCustomMessage { get => _showCustomMessage; set => SetProperty(ref _showCustomMessage, value); }
        public string CustomMessageText { get => _customMessageText; set => SetProperty(ref _customMessageText, value); }

        public bool IsRestartPromptFieldsEnabled { get => _isRestartPromptFieldsEnabled; set => SetProperty(ref _isRestartPromptFieldsEnabled, value); }
        public bool IsCountdownSecondsEnabled { get => _isCountdownSecondsEnabled; set => SetProperty(ref _isCountdownSecondsEnabled, value); }
        public bool IsCountdownNoHideSecondsEnabled { get => _isCountdownNoHideSecondsEnabled; set => SetProperty(ref _isCountdownNoHideSecondsEnabled, value); }
        public bool IsCustomMessageTextEnabled { get => _isCustomMessageTextEnabled; set => SetProperty(ref _isCustomMessageTextEnabled, value); }

        protected override void DoOpen(AppDeployToolkitProject project)
        {
            // The prompt toggle goes first because turning it off forces Countdown false;
            // Countdown is then read from the project.
            ShowInstallationRestartPrompt = project.DeployApplicationPs1File.PostInstall.ShowInstallRestartPromptCommand.ShowInstallationRestartPrompt;
            // Setting Countdown to true fills in 1800 and 300, so the stored seconds must be
            // assigned after it to replace those defaults.
            Countdown = project.DeployApplicationPs1File.PostInstall.ShowInstallRestartPromptCommand.Countdown;
            CountdownSeconds = project.DeployApplicationPs1File.PostInstall.ShowInstallRestartPromptCommand.CountdownSeconds;
            CountdownNoHideSeconds = project.DeployApplicationPs1File.PostInstall.ShowInstallRestartPromptCommand.CountdownNoHideSeconds;
            // ShowCustomMessage precedes the text because turning it off nulls CustomMessageText.
            ShowCustomMessage = project.DeployApplicationPs1File.PostInstall.ShowInstallPromptCommand.ShowCustomMessage;
            CustomMessageText = project.DeployApplicationPs1File.PostInstall.ShowInstallPromptCommand.CustomMessageText;
        }

        protected override void DoSave(AppDeployToolkitProject project)
        {
            project.DeployApplicationPs1File.PostInstall.ShowInstallRestartPromptCommand.ShowInstallationRestartPrompt = ShowInstallationRestartPrompt;
            project.DeployApplicationPs1File.PostInstall.ShowInstallRestartPromptCommand.Countdown = Countdown;
            project.DeployApplicationPs1File.PostInstall.ShowInstallRestartPromptCommand.CountdownSeconds = CountdownSeconds;
            project.DeployApplicationPs1File.PostInstall.ShowInstallRestartPromptCommand.CountdownNoHideSeconds = CountdownNoHideSeconds;
            project.DeployApplicationPs1File.PostInstall.ShowInstallPromptCommand.ShowCustomMessage = ShowCustomMessage;
            project.DeployApplicationPs1File.PostInstall.ShowInstallPromptCommand.CustomMessageText = CustomMessageText;
        }

        protected override void DoClose()
        {
            // Clearing the toggles triggers the handler, which zeroes or nulls dependent values;
            // the assignments that follow reset everything explicitly regardless.
            ShowInstallationRestartPrompt = false;
            Countdown = false;
            CountdownSeconds = 0;
            CountdownNoHideSeconds = 0;
            ShowCustomMessage = false;
            CustomMessageText = null;

            IsRestartPromptFieldsEnabled = false;
            IsCountdownSecondsEnabled = false;
            IsCountdownNoHideSecondsEnabled = false;
            IsCustomMessageTextEnabled = false;
        }

        protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
        {
            // Editability follows the IsMatch flag of the post-install section.
            return project.DeployApplicationPs1File.PostInstall.IsMatch;
        }

        private void ReactOnPropertyChange(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Turning the prompt off also sets Countdown false, which re-enters this handler in
            // the Countdown branch when Countdown was true.
            if (args.PropertyName == nameof(ShowInstallationRestartPrompt))
            {
                IsRestartPromptFieldsEnabled = ShowInstallationRestartPrompt;
                if (!ShowInstallationRestartPrompt)
                {
                    Countdown = false;
                }
            }
            else if (args.PropertyName == nameof(Countdown))
            {
                IsCountdownSecondsEnabled = Countdown;
                IsCountdownNoHideSecondsEnabled = Countdown;
                // Off zeroes both values; on overwrites them with 1800 seconds (30 minutes) and
                // 300 seconds (5 minutes).
                if (!Countdown)
                {
                    CountdownSeconds = 0;
                    CountdownNoHideSeconds = 0;
                }
                else
                {
                    CountdownSeconds = 1800;
                    CountdownNoHideSeconds = 300;
                }
            }
            else if (args.PropertyName == nameof(ShowCustomMessage))
            {
                IsCustomMessageTextEnabled = ShowCustomMessage;
                // Turning the message off discards its text, so a later DoSave writes null.
                if (!ShowCustomMessage)
                {
                    CustomMessageText = null;
                }
            }
        }

        private void RaiseGlobalPropertyChangedEvent(System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Every other property name, toggles and values alike, sends one event per change.
            if (!SilentProperties.Contains(args.PropertyName))
            {
                WeakReferenceMessenger.Default.Send(new GlobalPropertyChangedEvent());
            }
        }
    }
}
