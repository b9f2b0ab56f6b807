using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Events;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.Templates;
using SelraTix.UI.Templates;

namespace SelraTix.ViewModels
{
    /// <summary>
    /// The template editor: the templates of the TemplateManager (013) with the properties,
    /// registry entries, custom actions and summary information of the selected one, the
    /// PowerShell template properties, and applying the selected template to the open database
    /// (TemplateService).
    /// </summary>
    public class TemplateEditorViewModel : NotifyPropertyChangedSupport
    {
        private Template _selectedTemplate;
        private string _filterText;
        private bool _isFlyoutOpened;
        private bool _isPowerShellFlyoutOpened;
        private bool _isViewSelected;

        public TemplateEditorViewModel()
        {
            ApplyTemplateCommand = new AsyncCommandDelegate(ApplyTemplate, () => SelectedTemplate != null && MsiDatabaseManager.IsDatabaseOpened());
            RemoveTemplateCommand = new CommandDelegate(RemoveTemplate, () => SelectedTemplate != null);
        }

        public ICommand ApplyTemplateCommand { get; }

        public ICommand RemoveTemplateCommand { get; }

        public IEnumerable<Template> Templates => DependencyManager.Find<TemplateManager>().Templates
            .Where(template => _filterText.IsEmpty() || template.TemplateName.IndexOf(_filterText, System.StringComparison.OrdinalIgnoreCase) >= 0)
            .ToList();

        public Template SelectedTemplate
        {
            get => _selectedTemplate;
            set
            {
                SetProperty(ref _selectedTemplate, value);
                RefreshSelectedTemplate();
            }
        }

        public string FilterText
        {
            get => _filterText;
            set
            {
                SetProperty(ref _filterText, value);
                OnPropertyChanged(nameof(Templates));
            }
        }

        public IEnumerable<TemplatePropertyModel> Properties =>
            SelectedTemplate?.Properties?.Properties?.Select(property => new TemplatePropertyModel(property, SelectedTemplate.TemplateName)).ToList();

        public IEnumerable<TemplateRegistryModel> Registries =>
            SelectedTemplate?.Registries?.Registries?.Select(registry => new TemplateRegistryModel(registry, SelectedTemplate.TemplateName)).ToList();

        public IEnumerable<TemplateCustomActionModel> CustomActions =>
            SelectedTemplate?.CustomActions?.CustomActions?.Select(customAction => new TemplateCustomActionModel(customAction, SelectedTemplate.TemplateName)).ToList();

        public TemplateSummaryInformationModel SummaryInformation =>
            SelectedTemplate == null ? null : new TemplateSummaryInformationModel(SelectedTemplate);

        public IEnumerable<TemplatePowerShellPropertyModel> PowerShellProperties =>
            DependencyManager.Find<TemplateManager>().PowerShellProperties.Select(property => new TemplatePowerShellPropertyModel(property)).ToList();

        public bool IsFlyoutOpened
        {
            get => _isFlyoutOpened;
            set => SetProperty(ref _isFlyoutOpened, value);
        }

        public bool IsPowerShellFlyoutOpened
        {
            get => _isPowerShellFlyoutOpened;
            set => SetProperty(ref _isPowerShellFlyoutOpened, value);
        }

        public bool IsViewSelected
        {
            get => _isViewSelected;
            set => SetProperty(ref _isViewSelected, value);
        }

        /// <summary>
        /// The templates were changed by someone else: the list is read again and the selection is
        /// kept by name.
        /// </summary>
        public void RefreshView()
        {
            var selectedName = SelectedTemplate?.TemplateName;
            OnPropertyChanged(nameof(Templates));
            _selectedTemplate = Templates.FirstOrDefault(template => template.TemplateName == selectedName);
            OnPropertyChanged(nameof(SelectedTemplate));
            RefreshSelectedTemplate();
        }

        public void RefreshPSBinding()
        {
            OnPropertyChanged(nameof(PowerShellProperties));
        }

        private void RefreshSelectedTemplate()
        {
            OnPropertyChanged(nameof(Properties));
            OnPropertyChanged(nameof(Registries));
            OnPropertyChanged(nameof(CustomActions));
            OnPropertyChanged(nameof(SummaryInformation));
            (ApplyTemplateCommand as IRaiseCanExecuteChanged)?.RaiseCanExecuteChanged();
            (RemoveTemplateCommand as IRaiseCanExecuteChanged)?.RaiseCanExecuteChanged();
        }

        private async Task ApplyTemplate()
        {
            var template = SelectedTemplate;
            var worker = new WorkerWithProgressDialog();
            worker.SetMessage("Applying template " + template.TemplateName + "...");
            var templateConfig = new TemplateConfig
            {
                TemplateName = template.TemplateName,
                Properties = template.Properties,
                Registries = template.Registries,
                CustomActions = template.CustomActions,
                SummaryInformation = template.SummaryInformation
            };
            await worker.ExecuteAction(() => DependencyManager.Find<TemplateService>().ApplyTemplate(templateConfig));
            DependencyManager.Find<ApplicationEventManager>().PublishEvent(new TemplateAppliedEvent());
        }

        private void RemoveTemplate()
        {
            DependencyManager.Find<TemplateManager>().RemoveTemplate(SelectedTemplate);
            SelectedTemplate = null;
            RefreshView();
        }
    }
}
