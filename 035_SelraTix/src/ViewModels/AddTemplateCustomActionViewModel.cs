/*
 * Backs a flyout that copies chosen CustomAction rows into a named template. The caller sets
 * SelectedRowsForAdd and calls OpenFlyout, which makes the view re-read the template list and the
 * ExtendedType column check from the current TemplateManager and database. While the flyout is
 * open, the user can create and select a template with AddNewTemplate, or drop rows with
 * RemoveRowFromTemplate. AddCustomActionsToTemplate copies each row and pulls the Binary-table
 * payload for script, DLL and EXE action types. It then passes both lists to TemplateManager,
 * refreshes the template editor and closes the flyout.
 */
using SelraTix.Commons;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Presentation;
using SelraTix.Templates;
using SelraTix.UI.Templates;
using SelraTix.WPF.Commons.Controls;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace SelraTix.ViewModels
{
    public class AddTemplateCustomActionViewModel : NotifyPropertyChangedSupport
    {
        /// <summary>
        /// Rows staged for adding. The caller supplies this list through SelectedRowsForAdd; this
        /// class never creates it.
        /// </summary>
        private ObservableList<TemplateCustomAction> _selectedRowsForAdd;
        private bool _isFlyoutOpened;

        public AddTemplateCustomActionViewModel()
        {
            AddCustomActionsToTemplateCommand = new Presentation.CommandDelegate(AddCustomActionsToTemplate);
            AddNewTemplateCommand = new Presentation.CommandDelegate(AddNewTemplate);
            CloseFlyoutCommand = new Presentation.CommandDelegate(CloseFlyout);
            RemoveRowFromTemplateCommand = new Presentation.CommandDelegate(RemoveRowFromTemplate);
        }

        /// <summary>
        /// Grid row the user points at; RemoveRowFromTemplate removes exactly this item from
        /// SelectedRowsForAdd.
        /// </summary>
        public TemplateCustomAction SelectedRowToAdd { get; set; }

        /// <summary>
        /// Template that receives the rows. Leaving it null makes AddCustomActionsToTemplate throw
        /// instead of adding. AddNewTemplate sets it with an explicit change notice, because the
        /// auto-property raises none.
        /// </summary>
        public string SelectedTemplateName { get; set; }
        public string NewTemplateName { get; set; }
        public IEnumerable<string> AllTemplates
        {
            get
            {
                // Built fresh from TemplateManager on every read, so the view only picks up new
                // templates after a change notice for AllTemplates.
                return DependencyManager.Find<TemplateManager>().Templates.Select(x => x.TemplateName).ToList();
            }
        }
        public ObservableList<TemplateCustomAction> SelectedRowsForAdd
        {
            get { return _selectedRowsForAdd; }
            set
            {
                this.SetProperty(ref _selectedRowsForAdd, value);
                OnPropertyChanged(nameof(SelectedRowsForAdd));
            }
        }
        /// <summary>
        /// True only when a database is open, it has a CustomAction table and that table has an
        /// ExtendedType column; the null-conditional chain turns any missing piece into false. It
        /// is evaluated on read, so OpenFlyout raises its notice to make the view re-check it for
        /// the current database.
        /// </summary>
        public bool IsExtendedTypeColumnVisible { get { return MsiDatabaseManager.GetDatabase()?.FindTable("CustomAction")?.GetColumn("ExtendedType") != null; } }
        public ICommand AddCustomActionsToTemplateCommand { get; private set; }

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
            // Both notices are raised before the flyout opens, so the grid columns and template
            // list match the database and templates as they are now.
            OnPropertyChanged(nameof(IsExtendedTypeColumnVisible));
            OnPropertyChanged(nameof(AllTemplates));
            IsFlyoutOpened = true;
        }

        public void CloseFlyout()
        {
            IsFlyoutOpened = false;
        }

        public void AddNewTemplate()
        {

            // A null or empty name does nothing at all; no error is raised.
            if (NewTemplateName != null && NewTemplateName != string.Empty)
            {
                // Case-insensitive duplicate check: if "Default" exists, a new name "default" is
                // rejected with the exception below.
                if (AllTemplates.Where(x => x.ToLower() == NewTemplateName.ToLower()).FirstOrDefault() == null)
                {
                    DependencyManager.Find<TemplateManager>().AddNewTemplate(NewTemplateName);
                    DependencyManager.Find<TemplateEditorViewModel>().RefreshView();
                    OnPropertyChanged(nameof(AllTemplates));
                    // Selecting the new name makes the next add target it. Clearing
                    // NewTemplateName empties the input box; both need manual notices because they
                    // are plain auto-properties.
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

        public void AddCustomActionsToTemplate()
        {
            if (SelectedTemplateName != null)
            {
                List<TemplateCustomAction> data = new List<TemplateCustomAction>();
                List<BinaryFile> files = new List<BinaryFile>();
                var binaryTable = MsiDatabaseManager.GetDatabase().FindTable("Binary");
                // Each row is copied field by field into a new TemplateCustomAction, so the
                // template gets objects separate from the grid rows.
                foreach (var row in SelectedRowsForAdd)
                {
                    TemplateCustomAction rowData = new TemplateCustomAction();
                    rowData.Action = row.Action;
                    rowData.Type = row.Type;
                    rowData.Source = row.Source;
                    rowData.Target = row.Target;
                    rowData.ExtendedType = row.ExtendedType;
                    rowData.SequenceNumber = row.SequenceNumber;
                    rowData.SequenceCondition = row.SequenceCondition;

                    // The numeric Type is looked up in CellValueLookupConfig under group "Group1"
                    // for CustomAction.Type. If nothing matches, typeAttribute stays null and no
                    // binary is collected for that row.
                    var type = rowData.Type.ToNullableInt();
                    var typeAttribute = DependencyManager.Find<CellValueLookupConfig>()
                        .FindSingleAttributeForGroupAndValue("Group1", type, "CustomAction", "Type");
                    if (typeAttribute != null)
                    {
                        // Only these four kinds keep their payload in the Binary table, stored
                        // under the row's Source name.
                        if (typeAttribute.Value == CustomActionTypeConstants.VbScriptInBinaryTable || typeAttribute.Value == CustomActionTypeConstants.JScriptInBinaryTable || typeAttribute.Value == CustomActionTypeConstants.DllInBinaryTable || typeAttribute.Value == CustomActionTypeConstants.ExeInBinaryTable)
                        {
                            // GetSingleResult fetches the Binary row whose Name equals Source. Its
                            // Data stream is copied whole into memory, and both using blocks
                            // dispose their streams even if copying fails.
                            using (Stream stream = binaryTable.FindRows().Where("Name", row.Source).GetSingleResult()["Data"].Value as Stream)
                            using (MemoryStream ms = new MemoryStream())
                            {
                                stream.CopyTo(ms);
                                BinaryFile fileData = new BinaryFile(row.Source, ms.ToArray());
                                files.Add(fileData);
                            }
                        }
                    }


                    data.Add(rowData);
                }
                // Order is rows, then binaries, then editor refresh, then close; if any step
                // throws, the flyout stays open.
                DependencyManager.Find<TemplateManager>().AddCustomActionsToTemplate(data, SelectedTemplateName);
                DependencyManager.Find<TemplateManager>().AddCustomActionBinariesToTemplate(files, SelectedTemplateName);
                DependencyManager.Find<TemplateEditorViewModel>().RefreshView();
                CloseFlyout();
            }
            else
            {
                throw new AppRuntimeException("Please select a template");
            }
        }

        private void RemoveRowFromTemplate()
        {
            SelectedRowsForAdd.Remove(SelectedRowToAdd);
        }
    }
}
