/*
 * Collects a name and a .ps1 script path for a new PowerShell property, storing both directly on
 * one TemplatePowerShellProperty. Confirm stays disabled until both values are non-empty. On
 * confirm, the property is added through the TemplateManager, the registered
 * TemplateEditorViewModel refreshes its view and PowerShell binding, and the window closes.
 */
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.Services;
using SelraTix.Templates;
using SelraTix.UI.Templates;
using System.Windows.Input;

namespace SelraTix.ViewModels
{
    public class AddCustomPSScriptViewModel : WindowViewModel
    {
        private readonly TemplatePowerShellProperty _property;

        public AddCustomPSScriptViewModel()
        {
            _property = new TemplatePowerShellProperty();
            ConfirmCommand = new CommandDelegate(Confirm, CanAddProperty);
            CancelCommand = new CommandDelegate(Cancel);
            BrowsePowerShellScriptCommand = new CommandDelegate(BrowsePowerShellScript);
        }

        public ICommand ConfirmCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand BrowsePowerShellScriptCommand { get; }

        /// <summary>
        /// Writes through to the held property and raises PropertyChanged, so a path picked by the
        /// browse command shows in the view.
        /// </summary>
        public string Path
        {
            get => _property.Path;
            set
            {
                _property.Path = value;
                OnPropertyChanged(nameof (Path));
            }
        }

        public string Name
        {
            get => _property.Name;
            set
            {
                _property.Name = value;
                OnPropertyChanged(nameof (Name));
            }
        }

        private bool CanAddProperty()
        {
            return Path.IsNotEmpty() && Name.IsNotEmpty();
        }

        /// <summary>
        /// The property is added before the editor refreshes; otherwise the refreshed view and
        /// binding would not include it.
        /// </summary>
        private void Confirm()
        {
            DependencyManager.Find<TemplateManager>().AddPowerShellPropertiesToTemplate(_property);
            DependencyManager.Find<TemplateEditorViewModel>().RefreshView();
            DependencyManager.Find<TemplateEditorViewModel>().RefreshPSBinding();
            CloseWindow();
        }

        private void Cancel()
        {
            CloseWindow();
        }

        private void BrowsePowerShellScript()
        {
            Path = OpenFileServiceHelpers.SelectFileWithDialog(".ps1",
                "PowerShell Files (.ps1)|*.ps1");
        }
    }
}
