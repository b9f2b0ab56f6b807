/*
 * Edits Windows Installer Extension rows and their Verb rows through a view model that backs a
 * flyout editor. The constructor wires commands that open modal picker windows for a target file,
 * an icon or a verb, then write the result into EditedModel or into tables fetched through
 * MsiDatabaseManager and MsiDatabaseUtils. Picking a target resolves the component whose key path
 * is the chosen file, then the feature linked to that component. After verb changes, EditedModel
 * and SelectedModel notifications are raised so bound views re-read their data.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Extensions;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.Services;
using SelraTix.Views;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.ViewModels
{
    public class FileExtensionEditorViewModel : GenericSmartUIEditorViewModel<ExtensionEditorModel>
    {
        public FileExtensionEditorViewModel()
        {
            SelectTargetCommand = new CommandDelegate(SelectTarget);
            SelectExtensionIconCommand = new CommandDelegate(SelectExtensionIcon);
            ShowExtensionTableCommand = new CommandDelegate(ShowExtensionTable);
            // Adding needs SelectedModel because its Extension key seeds the new verb's foreign
            // key; editing and removing act on SelectedVerb's row, so they need a selected verb.
            AddNewVerbCommand = new CommandDelegate(AddNewVerb, () => SelectedModel != null);
            EditVerbCommand = new CommandDelegate(EditVerb, () => SelectedVerb != null);
            RemoveVerbCommand = new CommandDelegate(RemoveVerb, () => SelectedVerb != null);
        }

        public System.Windows.Input.ICommand SelectTargetCommand { get; private set; }
        public System.Windows.Input.ICommand SelectExtensionIconCommand { get; private set; }
        public System.Windows.Input.ICommand ShowExtensionTableCommand { get; private set; }
        public System.Windows.Input.ICommand AddNewVerbCommand { get; private set; }
        public System.Windows.Input.ICommand EditVerbCommand { get; private set; }
        public System.Windows.Input.ICommand RemoveVerbCommand { get; private set; }

        protected override void OpenFlyout()
        {
            IsFlyoutOpened = true;
            // AllProgIds is rebuilt on every read, so raising this notification makes the view
            // query the ProgId table again each time the flyout opens.
            OnPropertyChanged(nameof(AllProgIds));
        }

        protected override void InsertNew()
        {
            // The Extension table is created if the database lacks it, so inserting works on a
            // package with no extensions yet.
            var msiDataTable = MsiDatabaseUtils.FindOrInitPredefinedTable(GetManagedTableName());
            msiDataTable.AddRow(EditedModel.Row, null);

            var customActionService = DependencyManager.Find<CustomActionService>();
            // Both standard actions are requested on every insert, each with its own fixed number.
            customActionService.AddStandartAction("RegisterExtensionInfo", 4700);
            customActionService.AddStandartAction("UnregisterExtensionInfo", 2800);
        }

        private void SelectTarget()
        {
            var vm = new SelectFileFromMsiViewModel();
            WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(vm);
            vm.ShowModalWindow();
            // A cancelled picker or an empty selection leaves the model untouched and raises no
            // notifications.
            if (vm.Confirmed && vm.SelectedFile != null)
            {
                var compTable = MsiDatabaseManager.GetDatabase()?.FindTable("Component");
                // A component matches only when its KeyPath equals the chosen file's key, so files
                // that are not key paths are rejected below.
                var compRow = compTable?.FindRows().Where("KeyPath", vm.SelectedFile.FileKey)
                    .GetSingleResult();

                if (compRow.IsNotEmpty())
                {
                    EditedModel.ComponentFk = compRow["Component"].ValueAsString();
                    // The feature lookup is optional: with no FeatureComponents row for the
                    // component, FeatureFk keeps its previous value while ComponentFk has already
                    // changed.
                    var featureCompRow = MsiDatabaseManager.GetDatabase()
                        .FindTable("FeatureComponents").FindRows()
                        .Where("Component_", EditedModel.ComponentFk.SafeToString()).GetSingleResult();
                    if (featureCompRow.IsNotEmpty())
                    {
                        EditedModel.FeatureFk = featureCompRow["Feature_"].ValueAsString();
                    }
                }
                else
                {
                    // Thrown before any field is assigned, so EditedModel stays as it was.
                    throw new AppRuntimeException("Selected File is not keypath for any component.");
                }

                OnPropertyChanged(nameof(EditedModel));
                OnPropertyChanged(nameof(SelectedModel));
            }
        }

        private void SelectExtensionIcon()
        {
            var vm = new SelectIconFromMsiViewModel();
            WindowManager.CreateWindow<SelectIconFromMsiWindow>(vm);
            vm.ShowModalWindow();
            if (vm.Confirmed && vm.SelectedModel != null)
            {
                // Only a confirmed pick with a selected entry updates the icon.
                EditedModel.SetIcon(vm.SelectedModel.FileName, vm.SelectedModel.Icon);
            }
        }

        protected override string GetManagedTableName()
        {
            return "Extension";
        }

        private void ShowExtensionTable()
        {
            // With no Extension table nothing happens; otherwise the main view switches to the
            // table editor with that table selected.
            var extensionTable = MsiDatabaseManager.GetDatabase().FindTable("Extension");
            if (extensionTable != null)
            {
                DependencyManager.Find<MainApplicationViewModel>().ShowEditorCommand.Execute(null);
                DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(extensionTable.TableName);
            }
        }

        /// <summary>
        /// Yields null when there is no database or no ProgId table, otherwise a new list of ProgId
        /// values in row order.
        /// </summary>
        public IEnumerable<string> AllProgIds => MsiDatabaseManager.GetDatabase()?.FindTable("ProgId")?.Rows.Select(x => x["ProgId"].ValueAsString()).ToList();

        // Verb

        public ExtensionVerbModel SelectedVerb { get; set; }

        public void AddNewVerb()
        {
            var vm = new ExtensionVerbViewModel(new ExtensionVerbEditWindowModel() { ExtensionFK = SelectedModel.Extension });
            WindowManager.CreateWindow<FileExtensionAddVerb>(vm);
            vm.ShowModalWindow();
            if (vm.Confirmed && vm.SelectedModel != null)
            {
                var verbTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Verb");
                // New verbs get no Sequence value, unlike edited ones.
                var newVerb = verbTable.CreateRow();
                newVerb["Extension_"].Value = vm.SelectedModel.ExtensionFK;
                newVerb["Verb"].Value = vm.SelectedModel.Verb;
                newVerb["Command"].Value = vm.SelectedModel.Command;
                newVerb["Argument"].Value = vm.SelectedModel.Argument;
                verbTable.AddRow(newVerb, null);
            }
            // These notifications are raised even when the dialog was cancelled.
            OnPropertyChanged(nameof(EditedModel));
            OnPropertyChanged(nameof(SelectedModel));
        }

        public void EditVerb()
        {
            // The Verb table is found or created here because the confirmed edit writes a
            // replacement row into it.
            var verbTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Verb");
            var verb = new ExtensionVerbModel(verbTable.FindRows().Where("Extension_", SelectedModel.Extension.SafeToString()).GetSingleResult());

            var vm = new ExtensionVerbViewModel(new ExtensionVerbEditWindowModel() { Argument = SelectedVerb.Argument, Command = SelectedVerb.Command, ExtensionFK = SelectedVerb.ExtensionFK, Verb = SelectedVerb.Verb, Sequence = SelectedVerb.Sequence });
            WindowManager.CreateWindow<FileExtensionAddVerb>(vm);
            vm.ShowModalWindow();
            if (vm.Confirmed && vm.SelectedModel != null)
            {
                var newVerb = verbTable.CreateRow();
                newVerb["Extension_"].Value = vm.SelectedModel.ExtensionFK;
                newVerb["Verb"].Value = vm.SelectedModel.Verb;
                newVerb["Command"].Value = vm.SelectedModel.Command;
                newVerb["Argument"].Value = vm.SelectedModel.Argument;
                newVerb["Sequence"].Value = vm.SelectedModel.Sequence;

                // The old row is deleted before the new one is added, so a row keeping the same
                // Extension_ and Verb, the key of the Windows Installer Verb table, does not clash
                // with it.
                verbTable.DeleteRow(SelectedVerb.Row, null);
                verbTable.AddRow(newVerb, null);
            }
            OnPropertyChanged(nameof(EditedModel));
            OnPropertyChanged(nameof(SelectedModel));
        }

        public void RemoveVerb()
        {
            // The row's own table is used, so no table lookup is needed; SelectedVerb itself is
            // not cleared.
            SelectedVerb.Row.Table.DeleteRow(SelectedVerb.Row, null);
            OnPropertyChanged(nameof(EditedModel));
            OnPropertyChanged(nameof(SelectedModel));
        }

        protected override string GetLoadingDisplayValue()
        {
            return "Loading File Extension Editor";
        }
    }
}
