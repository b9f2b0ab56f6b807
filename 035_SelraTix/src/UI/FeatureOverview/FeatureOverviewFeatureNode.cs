/*
 * Wraps one Feature table row as a tree node and exposes its columns as bindable string properties
 * that write the cell and then notify. TargetPath resolves Directory_ to a row in the same
 * database's Directory table and asks the file editor's directory tree for that row's target path.
 * InstallLevel is read from the INSTALLLEVEL property rather than from this row. The child
 * comparer lists feature children before children of other kinds. SelectDirectory follows the same
 * picker, create-if-missing and assign flow as the component node.
 */
using SelraTix.UI.FileEditor;
using SelraTix.Commons;
using SelraTix.Database;
using System.Collections.Generic;
using System.Windows.Input;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using SelraTix.Views;
using SelraTix.Database.Config;

namespace SelraTix.UI.FeatureOverview
{
    /// <summary>
    /// Ominaisuus (Feature)
    /// </summary>
    public class FeatureOverviewFeatureNode : FeatureOverviewNode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="row"></param>
        public FeatureOverviewFeatureNode(MsiDataRow row) : base(row)
        {
            // The command is created once per node and runs the private SelectDirectory method
            // below.
            SelectDirectoryCommand = new CommandDelegate(SelectDirectory);
        }

        /// <summary>
        /// Valitse hakemisto koskemaan ominaisuutta
        /// </summary>
        public ICommand SelectDirectoryCommand { get; }

        /// <inheritdoc/>
        public override string Icon => "pack://application:,,,/SelraTix;component/Resources/Icons/Feature.png";

        /// <inheritdoc/>
        public override string Name => Row["Feature"].ValueAsString();

        /// <inheritdoc/>
        public override string DisplayValue => $"{Name} [{Children.Count}]";

        /// <summary>
        /// Name
        /// </summary>
        public string FeatureName
        {
            // This is read-only because it is the row's key; FeatureInFeatureDropProvider copies
            // it into another feature's Feature_Parent.
            get { return Row["Feature"].ValueAsString(); }
        }

        /// <summary>
        /// Vanhempi Feature
        /// </summary>
        public string FeatureParent
        {
            get { return Row["Feature_Parent"].ValueAsString(); }
            set
            {
                Row["Feature_Parent"].Value = value;
                // Drop providers set this property to reparent a feature, with null meaning a
                // feature that has no parent.
                OnPropertyChanged("FeatureParent");
            }
        }

        /// <summary>
        /// Linkki hakemistoon
        /// </summary>
        public string DirectoryFk
        {
            get { return Row["Directory_"].ValueAsString(); }
            set
            {
                Row["Directory_"].Value = value;
                OnPropertyChanged("DirectoryFk");
                // TargetPath is computed from DirectoryFk, so it is raised here or the displayed
                // path would not refresh.
                OnPropertyChanged("TargetPath");                
            }
        }

        /// <summary>
        /// Kohdepolku kohdeympäristössä DirectoryFk:n perusteella
        /// </summary>
        public string TargetPath
        {
            get 
            {
                // Searches the Directory table of this row's own database for the row whose key
                // equals DirectoryFk; a missing table or no match yields null.
                var directoryRow = Row.Table.Database.FindTable("Directory")?.FindRows().Where("Directory", DirectoryFk).GetSingleResult();
                
                if (directoryRow != null)
                {
                    // The resolved directory row is what gets passed to GetMsiTargetPath, and a
                    // missing directory tree also yields null.
                    return DependencyManager.Find<FileEditorViewModel>().DirectoryTree?.GetMsiTargetPath(directoryRow);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Title
        /// </summary>
        public string Title
        {
            get { return Row["Title"].ValueAsString(); }
            set
            {
                Row["Title"].Value = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get { return Row["Description"].ValueAsString(); }
            set
            {
                Row["Description"].Value = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Display
        /// </summary>
        public string Display
        {
            get { return Row["Display"].ValueAsString(); }
            set
            {
                Row["Display"].Value = value;
                OnPropertyChanged("Display");
            }
        }

        /// <summary>
        /// Level
        /// </summary>
        public string Level
        {
            get { return Row["Level"].ValueAsString(); }
            set
            {
                Row["Level"].Value = value;
                OnPropertyChanged("Level");
            }
        }

        /// <summary>
        /// Attributes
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
        /// InstallLevel
        /// </summary>
        public string InstallLevel
        {
            get
            {
                var installLevel = MsiDatabaseUtils.GetProperty("INSTALLLEVEL");
                // An empty property gives "0"; otherwise the property's string form is returned,
                // so every feature shows the same value.
                return installLevel.IsNotEmpty() ? installLevel.ToString() : "0";
            }
        }

        /// <inheritdoc/>
        public override Comparer<FeatureOverviewNode> OrderChildrenComparerFactory()
        {
            // Nodes of the same type are ordered by Name; otherwise a feature node sorts first.
            // For example, children Feature "B", Component "A" and Feature "A" come out as Feature
            // A, Feature B, Component A.
            return Comparer<FeatureOverviewNode>.Create((n1, n2) => n1.GetType() == n2.GetType() ? n1.Name.CompareTo(n2.Name) : (n1 is FeatureOverviewFeatureNode ? -1 : 1));
        }

        private void SelectDirectory()
        {
            // The picker opens with the current DirectoryFk passed in as its starting value.
            var viewModel = new SelectDirectoryFromMsiViewModel(DirectoryFk, false);
            WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(viewModel, true, false);
            // The result is read only after this call returns.
            viewModel.ShowModalWindow();

            if (viewModel.Confirmed && viewModel.SelectedDirectory != null)
            {
                var directoryTable = MsiDatabaseManager.GetDatabase().FindTable("Directory");
                // The lookup runs before a missing table is created, so no table means a null row
                // and the creation branch below.
                var existingDirectoryRow = directoryTable?.FindRows().Where("Directory", viewModel.SelectedDirectory.Directory).GetSingleResult();

                if (directoryTable == null)
                {
                    directoryTable = MsiDatabaseManager.GetDatabase().CreatePredefinedTable("Directory");
                }

                if (existingDirectoryRow == null)
                {
                    // Only directories known to the predefined config get a new row; otherwise
                    // none is added, but DirectoryFk is still assigned below.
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

                // A newly created table is attached to the database only after its row has been
                // added.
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
