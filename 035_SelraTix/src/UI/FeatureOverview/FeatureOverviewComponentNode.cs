/*
 * Wraps one Component table row as a tree node and exposes its columns as bindable string
 * properties. Each setter writes the cell first and then raises property-changed, so bound editors
 * re-read the new value. One command writes a fresh GUID into ComponentId through that same
 * setter. The other opens a modal directory picker and makes sure the chosen directory exists as a
 * row in the Directory table, creating the table and a row from predefined config when needed. It
 * then stores the chosen key in Directory_. TargetPath is computed from the file editor's
 * directory tree, so a change to DirectoryFk also raises TargetPath.
 */
using System.Linq;
using System.Windows.Input;
using SelraTix.UI.FileEditor;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using SelraTix.Views;
using SelraTix.Database.Config;

namespace SelraTix.UI.FeatureOverview
{
    /// <summary>
    /// Komponentti (Component) ja sen alkiot.
    /// </summary>
    public class FeatureOverviewComponentNode : FeatureOverviewNode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="row"></param>
        public FeatureOverviewComponentNode(MsiDataRow row) : base(row)
        {
            // Both commands are created once per node for the editor view to bind to, and they run
            // the private methods at the end of this class.
            GenerateComponetIdCommand = new CommandDelegate(GenerateComponentId);
            SelectDirectoryCommand = new CommandDelegate(SelectDirectory);
        }

        /// <summary>
        /// Luo komponentille tunnisteen
        /// </summary>
        public ICommand GenerateComponetIdCommand { get; }
        
        /// <summary>
        /// Valitse hakemisto, johon komponentti kuuluu
        /// </summary>
        public ICommand SelectDirectoryCommand { get; }

        /// <inheritdoc/>
        public override string Icon => "pack://application:,,,/SelraTix;component/Resources/Icons/Component.png";

        /// <inheritdoc/>
        public override string Name => Row["Component"].ValueAsString();

        /// <inheritdoc/>
        public override string DisplayValue => $"{Name} [{Children.Select(child => child.ChildCountInNode).DefaultIfEmpty().Aggregate((x, y) => x + y)}]";

        /// <summary>
        /// Get/Set name
        /// </summary>
        public string ComponentName
        {
            get { return Row["Component"].ValueAsString(); }
            set
            {
                // Drop providers read this value and write it into the Component_ column of moved
                // file and registry rows, so it acts as the key other rows point to.
                Row["Component"].Value = value;
                OnPropertyChanged("ComponentName");
            }
        }

        /// <summary>
        /// Get/Set component id
        /// </summary>
        public string ComponentId
        {
            get { return Row["ComponentId"].ValueAsString(); }
            set
            {
                Row["ComponentId"].Value = value;
                OnPropertyChanged("ComponentId");
            }
        }
        
        /// <summary>
        /// Get/Set directory
        /// </summary>
        public string DirectoryFk
        {
            get { return Row["Directory_"].ValueAsString(); }
            set
            {
                // The value is written before the notifications so any binding that re-reads
                // DirectoryFk or TargetPath sees the new directory.
                Row["Directory_"].Value = value;
                OnPropertyChanged("DirectoryFk");                
                // TargetPath has no setter and is derived from this row's directory, so it must be
                // raised here or the shown target path would stay stale.
                OnPropertyChanged("TargetPath");
            }
        }

        /// <summary>
        /// Polku kohde-ympäristössä DirectoryFk:n perusteella
        /// </summary>
        public string TargetPath => DependencyManager.Find<FileEditorViewModel>().DirectoryTree?.GetMsiTargetPath(Row);

        /// <summary>
        /// Get/Set Attributes
        /// </summary>
        public string Attributes
        {
            get { return Row["Attributes"].ValueAsString(); }
            set
            {
                Row["Attributes"].Value = value;
                OnPropertyChanged("Attributes");
            }
        }

        /// <summary>
        /// Get/Set key path
        /// </summary>
        public string KeyPath
        {
            get { return Row["KeyPath"].ValueAsString(); }
            set
            {
                Row["KeyPath"].Value = value;
                OnPropertyChanged("KeyPath");
            }
        }

        /// <summary>
        /// Get/Set condition
        /// </summary>
        public string Condition
        {
            get { return Row["Condition"].ValueAsString(); }
            set
            {
                Row["Condition"].Value = value;
                OnPropertyChanged("Condition");
            }
        }

        private void GenerateComponentId()
        {
            // Going through the ComponentId setter stores the GUID and notifies the bound view in
            // one step.
            ComponentId = MsiDatabaseUtils.GenerateGuid();
        }

        private void SelectDirectory()
        {            
            // The picker opens with the current DirectoryFk passed in as its starting value.
            var viewModel = new SelectDirectoryFromMsiViewModel(DirectoryFk, false);
            WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(viewModel, true, false);            
            // The choice is read only after this call returns, so Confirmed and SelectedDirectory
            // reflect what the user did in the window.
            viewModel.ShowModalWindow();

            // A cancelled dialog or an empty selection leaves the row unchanged.
            if (viewModel.Confirmed && viewModel.SelectedDirectory != null)
            {
                var directoryTable = MsiDatabaseManager.GetDatabase().FindTable("Directory");                
                // The lookup runs before a missing table is created, so when there is no Directory
                // table this yields null and control enters the creation branch below.
                var existingDirectoryRow = directoryTable?.FindRows().Where("Directory", viewModel.SelectedDirectory.Directory).GetSingleResult();

                if (directoryTable == null)
                {
                    directoryTable = MsiDatabaseManager.GetDatabase().CreatePredefinedTable("Directory");
                }

                if (existingDirectoryRow == null)
                {
                    // A row can be created only for a directory known to the predefined config; if
                    // GetDirectory returns null, no row is added, but DirectoryFk is still set
                    // below.
                    var newDirectory = PredefinedDirectoryConfig.Default.GetDirectory(viewModel.SelectedDirectory.Directory);
                    if (newDirectory != null)
                    {
                        existingDirectoryRow = directoryTable.CreateRow();
                        existingDirectoryRow["Directory"].Value = newDirectory.Directory;
                        existingDirectoryRow["Directory_Parent"].Value = newDirectory.Parent;
                        existingDirectoryRow["DefaultDir"].Value = newDirectory.DefaultDir;
                        directoryTable.AddRow(existingDirectoryRow);
                    }
                }

                // A freshly created table is attached to the database only here, after its row has
                // been added, while a table that is already attached is skipped.
                if (!directoryTable.AddedToDatabase)
                {
                    MsiDatabaseManager.GetDatabase().AddTable(directoryTable);
                }
                
                // Assigning through the setter raises both the DirectoryFk and TargetPath
                // notifications.
                DirectoryFk = viewModel.SelectedDirectory.Directory;
            }
        }
    }
}
