/*
 * Holds the post-uninstall restart-prompt and custom-message settings for editing, copying them
 * from the project's PostUninstall commands in DoOpen and back in DoSave. ReactOnPropertyChange
 * keeps the Is*Enabled flags equal to their checkboxes and clears dependent values when a checkbox
 * is unchecked. Unchecking the restart prompt clears Countdown, which in turn zeros both countdown
 * values. Every other property change is broadcast as a GlobalPropertyChangedEvent, except changes
 * to the enabled flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using MasterWrapper.UI.Events;

namespace MasterWrapper.UI.PostUninstallation
{
    public class PostUninstallationViewModel : AbstractAppDeployToolkitEditableViewModel
	{
        /// <summary>
        /// These enabled flags only mirror checkbox state and hold no project data, so their
        /// changes are kept out of the global broadcast.
        /// </summary>
        private static readonly HashSet<string> SilentProperties = new HashSet<string>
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

		/// <summary>
		/// The dependency handler is attached before the initial notifications so they can set the
		/// enabled flags. The broadcast handler is attached after them, so construction sends no
		/// GlobalPropertyChangedEvent.
		/// </summary>
		public PostUninstallationViewModel()
		{
			// register all user configuration relevant property changes
			PropertyChanged += ReactOnPropertyChange;
			// explicitly execute on init, in order to disable all controls that are dependent on unchecked checkboxes
			OnPropertyChanged(nameof(ShowInstallationRestartPrompt));
			OnPropertyChanged("NoCountdown");
			OnPropertyChanged(nameof(ShowCustomMessage));
			// catch all property changes
			PropertyChanged += (o, e) => RaiseGlobalPropertyChangedEvent(e);
		}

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

        public string CustomMessageText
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

        /// <summary>
        /// The order matters because each checkbox assignment can trigger handler resets.
        /// ShowInstallationRestartPrompt is set before Countdown, and Countdown before both second
        /// values, so the loaded values win over the 0 or 1800/300 the Countdown handler writes.
        /// ShowCustomMessage is set before CustomMessageText for the same reason, since unchecking
        /// it nulls the text.
        /// </summary>
        protected override void DoOpen(MasterWrapper.AppDeployToolkit.AppDeployToolkitProject project)
        {
            ShowInstallationRestartPrompt = project.DeployApplicationPs1File.PostUninstall.ShowInstallRestartPromptCommand.ShowInstallationRestartPrompt;
            Countdown = project.DeployApplicationPs1File.PostUninstall.ShowInstallRestartPromptCommand.Countdown;
            CountdownSeconds = project.DeployApplicationPs1File.PostUninstall.ShowInstallRestartPromptCommand.CountdownSeconds;
            CountdownNoHideSeconds = project.DeployApplicationPs1File.PostUninstall.ShowInstallRestartPromptCommand.CountdownNoHideSeconds;
            ShowCustomMessage = project.DeployApplicationPs1File.PostUninstall.ShowInstallPromptCommand.ShowCustomMessage;
            CustomMessageText = project.DeployApplicationPs1File.PostUninstall.ShowInstallPromptCommand.CustomMessageText;
        }

        protected override void DoSave(MasterWrapper.AppDeployToolkit.AppDeployToolkitProject project)
        {
            project.DeployApplicationPs1File.PostUninstall.ShowInstallRestartPromptCommand.ShowInstallationRestartPrompt = ShowInstallationRestartPrompt;
            project.DeployApplicationPs1File.PostUninstall.ShowInstallRestartPromptCommand.Countdown = Countdown;
            project.DeployApplicationPs1File.PostUninstall.ShowInstallRestartPromptCommand.CountdownSeconds = CountdownSeconds;
            project.DeployApplicationPs1File.PostUninstall.ShowInstallRestartPromptCommand.CountdownNoHideSeconds = CountdownNoHideSeconds;
            project.DeployApplicationPs1File.PostUninstall.ShowInstallPromptCommand.ShowCustomMessage = ShowCustomMessage;
            project.DeployApplicationPs1File.PostUninstall.ShowInstallPromptCommand.CustomMessageText = CustomMessageText;
        }

        /// <summary>
        /// Resets every field, the enabled flags included, so a closed project leaves all dependent
        /// controls disabled.
        /// </summary>
        protected override void DoClose()
        {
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

        /// <summary>
        /// Editing is allowed only when the project's PostUninstall section reports IsMatch.
        /// </summary>
        protected override bool EvaluateIfEditable(MasterWrapper.AppDeployToolkit.AppDeployToolkitProject project)
        {
            return project.DeployApplicationPs1File.PostUninstall.IsMatch;
        }
        
        /// <summary>
        /// Runs for every property change, including the changes it makes itself, so resets can
        /// chain.
        /// </summary>
        private void ReactOnPropertyChange(object sender, PropertyChangedEventArgs args)
        {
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
                // Checking Countdown writes default values: CountdownSeconds becomes 1800 and
                // CountdownNoHideSeconds becomes 300. Unchecking it sets both back to 0.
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
                // Unchecking the custom message discards its text, so DoSave stores null rather
                // than stale text.
                if (!ShowCustomMessage)
                {
                    CustomMessageText = null;
                }
            }
        }

        /// <summary>
        /// Sends a parameterless message through WeakReferenceMessenger for any property outside
        /// SilentProperties. For example, CountdownSeconds sends one and IsCountdownSecondsEnabled
        /// does not.
        /// </summary>
        private void RaiseGlobalPropertyChangedEvent(PropertyChangedEventArgs args)
        {
            if (!SilentProperties.Contains(args.PropertyName))
            {
                WeakReferenceMessenger.Default.Send(new GlobalPropertyChangedEvent());
            }
        }
    }
}
