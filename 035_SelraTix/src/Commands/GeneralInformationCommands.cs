/*
 * Provides the commands behind the general information view: two of them replace the product or
 * upgrade code with a newly generated GUID, and one lets the user pick a directory from the
 * installer database. After a confirmed pick, the Directory table is edited so that the INSTALLDIR
 * row points at the chosen folder. The file editor view and the bound view model are then
 * refreshed. All three commands change or refresh the view model passed to the constructor.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.ViewModels;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SelraTix.Commands
{
    public class GeneralInformationCommands
    {
        /// <summary>
        /// View model whose codes the commands overwrite and whose view is refreshed after
        /// directory edits.
        /// </summary>
        private GeneralInformationViewModel viewModel;

        public GeneralInformationCommands(GeneralInformationViewModel viewModel)
        {
            this.viewModel = viewModel;
            GenerateGuidForProductCodeCommand = new Presentation.CommandDelegate(GenerateGuidForProductCode);
            GenerateGuidForUpgradeCodeCommand = new Presentation.CommandDelegate(GenerateGuidForUpgradeCode);
            SelectInstallDirCommand = new Presentation.AsyncCommandDelegate(SelectInstallDir);
        }

        public ICommand GenerateGuidForProductCodeCommand { get; private set; }

        public ICommand GenerateGuidForUpgradeCodeCommand { get; private set; }

        public ICommand SelectInstallDirCommand { get; private set; }

        public void GenerateGuidForProductCode()
        {
            // Each call replaces the current product code with a new GUID; the previous value is
            // not kept.
            viewModel.ProductCode = MsiDatabaseUtils.GenerateGuid();
        }

        public void GenerateGuidForUpgradeCode()
        {
            viewModel.UpgradeCode = MsiDatabaseUtils.GenerateGuid();
        }

        public async Task SelectInstallDir()
        {
            SelectDirectoryFromMsiViewModel selectDirVM = new SelectDirectoryFromMsiViewModel();
            Presentation.WindowManager.CreateWindow<Views.SelectDirectoryOrFileFromMsiWindow>(selectDirVM, true);
            // The window is modal, so Confirmed and SelectedDirectory are read only after the user
            // closes it.
            selectDirVM.ShowModalWindow();

            if (selectDirVM.Confirmed && selectDirVM.SelectedDirectory != null)
            {
                Presentation.WorkerWithProgressDialog sender = new Presentation.WorkerWithProgressDialog();
                sender.SetMessage("Updating INSTALLDIR");
                // The table edits run inside a progress dialog worker, and the method waits for
                // them to finish.
                await sender.ExecuteAction(new Action(() =>
                {
                    MsiDataTable table = MsiDatabaseManager.GetDatabase().FindTable("Directory");

                    if (table == null)
                    {
                        // The predefined Directory table is created and added when it is missing,
                        // so the lookups below always have a table to search.
                        table = MsiDatabaseManager.GetDatabase().CreatePredefinedTable("Directory");
                        MsiDatabaseManager.GetDatabase().AddTable(table);
                    }

                    // Each lookup yields null when no row matches, which the branches below test
                    // for.
                    MsiDataRow targetDir = table.FindRows().Where("Directory", "TARGETDIR").GetSingleResult();
                    MsiDataRow installDir = table.FindRows().Where("Directory", "INSTALLDIR").GetSingleResult();
                    MsiDataRow selectedDirInTable = table.FindRows().Where("Directory", selectDirVM.SelectedDirectory.MainEntry.Directory).GetSingleResult();

                    // When INSTALLDIR is already the selected entry there is nothing to change,
                    // and neither view is refreshed.
                    if(selectedDirInTable != null && installDir == selectedDirInTable)
                    {
                        return;
                    }

                    // A new INSTALLDIR row is only filled in here; it is added to the table
                    // further down, once its columns are set.
                    if (installDir == null)
                    {
                        installDir = table.CreateRow();
                        installDir["Directory"].Value = "INSTALLDIR";
                    }

                    // An existing, non-Windows folder becomes the parent directly; otherwise
                    // TARGETDIR and the selected entry are created as needed before linking.
                    if (selectedDirInTable != null && selectDirVM.SelectedDirectory.IsWindowsFolder == false)
                    {
                        installDir["Directory_Parent"].Value = selectedDirInTable["Directory"].Value;
                    }
                    else
                    {
                        if (targetDir == null)
                        {
                            targetDir = table.CreateRow();
                            targetDir["Directory"].Value = "TARGETDIR";
                            table.AddRow(targetDir, null);
                        }

                        if (selectedDirInTable == null)
                        {
                            selectedDirInTable = table.CreateRow();
                            selectedDirInTable["Directory"].Value = selectDirVM.SelectedDirectory.MainEntry.Directory;
                            selectedDirInTable["Directory_Parent"].Value = selectDirVM.SelectedDirectory.MainEntry.Parent;
                            selectedDirInTable["DefaultDir"].Value = selectDirVM.SelectedDirectory.MainEntry.DefaultDir;
                            table.AddRow(selectedDirInTable, null);
                        }

                        installDir["Directory_Parent"].Value = selectDirVM.SelectedDirectory.MainEntry.Directory;
                    }

                    // Under the Windows Installer Directory table rules, a DefaultDir of "."
                    // places INSTALLDIR at the same path as its parent.
                    installDir["DefaultDir"].Value = ".";

                    // This check keeps an INSTALLDIR row that is already in the table from being
                    // added a second time.
                    if (installDir.AddedToTable == false)
                    {
                        table.AddRow(installDir, null);
                    }

                    DependencyManager.Find<FileEditorViewModel>().RefreshView();
                    viewModel.RefreshView();
                }), null);
            }
        }
    }
}
