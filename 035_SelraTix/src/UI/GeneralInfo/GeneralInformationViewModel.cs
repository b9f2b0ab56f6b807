/*
 * View model for the general information page. It mirrors five Property table values plus the
 * INSTALLDIR location and the database codepage, and writes user edits back. Init copies the
 * stored properties into backing fields, and RefreshView reloads, revalidates and announces every
 * property on many database events. Edits flow back through the model's own PropertyChanged
 * handler, which skips values that have validation errors or already match the stored value. Row
 * events refresh only for relevant Property or Directory rows, and SelectInstallDir rewires the
 * INSTALLDIR row through a modal directory picker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.Database.Events;
using SelraTix.Events;
using SelraTix.Presentation;
using SelraTix.UI.FileEditor;
using SelraTix.ViewModels;
using SelraTix.Views;

namespace SelraTix.UI.GeneralInfo
{
    public class GeneralInformationViewModel : NotifyDataErrorInfoSupport2
    {
        private string _productName;
        private string _productVersion;
        private string _manufacturer;
        private string _productCode;
        private string _upgradeCode;

        public GeneralInformationViewModel()
        {
            // Init assigns the backing fields directly rather than through the setters, so loading
            // stored values raises no change notification and causes no write-back. The handler is
            // attached only afterward.
            Init();
            GenerateGuidForProductCodeCommand = new CommandDelegate(GenerateGuidForProductCode);
            GenerateGuidForUpgradeCodeCommand = new CommandDelegate(GenerateGuidForUpgradeCode);
            SelectInstallDirCommand = new AsyncCommandDelegate(SelectInstallDir);
            PropertyChanged += GeneralInformationViewModel_PropertyChanged;
        }

        public ICommand GenerateGuidForProductCodeCommand { get; }

        public ICommand GenerateGuidForUpgradeCodeCommand { get; }

        public ICommand SelectInstallDirCommand { get; }

        [PropertyValidator("ProductName", Validator = typeof(FieldRequiredValidator), Error = "Product Name is required.")]
        public string ProductName
        {
            get => _productName;
            set => SetProperty(ref _productName, value, "ProductName");
        }

        [PropertyValidator("ProductVersion", Validator = typeof(FieldRequiredValidator), Error = "Product Version is required.")]
        [PropertyValidator("ProductVersion", Validator = typeof(VersionValidator), Error = "Version must be a string in quad notation, \"Major.Minor.Build.Revision\" format where \"Major\" cannot be \"0\" and \"Revision\" is optional.")]
        public string ProductVersion
        {
            get => _productVersion;
            set => SetProperty(ref _productVersion, value, "ProductVersion");
        }
        
        [PropertyValidator("Manufacturer", Validator = typeof(FieldRequiredValidator), Error = "Manufacturer is required.")]
        public string Manufacturer
        {
            get => _manufacturer;
            set => SetProperty(ref _manufacturer, value, "Manufacturer");
        }

        [PropertyValidator("ProductCode", Validator = typeof(FieldRequiredValidator), Error = "Product Code is required.")]
        public string ProductCode
        {
            get => _productCode;
            set => SetProperty(ref _productCode, value, "ProductCode");
        }

        /// <summary>
        /// No validator is declared here, so any value, including an empty one, reaches the
        /// write-back handler.
        /// </summary>
        public string UpgradeCode
        {
            get => _upgradeCode;
            set => SetProperty(ref _upgradeCode, value, "UpgradeCode");
        }

        /// <summary>
        /// Both install directory properties resolve INSTALLDIR through the file editor's directory
        /// tree. OnRowsModified announces them again when Directory rows change.
        /// </summary>
        public string InstallDirTargetPath => DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetMsiTargetPathForDirectory("INSTALLDIR");

        public string InstallDirRealPath => DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetMsiTargetPathForDirectory("INSTALLDIR");

        public LookupValue DatabaseCodepage
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    var codepage = MsiDatabaseManager.GetDatabase().DatabaseCodePage;
                    // Matches the database codepage against the numeric Code of the "CodePage"
                    // lookup entries. SingleOrDefault throws if two entries share that code.
                    var value = AppConfigManager.GetLookupValues("CodePage").SingleOrDefault(x => x.Code.ToInt() == codepage);
                    if (value != null)
                    {
                        return value;
                    }
                }
                // Used when no database is open or the codepage has no lookup entry: returns the
                // entry whose code is 0.
                return AppConfigManager.GetLookupValues("CodePage").SingleOrDefault(x => x.Code.ToInt() == 0);
            }
            set
            {
                // With no database open, the assignment is ignored. Otherwise the codepage is
                // stored, a modified event is published and any codepage error is cleared.
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    MsiDatabaseManager.GetDatabase().DatabaseCodePage = value.Code.ToInt();
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new DatabaseCodePageModifiedEvent());
                    RemoveError("DatabaseCodepage");
                }
            }
        }

        public IEnumerable<LookupValue> AvailableCodepages => AppConfigManager.GetLookupValues("CodePage");

        [EventListener(Event = typeof(DatabaseClosedEvent))]
        [EventListener(Event = typeof(TransformAppliedEvent))]
        [EventListener(Event = typeof(TransformCreatedEvent))]
        [EventListener(Event = typeof(TransformRemovedEvent))]
        [EventListener(Event = typeof(MergeModuleAppliedEvent))]
        [EventListener(Event = typeof(DirectoriesAndFilesModifiedEvent))]
        [EventListener(Event = typeof(DatabaseCleanedEvent))]
        [EventListener(Event = typeof(TableAddedEvent))]
        [EventListener(Event = typeof(TableImportedEvent))]
        [EventListener(Event = typeof(TableDroppedEvent))]
        [EventListener(Event = typeof(BulkCellUpdateEvent))]
        [EventListener(Event = typeof(CabBuildEvent))]
        [EventListener(Event = typeof(DatabaseRefreshedEvent))]
        [EventListener(Event = typeof(TemplateAppliedEvent))]
        public void RefreshView()
        {
            // Reloads, then validates the loaded values, then raises PropertyChanged with a null
            // name so bindings refresh every property. A null name matches no case in the
            // write-back switch.
            Init();
            Validate();
            OnPropertyChanged(null);
        }

        private void Init()
        {
            _productName = MsiDatabaseUtils.GetProperty("ProductName").SafeToString();
            _productVersion = MsiDatabaseUtils.GetProperty("ProductVersion").SafeToString();
            _manufacturer = MsiDatabaseUtils.GetProperty("Manufacturer").SafeToString();
            _productCode = MsiDatabaseUtils.GetProperty("ProductCode").SafeToString();
            _upgradeCode = MsiDatabaseUtils.GetProperty("UpgradeCode").SafeToString();
        }

        [EventListener(Event = typeof(DatabaseOpenedEvent))]
        private void OnDatabaseOpenedEvent(DatabaseOpenedEvent appEvent)
        {
            // Reports progress to the open-database dialog when a callback is supplied: first the
            // message, then one processed step after the refresh.
            appEvent.ProgressCallback?.SetMessage("Loading General Information Editor");
            RefreshView();
            appEvent.ProgressCallback?.AddProcessed();
        }

        [EventListener(Event = typeof(RowsAddedEvent))]
        private void OnRowsAdded(RowsAddedEvent @event)
        {
            // Added, deleted, key-changed and edited rows all go through OnRowsModified.
            OnRowsModified(@event.AddedRows.ToArray());
        }

        [EventListener(Event = typeof(RowsDeletedEvent))]
        private void OnRowsDeleted(RowsDeletedEvent @event)
        {
            OnRowsModified(@event.DeletedRows.ToArray());
        }

        [EventListener(Event = typeof(PrimaryKeyModifiedEvent))]
        private void OnPrimaryKeyModified(PrimaryKeyModifiedEvent @event)
        {
            // A key change counts as deleting the old row and adding the new one, so either row's
            // property name can trigger the refresh.
            OnRowsModified(@event.DeletedRow, @event.AddedRow);
        }

        [EventListener(Event = typeof(RowModifiedEvent))]
        private void OnRowModified(RowModifiedEvent @event)
        {
            OnRowsModified(@event.DataObject.Row);
        }

        private void OnRowsModified(params MsiDataRow[] modifiedRows)
        {
            // A full refresh happens only when a Property table row for one of the five mirrored
            // names changed. A change to any other Property row does nothing.
            if (modifiedRows.Where(row => "Property".Equals(row.Table.TableName))
                .Select(row => row["Property"].ValueAsString())
                .Any(propertyName => "ProductName".Equals(propertyName)
                                     || "ProductVersion".Equals(propertyName)
                                     || "Manufacturer".Equals(propertyName)
                                     || "ProductCode".Equals(propertyName)
                                     || "UpgradeCode".Equals(propertyName)))
            {
                RefreshView();
            }
            else if (modifiedRows.FirstOrDefault(x => "Directory".Equals(x.Table.TableName)) is {Table: not null})
            {
                OnPropertyChanged("InstallDirTargetPath");
                OnPropertyChanged("InstallDirRealPath");
            }
        }

        private void GenerateGuidForProductCode()
        {
            // Assigns through the setter rather than the field, so the new GUID can reach the
            // write-back handler.
            ProductCode = MsiDatabaseUtils.GenerateGuid();
        }

        private void GenerateGuidForUpgradeCode()
        {
            UpgradeCode = MsiDatabaseUtils.GenerateGuid();
        }

        private async Task SelectInstallDir()
        {
            // The null-conditional chain yields null when there is no database, Directory table or
            // INSTALLDIR row. Otherwise it yields that row's key, which is passed to the picker.
            var installDir = MsiDatabaseManager.GetDatabase()?
                .FindTable("Directory")?
                .FindRows()
                .Where("Directory", "INSTALLDIR")
                .GetSingleResult()
                ?["Directory"]
                .ValueAsString();
            var selectDirVM = new SelectDirectoryFromMsiViewModel(installDir,  false);
            WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(selectDirVM);
            selectDirVM.ShowModalWindow();
            
            // Nothing changes unless the picker was confirmed with a directory selected.
            if (selectDirVM.Confirmed && selectDirVM.SelectedDirectory != null)
            {
                var dialog = new WorkerWithProgressDialog();
                dialog.SetMessage("Updating INSTALLDIR");
                await dialog.ExecuteAction(() =>
                {
                    var directories = MsiDatabaseManager.GetDatabase().FindTable("Directory");
                    // The Directory table is created from its predefined schema when absent, so
                    // the INSTALLDIR row has a table to go into.
                    if (directories == null)
                    {
                        directories = MsiDatabaseManager.GetDatabase().CreatePredefinedTable("Directory");
                        MsiDatabaseManager.GetDatabase().AddTable(directories);
                    }
                    var targetDirRow = directories.FindRows().Where("Directory", "TARGETDIR").GetSingleResult();
                    var installDirRow = directories.FindRows().Where("Directory", "INSTALLDIR").GetSingleResult();
                    var selectedDirRow = directories.FindRows().Where("Directory", selectDirVM.SelectedDirectory.MainEntry.Directory).GetSingleResult();
                    // Selecting INSTALLDIR itself ends the update without changes.
                    if (selectedDirRow != null && installDirRow == selectedDirRow)
                    {
                        return;
                    }

                    // A missing INSTALLDIR row is built here but added to the table only at the
                    // end, after its columns are set.
                    if (installDirRow == null)
                    {
                        installDirRow = directories.CreateRow();
                        installDirRow["Directory"].Value = "INSTALLDIR";
                    }

                    // An existing selection that is not a Windows folder simply becomes
                    // INSTALLDIR's parent.
                    if (selectedDirRow != null && !selectDirVM.SelectedDirectory.IsWindowsFolder)
                    {
                        installDirRow["Directory_Parent"].Value = selectedDirRow["Directory"].Value;
                    }
                    else
                    {
                        // For Windows folders, or selections with no row yet, TARGETDIR and a row
                        // for the selected folder are created from the picker's entry before
                        // INSTALLDIR points at it.
                        if (targetDirRow == null)
                        {
                            targetDirRow = directories.CreateRow();
                            targetDirRow["Directory"].Value = "TARGETDIR";
                            directories.AddRow(targetDirRow);
                        }

                        if (selectedDirRow == null)
                        {
                            selectedDirRow = directories.CreateRow();
                            selectedDirRow["Directory"].Value = selectDirVM.SelectedDirectory.MainEntry.Directory;
                            selectedDirRow["Directory_Parent"].Value = selectDirVM.SelectedDirectory.MainEntry.Parent;
                            selectedDirRow["DefaultDir"].Value = selectDirVM.SelectedDirectory.MainEntry.DefaultDir;
                            directories.AddRow(selectedDirRow);
                        }

                        installDirRow["Directory_Parent"].Value = selectDirVM.SelectedDirectory.MainEntry.Directory;
                    }

                    // In the MSI Directory table, a DefaultDir of "." makes INSTALLDIR resolve to
                    // the same location as its parent.
                    installDirRow["DefaultDir"].Value = ".";
                    // Only a row created above still needs adding; an existing row was edited in
                    // place.
                    if (!installDirRow.AddedToTable)
                    {
                        directories.AddRow(installDirRow);
                    }

                    // Both views are refreshed after the edit so the file tree and the INSTALLDIR
                    // paths show the new location.
                    DependencyManager.Find<FileEditorViewModel>().RefreshView();
                    RefreshView();
                });
            }
        }
        
        private async void GeneralInformationViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var propertyName = e.PropertyName;
            // Values with validation errors are not written; for example, an empty ProductName
            // stays only in the view model.
            if (GetErrors(propertyName).IsNotEmpty())
            {
                return;
            }

            switch (propertyName)
            {
                case "ProductName":
                    SetProperty("ProductName", ProductName, false);
                    break;
                case "Manufacturer":
                    SetProperty("Manufacturer", Manufacturer, false);
                    break;
                case "ProductCode":
                    SetProperty("ProductCode", ProductCode, false);
                    break;
                case "UpgradeCode":
                    SetProperty("UpgradeCode", UpgradeCode, false);
                    break;
                case "ProductVersion":
                {
                    // ProductVersion is handled on its own: an empty version is never written, and
                    // an existing row is updated through the cascade action model instead of
                    // MsiDatabaseUtils.SetProperty.
                    if (ProductVersion.IsEmpty())
                    {
                        return;
                    }

                    // Skips the write when the stored value is unchanged.
                    if (string.Equals(MsiDatabaseUtils.GetProperty(propertyName).SafeToString(), ProductVersion))
                    {
                        return;
                    }

                    var propertyTable = MsiDatabaseManager.GetDatabase().FindTable("Property");
                    // Creates and registers the Property table from its predefined schema when the
                    // database has none.
                    if (propertyTable == null)
                    {
                        propertyTable = MsiDatabaseManager.GetDatabase().CreatePredefinedTable("Property");
                        MsiDatabaseManager.GetDatabase().AddTable(propertyTable);
                    }
                    var propertyRow = propertyTable.FindRows().Where("Property", propertyName).GetSingleResult();
                    // A missing row is created and added directly. An existing Value cell is
                    // updated asynchronously inside this async void handler, so the setter that
                    // raised the change returns before the update finishes.
                    if (propertyRow == null)
                    {
                        propertyRow = propertyTable.CreateRow();
                        propertyRow["Property"].Value = propertyName;
                        propertyRow["Value"].Value = ProductVersion;
                        propertyTable.AddRow(propertyRow);
                    }
                    else
                    {
                        await DependencyManager.Find<CascadeActionViewModel>().UpdateAsync(propertyRow["Value"], ProductVersion);
                    }
                    break;
                }
            }
        }

        private void SetProperty(string propertyName, string propertyValue, bool deleteOnEmpty)
        {
            // Writes only when the stored value differs, so announcing an unchanged value again
            // does not touch the database.
            if (string.Equals(MsiDatabaseUtils.GetProperty(propertyName).SafeToString(), propertyValue))
            {
                return;
            }
            MsiDatabaseUtils.SetProperty(propertyName, propertyValue, deleteOnEmpty);
        }

        private class VersionValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                // Empty input counts as valid here; FieldRequiredValidator reports emptiness
                // instead.
                if (objectToValidate.IsEmpty())
                {
                    return true;
                }

                try
                {
                    var r = new Regex(@"^(?<![.\d])\d+(?:\.\d+)+(?![.\d])$");
                    return r.Match(objectToValidate.SafeToString()).Success;
                }
                catch
                {
                    // Any exception during matching marks the value as invalid.
                    return false;
                }
            }
        }
    }
}
