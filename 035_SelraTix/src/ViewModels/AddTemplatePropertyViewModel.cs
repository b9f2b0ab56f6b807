/*
 * Backs a flyout that copies chosen Property rows into a named template. Fixed option lists let
 * each row choose what the template does with the property and whether it applies to the MSI, the
 * MST or both. The flow matches the other template flyouts. The caller fills SelectedRowsForAdd
 * and calls OpenFlyout, and the user may create and select a template or drop rows.
 * AddPropertiesToTemplate then copies the rows to TemplateManager, refreshes the template editor
 * and closes.
 */
using SelraTix.Templates;
using SelraTix.WPF.Commons.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.UI.Templates;

namespace SelraTix.ViewModels
{
    public class AddTemplatePropertyViewModel : NotifyPropertyChangedSupport
    {
        private ObservableList<TemplateProperty> _selectedRowsForAdd;
        private bool _isFlyoutOpened;

        /// <summary>
        /// Static, so every instance shares the same option lists; AllApplyOn and AllActions hand
        /// these instances out directly.
        /// </summary>
        private static readonly IEnumerable<string> ApplyOnOptions = new List<string>() { "MSI & MST",
            "MSI", "MST" };

        private static readonly IEnumerable<string> Actions = new List<string>() { "Add",
            "Remove", "Add if not exists", "Update if exists" };

        public AddTemplatePropertyViewModel()
        {
            AddPropertiesToTemplateCommand = new Presentation.CommandDelegate(AddPropertiesToTemplate);
            AddNewTemplateCommand = new Presentation.CommandDelegate(AddNewTemplate);
            CloseFlyoutCommand = new Presentation.CommandDelegate(CloseFlyout);
            RemoveRowFromTemplateCommand = new Presentation.CommandDelegate(RemoveRowFromTemplate);
        }

        /// <summary>
        /// Grid row the user points at; RemoveRowFromTemplate removes exactly this item from
        /// SelectedRowsForAdd.
        /// </summary>
        public TemplateProperty SelectedRowToAdd { get; set; }
        public IEnumerable<string> AllActions { get { return Actions; } }
        public IEnumerable<string> AllApplyOn { get { return ApplyOnOptions; } }
        /// <summary>
        /// Null here makes AddPropertiesToTemplate throw; AddNewTemplate fills it with the newly
        /// created name.
        /// </summary>
        public string SelectedTemplateName { get; set; }
        public string NewTemplateName { get; set; }
        public IEnumerable<string> AllTemplates
        {
            get
            {
                // Re-read from TemplateManager on each access, so the view only sees new templates
                // after a notice for AllTemplates.
                return DependencyManager.Find<TemplateManager>().Templates.Select(x => x.TemplateName).ToList();
            }
        }

        public ObservableList<TemplateProperty> SelectedRowsForAdd
        {
            get { return _selectedRowsForAdd; }
            set
            {
                this.SetProperty(ref _selectedRowsForAdd, value);
                OnPropertyChanged(nameof(SelectedRowsForAdd));
            }
        }

        public ICommand AddPropertiesToTemplateCommand { get; private set; }

        public ICommand AddNewTemplateCommand { get; private set; }

        public ICommand CloseFlyoutCommand { get; private set; }

        public ICommand RemoveRowFromTemplateCommand { get; private set; }

        public bool IsFlyoutOpened
        {
            get { return _isFlyoutOpened; }
            set { this.SetProperty(ref _isFlyoutOpened, value); }

        }

        public void OpenFlyout()
        {
            // Only the template list needs refreshing here; the option lists are fixed and never
            // change.
            OnPropertyChanged(nameof(AllTemplates));

            IsFlyoutOpened = true;
        }

        public void CloseFlyout()
        {
            IsFlyoutOpened = false;
        }

        public void AddNewTemplate()
        {

            // Null or empty input is ignored without any message.
            if (NewTemplateName != null && NewTemplateName != string.Empty)
            {
                // Case-insensitive duplicate check: an existing "Base" blocks a new "BASE" with
                // the exception below.
                if (AllTemplates.FirstOrDefault(x => x.ToLower() == NewTemplateName.ToLower()) == null)
                {
                    DependencyManager.Find<TemplateManager>().AddNewTemplate(NewTemplateName);
                    DependencyManager.Find<TemplateEditorViewModel>().RefreshView();
                    OnPropertyChanged(nameof(AllTemplates));
                    // The new template becomes the selection, and the input is cleared, each with
                    // a manual change notice since these are auto-properties.
                    SelectedTemplateName = NewTemplateName;
                    OnPropertyChanged(nameof(SelectedTemplateName));
                    NewTemplateName = null;
                    OnPropertyChanged(nameof(NewTemplateName));
                }
                else
                {
                    throw new AppRuntimeException("\"" + NewTemplateName + "\" template name already exists. Please choose another name or add to existing template");
                }
            }

        }

        public void AddPropertiesToTemplate()
        {
            if (SelectedTemplateName != null)
            {
                List<TemplateProperty> data = new List<TemplateProperty>();
                // Rows are copied into new TemplateProperty objects holding Name, Value, Action
                // and ApplyOn, so the template does not share the grid's instances.
                foreach (var row in SelectedRowsForAdd)
                {
                    TemplateProperty rowData = new TemplateProperty();
                    rowData.Name = row.Name;
                    rowData.Value = row.Value;
                    rowData.Action = row.Action;
                    rowData.ApplyOn = row.ApplyOn;
                    data.Add(rowData);
                }
                // The flyout closes only after the add and the refresh both succeed.
                DependencyManager.Find<TemplateManager>().AddPropertiesToTemplate(data, SelectedTemplateName);
                DependencyManager.Find<TemplateEditorViewModel>().RefreshView();
                CloseFlyout();
            }
            else
            {
                throw new AppRuntimeException("Please select a template");
            }
        }

        /// <summary>
        /// Removes the row the user pointed at from the staged list.
        /// </summary>
        private void RemoveRowFromTemplate()
        {
            SelectedRowsForAdd.Remove(SelectedRowToAdd);
        }
    }
}
