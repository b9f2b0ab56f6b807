/*
 * Exposes the open installer database's general product properties, the INSTALLDIR path and the
 * database codepage as bindable properties. Getters read live through MsiDatabaseUtils,
 * MsiDatabaseManager and the file editor's directory tree, and setters write back and raise change
 * notifications. Methods marked with EventListener attributes turn database events into
 * notifications: broad events such as transforms, imports or refreshes re-notify every property,
 * while row-level events notify only the properties the changed rows touch.
 */
using SelraTix.Commands;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.Database.Events;
using SelraTix.Events;
using SelraTix.Presentation;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.ViewModels
{
    public class GeneralInformationViewModel : NotifyDataErrorInfoSupport
    {
        public GeneralInformationViewModel()
        {
            // The commands object is given this view model, and it is assigned only here because
            // the setter is private.
            Commands = new GeneralInformationCommands(this);
        }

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
            // Clears any codepage validation error first, so an error from the previous database
            // state does not outlive the change.
            RemoveError(nameof(DatabaseCodepage));
            // A null property name is the INotifyPropertyChanged convention for "all properties
            // changed", so bindings re-read every getter.
            OnPropertyChanged(null);
        }

        [EventListener(Event = typeof(DatabaseOpenedEvent))]
        public void OnDatabaseOpenedEvent(DatabaseOpenedEvent appEvent)
        {
            // The progress callback is optional, so each call is skipped when it is null. Setting
            // the message, refreshing and then counting one processed item reports this editor as
            // a single unit of loading work.
            appEvent.ProgressCallback?.SetMessage("Loading General Inforamation Editor");
            RefreshView();
            appEvent.ProgressCallback?.AddProcessed();
        }

        [EventListener(Event = typeof(RowsAddedEvent))]
        private void OnRowsAdded(RowsAddedEvent @event)
        {
            // The rows are copied into an array and passed to the shared handler, which inspects
            // them more than once.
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
            // A key change is handled as the old row plus the new row. For example, renaming the
            // ProductName row to another name still notifies ProductName through the old row.
            OnRowsModified(new[] { @event.DeletedRow, @event.AddedRow });
        }

        [EventListener(Event = typeof(RowModifiedEvent))]
        private void OnRowModified(RowModifiedEvent @event)
        {
            OnRowsModified(new[] { @event.DataObject.Row });
        }

        private void OnRowsModified(params MsiDataRow[] modifedRows)
        {
            // Only the table of the first row from the Property table is checked, and the column
            // checks below guard the row["Property"] lookup.
            var propertyTable = modifedRows.FirstOrDefault(x => "Property".Equals(x.Table.TableName))?.Table;
            if (propertyTable != null && propertyTable.HasColumn("Property") && propertyTable.HasColumn("Value"))
            {
                foreach (var row in modifedRows)
                {
                    // Only the five bound property names raise notifications, and every other
                    // Property row is ignored. For example, a row whose Property is "UpgradeCode"
                    // notifies only UpgradeCode.
                    switch (row["Property"].ValueAsString())
                    {
                        case "ProductName":
                            OnPropertyChanged(nameof(ProductName));
                            break;

                        case "ProductVersion":
                            OnPropertyChanged(nameof(ProductVersion));
                            break;

                        case "Manufacturer":
                            OnPropertyChanged(nameof(Manufacturer));
                            break;

                        case "ProductCode":
                            OnPropertyChanged(nameof(ProductCode));
                            break;

                        case "UpgradeCode":
                            OnPropertyChanged(nameof(UpgradeCode));
                            break;
                    }
                }
            }
            else if (modifedRows.FirstOrDefault(x => "Directory".Equals(x.Table.TableName))?.Table != null)
            {
                // This branch is reached only when the batch has no usable Property table row.
                // Both path properties are notified because both come from the directory tree.
                OnPropertyChanged(nameof(InstallDirTargetPath));
                OnPropertyChanged(nameof(InstallDirRealPath));
            }
        }

        public GeneralInformationCommands Commands { get; private set; }

        /// <summary>
        /// Typed as object and never cached: each read queries the database, and each write stores
        /// the value and then notifies the binding.
        /// </summary>
        public object ProductName
        {
            get => MsiDatabaseUtils.GetProperty("ProductName");
            set
            {
                MsiDatabaseUtils.SetProperty("ProductName", value);
                OnPropertyChanged(nameof(ProductName));
            }
        }

        public object ProductVersion
        {
            get => MsiDatabaseUtils.GetProperty("ProductVersion");
            set
            {
                MsiDatabaseUtils.SetProperty("ProductVersion", value);
                OnPropertyChanged(nameof(ProductVersion));
            }
        }

        public object Manufacturer
        {
            get => MsiDatabaseUtils.GetProperty("Manufacturer");
            set
            {
                MsiDatabaseUtils.SetProperty("Manufacturer", value);
                OnPropertyChanged(nameof(Manufacturer));
            }
        }

        public object ProductCode
        {
            get => MsiDatabaseUtils.GetProperty("ProductCode");
            set
            {
                MsiDatabaseUtils.SetProperty("ProductCode", value);
                OnPropertyChanged(nameof(ProductCode));
            }
        }

        public object UpgradeCode
        {
            get => MsiDatabaseUtils.GetProperty("UpgradeCode");
            set
            {
                MsiDatabaseUtils.SetProperty("UpgradeCode", value);
                OnPropertyChanged(nameof(UpgradeCode));
            }
        }

        /// <summary>
        /// Both path properties are resolved the same way on every read, through the directory tree
        /// of the FileEditorViewModel found via DependencyManager.
        /// </summary>
        public object InstallDirTargetPath => DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetMsiTargetPathForDirectory("INSTALLDIR");

        public object InstallDirRealPath => DependencyManager.Find<FileEditorViewModel>().DirectoryTree.GetMsiTargetPathForDirectory("INSTALLDIR");

        /// <summary>
        /// The getter returns the CodePage lookup entry whose Code, as an integer, equals the
        /// database codepage. If no database is open or no entry matches, it falls back to the
        /// entry with code 0, or null if there is none. SingleOrDefault throws when two entries
        /// share the code.
        /// </summary>
        public LookupValue DatabaseCodepage
        {
            get
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    var dbCodepageConfigs = AppConfigManager.GetLookupValues("CodePage");
                    var codepage = dbCodepageConfigs.SingleOrDefault(x => x.Code.ToInt() == MsiDatabaseManager.GetDatabase().DatabaseCodePage);
                    if (codepage != null)
                    {
                        return codepage;
                    }
                }

                return AppConfigManager.GetLookupValues("CodePage").SingleOrDefault(x => x.Code.ToInt() == 0);
            }

            set
            {
                if (MsiDatabaseManager.IsDatabaseOpened())
                {
                    // Writes happen only while a database is open; otherwise the assignment is
                    // silently ignored. The published event lets other listeners react to the new
                    // codepage.
                    MsiDatabaseManager.GetDatabase().DatabaseCodePage = value.Code.ToInt();
                    DependencyManager.Find<ApplicationEventManager>().PublishEvent(new DatabaseCodePageModifiedEvent());
                    RemoveError(nameof(DatabaseCodepage));
                }
            }
        }

        /// <summary>
        /// The choices come from the same CodePage lookup that the getter searches.
        /// </summary>
        public IEnumerable<LookupValue> AvailableCodepages => AppConfigManager.GetLookupValues("CodePage");
    }
}
