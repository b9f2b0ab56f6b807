using System.IO;
using System.Windows.Input;

using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using SelraTix.Views;

namespace SelraTix.Commands
{
    /// <summary>
    /// The commands of the "Uninstall or Change Programs" editor: the icon shown for the program
    /// (ARPPRODUCTICON, a row of the Icon table) and a jump to the Property table.
    /// </summary>
    public class UninstallOrChangeProgramsCommands
    {
        private const string IconProperty = "ARPPRODUCTICON";
        private readonly UninstallOrChangeProgramsViewModel _viewModel;

        public UninstallOrChangeProgramsCommands(UninstallOrChangeProgramsViewModel viewModel)
        {
            _viewModel = viewModel;
            ChangeIconCommand = new CommandDelegate(ChangeIcon, MsiDatabaseManager.IsDatabaseOpened);
            RemoveIconCommand = new CommandDelegate(RemoveIcon, () => MsiDatabaseManager.IsDatabaseOpened() && MsiDatabaseUtils.GetProperty(IconProperty).IsNotEmpty());
            ShowPropertyTableCommand = new CommandDelegate(ShowPropertyTable, MsiDatabaseManager.IsDatabaseOpened);
        }

        public ICommand ChangeIconCommand { get; }

        public ICommand RemoveIconCommand { get; }

        public ICommand ShowPropertyTableCommand { get; }

        /// <summary>
        /// An icon of the Icon table is used by its name; an icon loaded from a file is added to the
        /// Icon table first.
        /// </summary>
        private void ChangeIcon()
        {
            var selectIcon = new SelectIconFromMsiViewModel();
            WindowManager.CreateWindow<SelectIconFromMsiWindow>(selectIcon, true);
            selectIcon.ShowModalWindow();

            var selected = selectIcon.SelectedModel;
            if (!selectIcon.Confirmed || selected == null)
            {
                return;
            }

            var iconName = selected.FileName;
            if (iconName.IsEmpty())
            {
                var iconTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Icon");
                iconName = MsiDatabaseUtils.GenerateUniqueKey(iconTable, "Name", IconProperty, ".ico");

                var data = new MemoryStream();
                selected.Icon.Save(data);
                data.Position = 0;

                var iconRow = iconTable.CreateRow();
                iconRow["Name"].Value = iconName;
                iconRow["Data"].Value = data;
                iconTable.AddRow(iconRow);
            }

            MsiDatabaseUtils.SetProperty(IconProperty, iconName);
            _viewModel.RefreshView();
        }

        private void RemoveIcon()
        {
            MsiDatabaseUtils.SetPropertyWithDelete(IconProperty, null);
            _viewModel.RefreshView();
        }

        private void ShowPropertyTable()
        {
            DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
            DependencyManager.Find<TableEditorViewModel>().SetSelectedTable("Property");
        }
    }
}
