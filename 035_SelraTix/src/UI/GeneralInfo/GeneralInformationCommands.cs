/*
 * Provides the commands for the general information view. Two commands write a new GUID into the
 * view model's product or upgrade code. The third opens a directory picker over the MSI and
 * rewrites the Directory table so the INSTALLDIR row hangs under the chosen folder. The table
 * edits run inside a progress-dialog worker, and the file editor view and this view are refreshed
 * afterwards.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;
using SelraTix.Templates;
using SelraTix.UI.FileEditor;
using SelraTix.ViewModels;
using SelraTix.Views;
using System.Linq;
using System.Threading.Tasks;

namespace SelraTix.UI.GeneralInfo
{
    public class GeneralInformationCommands
    {
        /// <summary>
        /// Shared target: the GUID commands set its properties, and the directory selection
        /// refreshes it after editing the table.
        /// </summary>
        private GeneralInformationViewModel viewModel;

        public GeneralInformationCommands(GeneralInformationViewModel viewModel)
        {
            this.viewModel = viewModel;

            GenerateGuidForProductCodeCommand = new CommandDelegate(GenerateGuidForProductCode);
            GenerateGuidForUpgradeCodeCommand = new CommandDelegate(GenerateGuidForUpgradeCode);
            SelectInstallDirCommand = new AsyncCommandDelegate(SelectInstallDir);
        }

        public System.Windows.Input.ICommand GenerateGuidForProductCodeCommand { get; private set; }
        public System.Windows.Input.ICommand GenerateGuidForUpgradeCodeCommand { get; private set; }
        public System.Windows.Input.ICommand SelectInstallDirCommand { get; private set; }

        public void GenerateGuidForProductCode()
        {
            viewModel.ProductCode = MsiDatabaseUtils.GenerateGuid();
        }

        public void GenerateGuidForUpgradeCode()
        {
            viewModel.UpgradeCode = MsiDatabaseUtils.GenerateGuid();
        }

        public async Task SelectInstallDir()
        {
            // The chain yields null when there is no database, no Directory table or no INSTALLDIR
            // row; otherwise it yields that row's own key, which preselects it in the picker.
            var installDir = MsiDatabaseManager.GetDatabase()?.FindTable("Directory")?.FindRows().Where("Directory", "INSTALLDIR").GetSingleResult()?["Directory"].ValueAsString();

            var selectDirVM = new SelectDirectoryFromMsiViewModel(installDir, false);
            var selectDirWin = WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(selectDirVM, true);

            // Returns only after the dialog closes; the table is left alone unless the user
            // confirmed and a directory was selected.
            selectDirVM.ShowModalWindow();

            if (selectDirVM.Confirmed && selectDirVM.SelectedDirectory is not null)
            {
                WorkerWithProgressDialog workerWithProgressDialog = new();

                workerWithProgressDialog.SetMessage("Updating INSTALLDIR");

                await workerWithProgressDialog.ExecuteAction(() =>
                {
                    // A missing Directory table is created and added first, so the lookups and
                    // AddRow calls below always have a table.
                    var dirTable = MsiDatabaseManager.GetDatabase().FindTable("Directory");
                    if (dirTable is null)
                    {
                        dirTable = MsiDatabaseManager.GetDatabase().CreatePredefinedTable("Directory");
                        MsiDatabaseManager.GetDatabase().AddTable(dirTable);
                    }

                    var targetDirRow = dirTable.FindRows().Where("Directory", "TARGETDIR").GetSingleResult();
                    var installDirRow = dirTable.FindRows().Where("Directory", "INSTALLDIR").GetSingleResult();
                    // This is the row keyed by the picked entry's Directory value, or null when
                    // the MSI has no such row yet.
                    var selectedDirRow = dirTable.FindRows().Where("Directory", selectDirVM.SelectedDirectory.MainEntry.Directory).GetSingleResult();

                    // INSTALLDIR already points to selected dir
                    if (selectedDirRow is not null && installDirRow == selectedDirRow)
                    {
                        // Returning here leaves the table unchanged and also skips both view
                        // refreshes below.
                        return;
                    }

                    if (installDirRow is null)
                    {
                        // The new INSTALLDIR row is not added yet; the AddedToTable check at the
                        // end adds it once, after its parent and DefaultDir are filled.
                        installDirRow = dirTable.CreateRow();
                        installDirRow["Directory"].Value = "INSTALLDIR";
                    }

                    // subfolder of an existing row - just update INSTALLDIR:Directory_Parent
                    if (selectedDirRow is not null && !selectDirVM.SelectedDirectory.IsWindowsFolder)
                    {
                        // For example, with no INSTALLDIR row and an existing non-Windows row
                        // picked, INSTALLDIR is created with that row as its parent and DefaultDir
                        // "." and then added, while no other row changes.
                        installDirRow["Directory_Parent"].Value = selectedDirRow["Directory"].Value;
                    }
                    else
                    {
                        // windows folder or missing row - have to add our folder structures
                        if (targetDirRow is null)
                        {
                            // A TARGETDIR row is added when absent, with only its key set.
                            targetDirRow = dirTable.CreateRow();
                            targetDirRow["Directory"].Value = "TARGETDIR";
                            dirTable.AddRow(targetDirRow);
                        }

                        if (selectedDirRow is null)
                        {
                            // The missing folder row is built from the picked entry's Directory,
                            // Parent and DefaultDir values, so that INSTALLDIR's new parent exists
                            // in the table.
                            selectedDirRow = dirTable.CreateRow();
                            selectedDirRow["Directory"].Value = selectDirVM.SelectedDirectory.MainEntry.Directory;
                            selectedDirRow["Directory_Parent"].Value = selectDirVM.SelectedDirectory.MainEntry.Parent;
                            selectedDirRow["DefaultDir"].Value = selectDirVM.SelectedDirectory.MainEntry.DefaultDir;
                            dirTable.AddRow(selectedDirRow);
                        }

                        // new folder -> update INSTALLDIR:Directory_Parent
                        installDirRow["Directory_Parent"].Value = selectDirVM.SelectedDirectory.MainEntry.Directory;
                    }

                    // update name
                    installDirRow["DefaultDir"].Value = ".";

                    // An existing INSTALLDIR row is already in the table and only had its values
                    // changed; adding it again is skipped.
                    if (!installDirRow.AddedToTable)
                        dirTable.AddRow(installDirRow);

                    // Both views are refreshed from inside the worker action, so this runs only
                    // when the table was actually changed.
                    DependencyManager.Find<FileEditorViewModel>().RefreshView();
                    viewModel.RefreshView();
                });
            }
        }
    }
}
