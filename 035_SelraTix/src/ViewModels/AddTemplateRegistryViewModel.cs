/*
 * Backs a flyout that copies chosen Registry rows into a named template. It follows the same steps
 * as the other template flyouts. The caller fills SelectedRowsForAdd and calls OpenFlyout, which
 * refreshes the template list. The user may then create and select a template with AddNewTemplate
 * or remove staged rows. AddRegistriesToTemplate passes copies of the rows to TemplateManager,
 * refreshes the template editor and closes the flyout.
 */
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Presentation;
using SelraTix.Templates;
using SelraTix.UI.Templates;
using SelraTix.WPF.Commons.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Telemetry;

namespace SelraTix.ViewModels
{
    public class AddTemplateRegistryViewModel : NotifyPropertyChangedSupport
    {
        private ObservableList<TemplateRegistry> _selectedRowsForAdd;
        private bool _isFlyoutOpened;

        public AddTemplateRegistryViewModel()
        {
            AddRegistriesToTemplateCommand = new Presentation.CommandDelegate(AddRegistriesToTemplate);
            AddNewTemplateCommand = new Presentation.CommandDelegate(AddNewTemplate);
            CloseFlyoutCommand = new Presentation.CommandDelegate(CloseFlyout);
            RemoveRowFromTemplateCommand = new Presentation.CommandDelegate(RemoveRowFromTemplate);
        }

        /// <summary>
        /// Grid row the user points at; RemoveRowFromTemplate removes exactly this item from
        /// SelectedRowsForAdd.
        /// </summary>
        public TemplateRegistry SelectedRowToAdd { get; set; }

        /// <summary>
        /// Must be set before adding, or AddRegistriesToTemplate throws; AddNewTemplate sets it to
        /// the template it creates.
        /// </summary>
        public string SelectedTemplateName { get; set; }
        public string NewTemplateName { get; set; }
        public IEnumerable<string> AllTemplates
        {
            get
            {
                // Rebuilt from TemplateManager on each read, so a change notice for AllTemplates
                // is what makes the view show new templates.
                return DependencyManager.Find<TemplateManager>().Templates.Select(x => x.TemplateName).ToList();
            }
        }

        public ObservableList<TemplateRegistry> SelectedRowsForAdd
        {
            get { return _selectedRowsForAdd; }
            set
            {
                this.SetProperty(ref _selectedRowsForAdd, value);
                OnPropertyChanged(nameof(SelectedRowsForAdd));
            }
        }

        public ICommand AddRegistriesToTemplateCommand { get; private set; }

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
            // Re-notifies the template list so templates added since the last opening appear.
            OnPropertyChanged(nameof(AllTemplates));

            IsFlyoutOpened = true;
        }

        public void CloseFlyout()
        {
            IsFlyoutOpened = false;
        }

        public void AddNewTemplate()
        {

            // A null or empty name leaves everything unchanged and shows no error.
            if (NewTemplateName != null && NewTemplateName != string.Empty)
            {
                // Name comparison ignores case, so "Common" and "common" count as the same
                // template and the exception below is thrown.
                if (AllTemplates.Where(x => x.ToLower() == NewTemplateName.ToLower()).FirstOrDefault() == null)
                {
                    DependencyManager.Find<TemplateManager>().AddNewTemplate(NewTemplateName);
                    DependencyManager.Find<TemplateEditorViewModel>().RefreshView();
                    OnPropertyChanged(nameof(AllTemplates));
                    // Selects the new template and clears the input box, with explicit notices
                    // because these auto-properties raise none.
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

        public void AddRegistriesToTemplate()
        {
            if (SelectedTemplateName != null)
            {
                List<TemplateRegistry> data = new List<TemplateRegistry>();
                foreach (var row in SelectedRowsForAdd)
                {
                    // Each row is copied into a new TemplateRegistry, including the component
                    // reference and the 64-bit flag, so later grid edits don't reach the template.
                    TemplateRegistry rowData = new TemplateRegistry();
                    rowData.Registry = row.Registry;
                    rowData.Root = row.Root;
                    rowData.Key = row.Key;
                    rowData.Name = row.Name;
                    rowData.Value = row.Value;
                    rowData.Component_ = row.Component_;
                    rowData.Is64bit = row.Is64bit;
                    data.Add(rowData);
                }
                // Closing happens last, so the flyout stays open if the add or refresh throws.
                DependencyManager.Find<TemplateManager>().AddRegistriesToTemplate(data, SelectedTemplateName);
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
