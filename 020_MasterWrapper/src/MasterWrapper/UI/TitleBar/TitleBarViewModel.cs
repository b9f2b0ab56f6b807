/*
 * Backs the title bar: it mirrors the current deployment-toolkit project into observable
 * properties (display name, folder, toolkit version, outdated flag) and exposes commands that
 * forward new, open, save, close and tool-window requests to injected managers. Project state
 * arrives through Process, which is called with each project action via IProjectActionProcessor.
 * License state gates several commands: without a license, the snippet and blueprint windows and
 * template saving are unavailable, and a pro-feature dialog may be shown instead. A
 * license-activation message refreshes the edition shown in the application name.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.AppDeployToolkit;
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using MasterWrapper.UI.Help;
using MasterWrapper.UI.MainMenu;
using MasterWrapper.UI.Settings;
using MasterWrapper.UI.Templates;

namespace MasterWrapper.UI.TitleBar
{
    internal partial class TitleBarViewModel : ObservableRecipient, IProjectActionProcessor
    {
        private readonly LicenseManager _licenseManager;
        private readonly IAppDeployToolkitProjectManager _appDeployToolkitProjectManager;
        /// <summary>
        /// Three window managers are resolved by keyed service name, and each one opens its own
        /// separate tool window.
        /// </summary>
        private readonly IWindowManager _scriptExplorerWindowManager;
        private readonly IWindowManager _blueprintsWindowManager;
        private readonly IWindowManager _psadtDocsWindowManager;
        private readonly IDialogManager _dialogManager;
        /// <summary>
        /// Provides the default template path used by New and the command that saves the current
        /// project as a template.
        /// </summary>
        private readonly TemplatesViewModel _templatesViewModel;

        /// <summary>
        /// Set true by Open and ReadScript, false by Close; Modified and Saved leave it unchanged.
        /// </summary>
        [ObservableProperty]
        private bool _isProjectOpened;

        [ObservableProperty]
        private string _projectName;

        /// <summary>
        /// Stays null for draft and closed projects, so OpenInExplorer has nothing to open for
        /// them.
        /// </summary>
        [ObservableProperty]
        private string _projectPath;

        [ObservableProperty]
        private string _psadtVersion;

        /// <summary>
        /// Drives ShowPSADTVersionInfo, and is false whenever no project is loaded.
        /// </summary>
        [ObservableProperty]
        private bool _lowerPsadtVersionDetected;

        public TitleBarViewModel(LicenseManager licenseManager, 
            IAppDeployToolkitProjectManager appDeployToolkitProjectManager,
            [FromKeyedServices("ScriptExplorerWindowManager")] IWindowManager scriptExplorerWindowManager,
            [FromKeyedServices("BlueprintsWindowManager")] IWindowManager blueprintsWindowManager,
            [FromKeyedServices("PsadtDocsWindowManager")] IWindowManager psadtDocsWindowManager,
            IDialogManager dialogManager,
            TemplatesViewModel templatesViewModel)
        {
            _licenseManager = licenseManager;
            _appDeployToolkitProjectManager = appDeployToolkitProjectManager;
            _scriptExplorerWindowManager = scriptExplorerWindowManager;
            _blueprintsWindowManager = blueprintsWindowManager;
            _psadtDocsWindowManager = psadtDocsWindowManager;
            _dialogManager = dialogManager;
            _templatesViewModel = templatesViewModel;

            // Registered directly rather than on activation, so license activation reaches this
            // instance whether or not IsActive is set.
            Messenger.Register<TitleBarViewModel, LicenseActivatedMessage>(this, (r, m) => r.Receive(m));
        }

        /// <summary>
        /// Computed on every read with no backing field, so the UI only sees a new edition when
        /// Receive raises change notification for it.
        /// </summary>
        public string AppName => $"Master Wrapper - {GetLicenseEdition()}";

        /// <summary>
        /// Handles each action by recomputing all bound values; any other action is ignored.
        /// </summary>
        public void Process(ProjectActionProcessorArgs args)
        {
            if (args.Action == ProjectAction.Open || args.Action == ProjectAction.ReadScript)
            {
                // PsadtVersion must be assigned before IsLowerPsadtVersionDetected runs, because
                // that method parses the property rather than the project.
                IsProjectOpened = true;
                ProjectName = CreateProjectName(args.Project);
                ProjectPath = args.Project.IsDraft ? null : args.Project.Path;
                PsadtVersion = args.Project.Version.ToString();
                LowerPsadtVersionDetected = IsLowerPsadtVersionDetected();
            }
            else if (args.Action == ProjectAction.Close)
            {
                IsProjectOpened = false;
                // If the project is null, CreateProjectName returns null and the name clears.
                ProjectName = CreateProjectName(args.Project);
                ProjectPath = null;
                // With PsadtVersion null, the version parse fails and the outdated flag is set
                // false.
                PsadtVersion = null;
                LowerPsadtVersionDetected = IsLowerPsadtVersionDetected();
            }
            else if (args.Action == ProjectAction.Modified || args.Action == ProjectAction.Saved)
            {
                ProjectName = CreateProjectName(args.Project);
                ProjectPath = args.Project.IsDraft ? null : args.Project.Path;
                PsadtVersion = args.Project.Version.ToString();
                LowerPsadtVersionDetected = IsLowerPsadtVersionDetected();
            }
        }

        /// <summary>
        /// Uses HasFlag, so any action value that includes the Close bit gets int.MinValue, the
        /// lowest possible value. Every other action gets 0.
        /// </summary>
        public int Order(ProjectActionProcessorArgs args)
        {
            if (args.Action.HasFlag(ProjectAction.Close))
            {
                return int.MinValue;
            }

            return 0;
        }

        /// <summary>
        /// Example: a non-draft project at C:\Pkgs\App with unsaved changes yields "App *". A draft
        /// upgrade yields "Draft (Upgrade)". The modified marker comes from the manager, not from
        /// the project argument.
        /// </summary>
        private string CreateProjectName(AppDeployToolkitProject project)
        {
            if (project == null)
            {
                return null;
            }

            var projectName = new StringBuilder();
            if (project.IsDraft)
            {
                projectName.Append("Draft");
                if (project.IsUpgrade)
                {
                    projectName.Append(" (Upgrade)");
                }
            }
            else
            {
                projectName.Append($"{Path.GetFileName(project.Path)}");
                if (_appDeployToolkitProjectManager.IsModified())
                {
                    projectName.Append(" *");
                }
            }

            return projectName.ToString();
        }

        /// <summary>
        /// Maps a known edition to its display text. A missing license, or an edition not listed
        /// here, falls back to "Community".
        /// </summary>
        private string GetLicenseEdition()
        {
            var license = _licenseManager.GetLicense();
            if (license != null)
            {
#pragma warning disable CS0618 // Type or member is obsolete
                if (license.Edition == LicenseEdition.Trial)
#pragma warning restore CS0618 // Type or member is obsolete
                {
                    return "Trial";
                }

                if (license.Edition == LicenseEdition.Pro)
                {
                    return "Professional";
                }

                if (license.Edition == LicenseEdition.SP)
                {
                    return "Service Provider";
                }
            }

            return "Community";
        }

        [RelayCommand]
        private async Task New()
        {
            await _appDeployToolkitProjectManager.New(_templatesViewModel.DefaultTemplate.Path);
        }

        [RelayCommand]
        private async Task Open()
        {
            await _appDeployToolkitProjectManager.Open();
        }

        [RelayCommand]
        private async Task Save()
        {
            if (_appDeployToolkitProjectManager.GetProject() != null)
            {
                await _appDeployToolkitProjectManager.Save();
            }
        }

        [RelayCommand]
        private async Task SaveAs()
        {
            if (_appDeployToolkitProjectManager.GetProject() != null)
            {
                await _appDeployToolkitProjectManager.SaveAs();
            }
        }

        /// <summary>
        /// Enabled only while a license is present.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanSaveAsNewTemplate))]
        private void SaveAsNewTemplate()
        {
            // Navigates to the templates page first, so the template created from the current
            // project is shown there.
            Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Templates));
            _templatesViewModel.NewFromCurrentProjectCommand.Execute(null);
        }

        private bool CanSaveAsNewTemplate()
        {
            return _licenseManager.GetLicense() != null;
        }

        [RelayCommand]
        private async Task Close()
        {
            if (_appDeployToolkitProjectManager.GetProject() != null)
            {
                await _appDeployToolkitProjectManager.Close();
            }
        }

        [RelayCommand]
        private void OpenInExplorer()
        {
            // The path is quoted so that spaces in it reach Explorer as a single argument. The
            // using block disposes only the process handle, and Explorer keeps running.
            if (ProjectPath.IsNotEmpty() && Directory.Exists(ProjectPath))
            {
                using (System.Diagnostics.Process.Start("explorer.exe", "\"" + ProjectPath + "\""))
                {
                }
            }
        }

        [RelayCommand]
        private async Task ShowPSADTVersionInfo()
        {
            // GetProject is called without a null check below because this flag is only true when
            // a project exists.
            if (LowerPsadtVersionDetected)
            {
                var latestToolkitVersion = _appDeployToolkitProjectManager.GetProject().Config.LatestVersion;
                // Version 3 projects only receive an informational message with no upgrade offer;
                // unlicensed users see the pro-feature dialog; licensed users are asked whether to
                // upgrade.
                if (_appDeployToolkitProjectManager.GetProject().MajorVersion == AdtVersion.V3)
                {
                    await _dialogManager.ShowDialogAsync(string.Empty, $"Project is using an outdated version of PSAppDeployToolkit. Latest toolkit version available in Master Wrapper is {latestToolkitVersion}, however current project version is using {PsadtVersion}.", null, "Ok");
                }
                else if (_licenseManager.GetLicense() == null)
                {
                    await _dialogManager.ShowDialogAsync(new ProFeatureDialogViewModel($"Project is using an outdated version of PSAppDeployToolkit.{Environment.NewLine}Latest toolkit version available in Master Wrapper is {latestToolkitVersion}, however current project version is using {PsadtVersion}.{Environment.NewLine}{Environment.NewLine}PSAppDeployToolkit version upgrade is only available for Pro users."));
                }
                else
                {
                    var dialogResult = await _dialogManager.ShowDialogAsync(string.Empty, $"Project is using an outdated version of PSAppDeployToolkit. Latest toolkit version available in Master Wrapper is {latestToolkitVersion}, however current project version is using {PsadtVersion}. Would you like to upgrade project version?", "Yes", "No");
                    // Primary corresponds to the "Yes" button.
                    if (dialogResult == ContentDialogResult.Primary)
                    {
                        await _appDeployToolkitProjectManager.Upgrade();
                    }
                }
            }
            else
            {
                await _dialogManager.ShowDialogAsync(string.Empty, "Project is using the latest toolkit version available in Master Wrapper.", null, "Ok");
            }
        }

        /// <summary>
        /// Without a license, the pro-feature dialog for the script explorer is shown instead of
        /// the window.
        /// </summary>
        [RelayCommand]
        private async Task ShowSnippets()
        {
            if (_licenseManager.GetLicense() != null)
            {
                _scriptExplorerWindowManager.Show();
            }
            else
            {
                await _dialogManager.ShowDialogAsync(new ProFeatureDialogViewModel(ProFeatureDialogViewModel.ProFeature.ScriptExplorer));
            }
        }

        [RelayCommand]
        private void ShowPsadtDocs()
        {
            _psadtDocsWindowManager.Show();
        }

        [RelayCommand]
        private async Task ShowBlueprintsWindow()
        {
            if (_licenseManager.GetLicense() != null)
            {
                _blueprintsWindowManager.Show();
            }
            else
            {
                await _dialogManager.ShowDialogAsync(new ProFeatureDialogViewModel(ProFeatureDialogViewModel.ProFeature.Blueprints));
            }
        }

        /// <summary>
        /// Compares parsed Version values, so "3.10.2" is correctly judged lower than "4.0.5", and
        /// "3.9" lower than "3.10". If either string fails to parse, the result is false, so no
        /// warning appears.
        /// </summary>
        private bool IsLowerPsadtVersionDetected()
        {
            var project = _appDeployToolkitProjectManager.GetProject();
            if (project == null)
            {
                return false;
            }

            if (!Version.TryParse(project.Config.LatestVersion, out var latestToolkitVersion) || !Version.TryParse(PsadtVersion, out var projectVersion))
            {
                return false;
            }

            return projectVersion < latestToolkitVersion;
        }

        /// <summary>
        /// Raising change notification makes bindings re-read AppName, which calls
        /// GetLicenseEdition again.
        /// </summary>
        private void Receive(LicenseActivatedMessage message)
        {
            OnPropertyChanged(nameof(AppName));
        }
    }
}
