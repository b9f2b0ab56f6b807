/*
 * Keeps the list of PSADT templates in step with the app settings, and keeps exactly one of them
 * marked as default. The constructor builds a view model for each stored template, sorts them,
 * hooks collection and property change handlers, and forces a default when none is usable.
 * Commands create, open, add, save, upgrade and delete templates. The commands that change the
 * list persist the settings and then ask the main menu to go back to the Templates page. The two
 * change handlers share a flag that stops bulk rewrites of the default flag from re-entering them.
 * When a project is saved elsewhere, matching templates have their version and logo data
 * refreshed.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SelraTix.AppDeployToolkit;
using SelraTix.AppDeployToolkit.V4;
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.Logging;
using SelraTix.WinUI.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using MasterWrapper.Templates;
using MasterWrapper.UI.Help;
using MasterWrapper.UI.MainMenu;
using MasterWrapper.UI.Messages;
using MasterWrapper.UI.Settings;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Windows.Storage.Pickers;
using IAdtConfig = SelraTix.AppDeployToolkit.V4.IAdtConfig;

namespace MasterWrapper.UI.Templates
{
    internal partial class TemplatesViewModel : ObservableRecipient, IProjectActionProcessor
    {
        private readonly IDialogManager _dialogManager;
        private readonly IAppDeployToolkitProjectManager _appDeployToolkitProjectManager;
        private readonly MwAppSettings _settings;
        private readonly LicenseManager _licenseManager;
        [ObservableProperty]
        private ObservableCollection<TemplateViewModel> _templates;
        [ObservableProperty]
        private TemplateViewModel _selectedTemplate;
        [ObservableProperty]
        private string _selectedTemplateHeader;
        [ObservableProperty]
        private string _selectedTemplateDescription;
        /// <summary>
        /// Set while default flags are being rewritten in bulk, so the Default notifications raised
        /// by AdjustDefaultTemplateSelection are ignored by TemplateViewModel_PropertyChanged
        /// instead of recursing.
        /// </summary>
        private bool _defaultTemplateChanging;

        /// <summary>
        /// Shared comparer used only as the final tie-break on names in SortTemplates.
        /// </summary>
        private static readonly AlphanumericComparer AlphanumericComparer = new AlphanumericComparer();

        public TemplatesViewModel(IDialogManager dialogManager, IAppDeployToolkitProjectManager appDeployToolkitProjectManager, MwAppSettings mwAppSettings, LicenseManager licenseManager)
        {
            _dialogManager = dialogManager;
            _appDeployToolkitProjectManager = appDeployToolkitProjectManager;
            _settings = mwAppSettings;
            _licenseManager = licenseManager;

            // Filling a local collection and assigning the backing field directly raises no
            // Templates change, and nothing reaches Templates_CollectionChanged during loading;
            // the handlers are attached only afterward.
            ObservableCollection<TemplateViewModel> templates = new ObservableCollection<TemplateViewModel>();
            foreach (TemplateViewModel tmpl in LoadTemplates())
            {
                templates.Add(tmpl);
            }
            _templates = templates;
            foreach (TemplateViewModel template in _templates)
            {
                template.PropertyChanged += TemplateViewModel_PropertyChanged;
            }
            _templates.CollectionChanged += Templates_CollectionChanged;

            // When no template is default, or the default fails validation, the first one in
            // sorted order takes the flag. Because the handlers are already attached, setting it
            // runs AdjustDefaultTemplateSelection, which clears every other flag and saves the
            // settings.
            TemplateViewModel? defaultTemplate = _templates.FirstOrDefault((template) => template.Default);
            if (defaultTemplate == null || defaultTemplate.HasErrors)
            {
                _templates[0].Default = true;
            }

            // IsLicensed is recomputed on each read, so this registration is what tells bindings
            // to read it again after activation.
            Messenger.Register<TemplatesViewModel, LicenseActivatedMessage>(this, (r, m) => r.Receive(m));


        }

        /// <summary>
        /// Returns null when no template has Default set.
        /// </summary>
        public TemplateViewModel? DefaultTemplate => Templates.FirstOrDefault((template) => template.Default);

        public bool IsLicensed => _licenseManager.GetLicense() != null;

        /// <summary>
        /// Only Saved actions are handled. Every template whose path matches the project path,
        /// compared case-insensitively, gets its logos, version and latest version refreshed.
        /// </summary>
        public void Process(ProjectActionProcessorArgs args)
        {
            if (args.Action == ProjectAction.Saved)
            {
                foreach (TemplateViewModel template in Templates)
                {
                    if (args.Project.Path.Equals(template.Path, StringComparison.OrdinalIgnoreCase))
                    {
                        template.LogoPath = args.Project.Config.Assets_Logo;
                        // Only a V4 config carries a dark logo; for other configs the previous
                        // LogoDarkPath is left unchanged.
                        if (args.Project.Config is IAdtConfig adtConfig)
                        {
                            template.LogoDarkPath = adtConfig.Assets_LogoDark;
                        }
                        template.Version = args.Project.Version.ToString();
                        template.LatestVersion = args.Project.Config.LatestVersion;
                    }
                }
            }
        }

        /// <summary>
        /// Reopens the project from disk at the template path, so the view reflects what is
        /// actually stored there.
        /// </summary>
        private static void UpdateTemplateFromAdtProject(TemplateViewModel template)
        {
            AppDeployToolkitProject adtProject = AppDeployToolkitProject.Open(template.Path);
            UpdateTemplateFromAdtProject(template, adtProject);
        }

        private static void UpdateTemplateFromAdtProject(TemplateViewModel template, AppDeployToolkitProject project)
        {
            template.Version = project.Version.ToString();
            template.LatestVersion = project.Config.LatestVersion;
            template.LogoPath = project.Config.Assets_Logo;
            if (project.Config is IAdtConfig adtConfig)
            {
                template.LogoDarkPath = adtConfig.Assets_LogoDark;
            }
            // Cleared because the view model now matches the project on disk.
            template.HasUnsavedChanges = false;
        }

        /// <summary>
        /// The new view model is not in Templates yet, so CanAdd is true while CanSave and
        /// CanDelete are false. Editing starts at once.
        /// </summary>
        [RelayCommand]
        private void New()
        {
            SelectedTemplateHeader = "Add template";
            SelectedTemplateDescription = "Save your custom PSADT template";
            SelectedTemplate = new(this, _dialogManager, _settings, new Template());
            // The navigation reply is the target page item, and its Name is overwritten to title
            // the page.
            Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Template)).Response.Name = "Add template";
            SelectedTemplate.EditCommand.Execute(null);
        }

        [RelayCommand]
        private void NewFromCurrentProject()
        {
            SelectedTemplateHeader = "Add template";
            SelectedTemplateDescription = "Save your custom PSADT template";
            // fromCurrentProject makes Add first save the open project as a template at the chosen
            // path.
            SelectedTemplate = new(this, _dialogManager, _settings, new Template(), fromCurrentProject: true);
            Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Template)).Response.Name = "Add template";
            SelectedTemplate.EditCommand.Execute(null);
        }


        [RelayCommand]
        private void Open(TemplateViewModel template)
        {
            SelectedTemplateHeader = "Edit template";
            SelectedTemplateDescription = "Edit your custom PSADT template";
            // Edits go to a clone, so the listed item stays untouched until Save copies the fields
            // back by Id. Validating now shows existing errors straight away.
            SelectedTemplate = template.Clone();
            SelectedTemplate.Validate();
            Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Template)).Response.Name = "Edit Template";
        }

        [RelayCommand(CanExecute = nameof(CanAdd))]
        private async Task Add()
        {
            // On validation errors nothing is persisted and the user stays on the page.
            SelectedTemplate.Validate();
            if (SelectedTemplate.HasErrors)
            {
                return;
            }
            if (SelectedTemplate.FromCurrentProject)
            {
                // When save-as-template returns false nothing is added. The flag is reset after a
                // successful save so the project is not saved again.
                if (!await _appDeployToolkitProjectManager.SaveAsTemplate(SelectedTemplate.Path))
                {
                    return;
                }
                SelectedTemplate.FromCurrentProject = false;
            }
            UpdateTemplateFromAdtProject(SelectedTemplate);
            _settings.TemplatesSettings.Templates.Add(SelectedTemplate.Template);
            _settings.TemplatesSettings.Save(true, false);

            // The index is found by sorting a copy that contains the new item, and then only a
            // single Insert is made. Example: existing [Standard, A, C] plus new B sorts to
            // [Standard, A, B, C], so B is inserted at index 2. The insert runs
            // Templates_CollectionChanged, which hooks the item and, if it is marked default,
            // makes it the only default.
            var existingTemplates = Templates;
            var newList = new List<TemplateViewModel>(1 + existingTemplates.Count);
            newList.AddRange(existingTemplates);
            newList.Add(SelectedTemplate);
            SortTemplates(newList);

            int index = newList.IndexOf(SelectedTemplate);
            Templates.Insert(index, SelectedTemplate);

            Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Templates));
        }

        /// <summary>
        /// True only while the selected template's Id is absent from the list, meaning it is new.
        /// OnNavigatingFrom also uses this to choose its wording.
        /// </summary>
        private bool CanAdd() => IsLicensed && SelectedTemplate != null && !Templates.Any((template) => template.Id == SelectedTemplate.Id);

        [RelayCommand(CanExecute = nameof(CanSave))]
        private void Save()
        {
            SelectedTemplate.Validate();
            if (SelectedTemplate.HasErrors)
            {
                return;
            }
            // Only name, path and default are copied onto the listed item. Setting Default there
            // runs the property handler: true clears the others, and false hands the flag to the
            // first template later.
            SelectedTemplate.HasUnsavedChanges = false;
            TemplateViewModel template = Templates.First((template) => template.Id == SelectedTemplate.Id);
            template.Name = SelectedTemplate.Name;
            template.Path = SelectedTemplate.Path;
            template.Default = SelectedTemplate.Default;
            // Refreshes version and logos from the project at the possibly changed path.
            UpdateTemplateFromAdtProject(template);
            _settings.TemplatesSettings.Save(true, false);

            Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Templates));
        }

        /// <summary>
        /// Standard templates can't be saved, and the template must already be listed.
        /// </summary>
        private bool CanSave() => IsLicensed && SelectedTemplate != null && !SelectedTemplate.Standard && Templates.Any((template) => template.Id == SelectedTemplate.Id);

        [RelayCommand(CanExecute = nameof(CanDelete))]
        private async Task Delete()
        {
            // SelectedTemplate is a clone made by Open, so the listed instance is found by Id
            // before deletion.
            TemplateViewModel template = Templates.First((template) => template.Id == SelectedTemplate.Id);
            await DeleteTemplate(template);
        }

        private bool CanDelete() => IsLicensed && SelectedTemplate != null && !SelectedTemplate.Standard && Templates.Any((template) => template.Id == SelectedTemplate.Id);

        [RelayCommand(CanExecute = nameof(CanUpgrade))]
        private async Task Upgrade()
        {
            // The folder picker starts in the directory that contains the template path; a
            // cancelled or empty pick aborts.
            string? currentDir = Path.GetDirectoryName(SelectedTemplate.Path);
            PickFolderResult folder = await _dialogManager.PickFolder("Select folder for the upgraded template", currentDir);
            if (folder == null || folder.Path.IsEmpty())
            {
                return;
            }
            // The upgrade is applied to a freshly opened project and written to the chosen folder
            // with script syntax validation skipped.
            AppDeployToolkitProject adtProject = AppDeployToolkitProject.Open(SelectedTemplate.Path);
            adtProject.Upgrade();
            adtProject.Save(folder.Path, new()
            {
                SkipScriptSyntaxValidation = true
            });

            // This comparison is ordinal and case-sensitive, unlike the one in Process. On a
            // match, Save commits the edited fields and reloads from disk.
            if (folder.Path.Equals(SelectedTemplate.Path))
            {
                Save();
            }
            else
            {
                // A template already listed at the target path is refreshed in place. Otherwise a
                // new template with the same name is created, persisted and inserted in sorted
                // position, as Add does.
                TemplateViewModel? template = Templates.FirstOrDefault((template) => folder.Path.Equals(template.Path));
                if (template != null)
                {
                    UpdateTemplateFromAdtProject(template, adtProject);
                }
                else
                {
                    template = new(this, _dialogManager, _settings, new Template());
                    template.Name = SelectedTemplate.Name;
                    template.Path = folder.Path;
                    UpdateTemplateFromAdtProject(template, adtProject);
                    _settings.TemplatesSettings.Templates.Add(template.Template);
                    _settings.TemplatesSettings.Save(true, false);
                    var existingTemplates = Templates;
                    var newList = new List<TemplateViewModel>(1 + existingTemplates.Count);
                    newList.AddRange(existingTemplates);
                    newList.Add(template);
                    SortTemplates(newList);

                    int index = newList.IndexOf(template);
                    Templates.Insert(index, template);
                }
            }
            Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Templates));
        }

        /// <summary>
        /// Offered only when an older PSADT version has been detected for the selected template.
        /// </summary>
        private bool CanUpgrade() => IsLicensed && SelectedTemplate != null && SelectedTemplate.IsLowerPsadtVersionDetected;

        [RelayCommand(CanExecute = nameof(CanDeleteFromContextMenu))]
        private async Task DeleteFromContextMenu(TemplateViewModel template)
        {
            await DeleteTemplate(template);
        }

        private async Task DeleteTemplate(TemplateViewModel template)
        {
            // Only the primary button confirms. Removing the item from the collection runs
            // Templates_CollectionChanged, which moves the default flag if the deleted item held
            // it.
            if (await _dialogManager.ShowDeleteConfirmation() == ContentDialogResult.Primary)
            {
                _settings.TemplatesSettings.Templates.Remove(template.Template);
                _settings.TemplatesSettings.Save(true, false);
                Templates.Remove(template);
                Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Templates));
            }
        }

        /// <summary>
        /// Standard templates can't be deleted.
        /// </summary>
        private bool CanDeleteFromContextMenu(TemplateViewModel template) => template != null && !template.Standard && IsLicensed;


        [RelayCommand]
        private void Cancel()
        {
            Messenger.Send(new RequestMainMenuNavigationMessage(MainMenuPageItemId.Templates));
        }

        [RelayCommand(CanExecute = nameof(CanExecuteOnNavigatingFrom))]
        private async Task OnNavigatingFrom(MainMenuPageItemId navigatingTo)
        {
            ContentDialogResult dialogResult;
            if (CanAdd())
            {
                dialogResult = await _dialogManager.ShowDialogAsync(
                    "Unsaved changes",
                    "Item has not been added yet. Would you like to continue editing?",
                    "Yes",
                    "No");
            }
            else
            {
                dialogResult = await _dialogManager.ShowDialogAsync(
                    "Unsaved changes",
                    "Item has not been saved yet. Would you like to continue editing?",
                    "Yes",
                    "No");
            }
            if (dialogResult != ContentDialogResult.Primary)
            {
                Messenger.Send(new RequestMainMenuNavigationMessage(navigatingTo));
            }
        }

        private bool CanExecuteOnNavigatingFrom() => SelectedTemplate != null && SelectedTemplate.HasUnsavedChanges;

        [RelayCommand]
        private void OnNavigatedFrom()
        {
            // With no selection, CanAdd, CanSave, CanDelete and CanUpgrade all return false until
            // the next New or Open.
            SelectedTemplate = null;
            SelectedTemplateHeader = null;
            SelectedTemplateDescription = null;
        }

        [RelayCommand]
        private async Task ShowGetPro()
        {
            // The dialog result is discarded; the dialog is informational only.
            _ = await _dialogManager.ShowDialogAsync(new ProFeatureDialogViewModel());
        }

        private void Templates_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Unhooking removed items and hooking added ones keeps one subscription per listed
            // item.
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    ((TemplateViewModel)item).PropertyChanged -= TemplateViewModel_PropertyChanged;
                }
            }

            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    ((TemplateViewModel)item).PropertyChanged += TemplateViewModel_PropertyChanged;
                }
            }

            try
            {
                // The flag makes TemplateViewModel_PropertyChanged ignore the Default writes made
                // here.
                _defaultTemplateChanging = true;
                // An added item that is marked default becomes the only default.
                TemplateViewModel? newTemplate = e.NewItems?.OfType<TemplateViewModel>().FirstOrDefault((template) => template.Default);
                if (newTemplate != null)
                {
                    AdjustDefaultTemplateSelection(newTemplate);
                }

                // If a removed item was default, the first remaining template takes the flag.
                // Example: deleting default C from [Standard, A, C] makes Standard the default and
                // saves the settings.
                TemplateViewModel? oldTemplate = e.OldItems?.OfType<TemplateViewModel>().FirstOrDefault((template) => template.Default);
                if (oldTemplate != null)
                {
                    AdjustDefaultTemplateSelection(Templates[0]);
                }
            }
            finally
            {
                _defaultTemplateChanging = false;
            }
            // Sent after every collection change, whether or not the default moved.
            Messenger.Send(new TemplatesUpdatedMessage());
        }

        private void TemplateViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Default changes matter, and they are ignored while a bulk rewrite is in
            // progress.
            if (e.PropertyName == nameof(TemplateViewModel.Default))
            {
                if (_defaultTemplateChanging)
                {
                    return;
                }

                bool changeDefault = false;
                try
                {
                    _defaultTemplateChanging = true;
                    TemplateViewModel currentTemplate = (TemplateViewModel)sender;
                    // Checking a template makes it the sole default. Unchecking is not applied to
                    // the others directly; instead the default is handed to the first template.
                    if (currentTemplate.Default)
                    {
                        AdjustDefaultTemplateSelection(currentTemplate);
                    }
                    else
                    {
                        changeDefault = true;
                    }
                }
                finally
                {
                    _defaultTemplateChanging = false;
                }

                if (changeDefault)
                {
                    // Deferred through the window's dispatcher queue so it runs after this
                    // notification has finished and the flag is reset. The write then re-enters
                    // this handler normally, which clears the other flags and saves. If
                    // Templates[0] was the one unchecked, it is checked again, so a default always
                    // remains.
                    App.Window.DispatcherQueue.TryEnqueue(() =>
                    {
                        Templates[0].Default = true;
                    });
                }
                // Sent for every Default change that is not suppressed, including a change to
                // false.
                Messenger.Send(new TemplatesUpdatedMessage());
            }
        }

        /// <summary>
        /// Leaves exactly one template with Default set, matched by reference, and saves the
        /// settings on every call.
        /// </summary>
        private void AdjustDefaultTemplateSelection(TemplateViewModel selectedTemplate)
        {
            foreach (var vm in Templates)
            {
                vm.Default = ReferenceEquals(selectedTemplate, vm);
            }
            _settings.TemplatesSettings.Save(true, false);
        }

        private List<TemplateViewModel> LoadTemplates()
        {
            List<TemplateViewModel> templates = [];
            foreach (Template template in _settings.TemplatesSettings.Templates)
            {
                // Relative paths are resolved against the settings' base directory before the
                // project is checked or opened.
                string templatePath = Path.IsPathFullyQualified(template.Path) ? template.Path : Path.GetFullPath(template.Path, _settings.BaseDirectory);
                // Without a license, non-app templates are skipped. Their stored default flag is
                // cleared so the default falls back to a template that is listed.
                if (!template.AppTemplate && !IsLicensed)
                {
                    template.Default = false;
                    continue;
                }
                string? version = null;
                string? logoPath = null;
                string? logoDarkPath = null;
                string? latestVersion = null;

                // Project data is read only when the path holds a valid project; otherwise
                // version, logos and latest version stay null.
                if (AppDeployToolkitProject.IsValidProject(templatePath))
                {
                    AppDeployToolkitProject project = AppDeployToolkitProject.Open(templatePath);
                    version = project.Version.ToString();
                    logoPath = project.Config.Assets_Logo;
                    if (project.Config is IAdtConfig adtConfig)
                    {
                        logoDarkPath = adtConfig.Assets_LogoDark;
                    }
                    latestVersion = project.Config.LatestVersion;
                }
                TemplateViewModel templateViewModel = new(this, _dialogManager, _settings, template, logoPath, logoDarkPath, version, latestVersion, template.AppTemplate);
                // Each loaded template is validated, so the constructor can reject a default that
                // has errors.
                templateViewModel.Validate();
                templates.Add(templateViewModel);
            }
            SortTemplates(templates);
            return templates;
        }

        private void Receive(LicenseActivatedMessage message)
        {
            OnPropertyChanged(nameof(IsLicensed));
        }

        private void SortTemplates(List<TemplateViewModel> templates)
        {
            // The template named "Standard V4 PSADT Template" sorts first, then templates whose
            // path starts with the base directory, then all others. Within each group the names
            // are compared with AlphanumericComparer. Example: a user template under the base
            // directory sorts before one stored elsewhere, whatever their names.
            templates.Sort((t1, t2) => "Standard V4 PSADT Template".Equals(t1.Name) != "Standard V4 PSADT Template".Equals(t2.Name)
            ? ("Standard V4 PSADT Template".Equals(t1.Name) ? -1 : 1)
            : t1.Path.StartsWith(_settings.BaseDirectory) != t2.Path.StartsWith(_settings.BaseDirectory)
            ? (t1.Path.StartsWith(_settings.BaseDirectory) ? -1 : 1)
            : AlphanumericComparer.Compare(t1.Name, t2.Name));
        }


    }
}
