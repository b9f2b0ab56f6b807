/*
 * Runs the custom action editor over the CustomAction table of the open installer database. Each
 * row becomes an editor model, and a second, filtered list holds the predefined actions. Rows
 * whose Action begins with a known predefined id become specialised models; the rest use the base
 * model. Each handled database event runs the base handling and then rebuilds that filtered list
 * inside one action passed to RunOnUIThread. Commands open modal pickers and script editors that
 * write back into EditedModel or SelectedModel, add ready-made predefined rows and binaries, and
 * insert or open the matching InstallExecuteSequence entry.
 */
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Config;
using SelraTix.Events;
using SelraTix.Presentation;
using SelraTix.Services;
using SelraTix.Shared;
using SelraTix.UI.Common;
using SelraTix.UI.CustomActions.Predefined_CA;
using SelraTix.UI.InstallExecuteSequence;
using SelraTix.ViewModels;
using SelraTix.Views;
using SelraTix.Database;
using SelraTix.Database.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SelraTix.Msi.Builder;

namespace SelraTix.UI.CustomActions
{
	/// <summary>
	/// Models, SelectedModel, SelectedModels, EditedModel, IsFlyoutOpened and the database event
	/// hooks used below are not declared here and come from the generic base editor; this class
	/// adds the predefined-action list, the pickers and the sequence handling.
	/// </summary>
	public class CustomActionsEditorViewModel : GenericSmartUIEditorViewModel<CustomActionsEditorModel>
	{
		/// <summary>
		/// Windows Installer custom action type codes: 1, 2, 5 and 6 run code stored in the Binary
		/// table, while 37 and 38 carry the script text itself in Target. They choose the file
		/// filter in SelectFileFromDisk and the editor language in OpenScriptEditor.
		/// </summary>
		private const int DllInBinaryType = 1;
		private const int ExeInBinaryType = 2;
		private const int JScriptInBinaryType = 5;
		private const int VBScriptInBinaryType = 6;
		private const int JScriptTextType = 37;
		private const int VBScriptTextType = 38;

		public const string CustomActionTableName = "CustomAction";
		public const string SourceColumnName = "Source";

		/// <summary>
		/// Subset of Models whose Action starts with one of the PredefinedCustomActions ids. It is
		/// rebuilt by RefreshPredefinedCustomActions after each handled database event and drives
		/// selection on the predefined tab.
		/// </summary>
		public ObservableList<CustomActionsEditorModel> CustomActionMPModels { get; } = new ObservableList<CustomActionsEditorModel>();

		public CustomActionsEditorViewModel()
		{
			// Each button binds to one of these commands; the lambdas given as second argument
			// test the selection the action needs, e.g. editing or removing a line needs a
			// selected line.
			OpenScriptEditorCommand = new CommandDelegate(OpenScriptEditor);
			OpenHKCUEditorCommand = new CommandDelegate(OpenHKCUEditor);
			OpenPS1EditorCommand = new CommandDelegate(OpenPS1Editor);
			SelectFileFromDiskCommand = new CommandDelegate(SelectFileFromDisk);
			SelectFileFromMsiCommand = new CommandDelegate(SelectFileFromMsi);
			ShowCustomActionTableCommand = new CommandDelegate(ShowCustomActionTable);
			SelectDirectoryCommand = new CommandDelegate(SelectDirectory);
			SelectFileFromMsiToStringFileKeyCommand = new CommandDelegate(SelectFileFromMsiToStringFileKey);
			SelectFileFromMsiToStringFileKeyPathCommand = new CommandDelegate(SelectFileFromMsiToStringFileKeyPredefinedCA);
			BrowseFileCommand = new CommandDelegate(BrowseFileForAppendPrependTextInFile);
			SelectHKCUFileCommand = new CommandDelegate(SelectHKCUFile);
			SelectPS1FileCommand = new CommandDelegate(SelectPS1File);
			RemoveSelectedMPCACommand = new AsyncCommandDelegate(RemoveSelectedMPCA);
			OpenCustomActionEditorMPFlyoutCommand = new CommandDelegate(OpenCustomActionEditorMPFlyout);
			AddPredefinedCustomActionCommand = new AsyncCommandDelegate(AddPredefinedCustomActions, CanAddPredefinedCustomAction);
			AddNewAppendPrependTextInFileLineCommand = new CommandDelegate(AddNewAppendPrependTextInFileLine, () => SelectedModel != null);
			EditAppendPrependTextInFileLineCommand = new CommandDelegate(EditAppendPrependTextInFileLine, () => SelectedAppendPrependTextInFileLine != null);
			RemoveAppendPrependTextInFileineCommand = new CommandDelegate(RemoveAppendPrependTextInFileLine, () => SelectedAppendPrependTextInFileLine != null);
			OpenInstallExecuteSequenceEditorCommand = new CommandDelegate(OpenInstallExecuteSequenceEditor);
			OpenInstallExecuteSequenceEditorFlyoutCommand = new CommandDelegate(OpenInstallExecuteSequenceEditorFlyout);

			// Opening the flyout while the predefined tab (index 1) is active runs the same
			// selection correction as a tab switch, so the selection is realigned with that tab's
			// list.
			PropertyChanged += (_, e) =>
			{
				if (e.PropertyName == nameof(IsFlyoutOpened) && IsFlyoutOpened && SelectedTabIndex == 1)
				{
					CorrectPredefinedCASelection();
				}
			};

			// Holds the open or closed state of the InstallExecuteSequence flyout;
			// BeforeCloseFlyout closes it together with this editor's flyout.
			InstallExecuteSequenceFlyoutController = new FlyoutController<CustomActionsEditorViewModel>(this);
		}

		public ICommand OpenScriptEditorCommand { get; }

		public ICommand SelectFileFromDiskCommand { get; }

		public ICommand SelectFileFromMsiCommand { get; }

		public ICommand ShowCustomActionTableCommand { get; }

		public ICommand SelectDirectoryCommand { get; }

		public ICommand SelectFileFromMsiToStringFileKeyCommand { get; }

		public ICommand SelectFileFromMsiToStringFileKeyPathCommand { get; }

		public ICommand SelectHKCUFileCommand { get; }

		public ICommand SelectPS1FileCommand { get; }

		public ICommand OpenHKCUEditorCommand { get; }

		public ICommand OpenPS1EditorCommand { get; }

		public ICommand RemoveSelectedMPCACommand { get; }

		public ICommand OpenCustomActionEditorMPFlyoutCommand { get; }

		public ICommand AddPredefinedCustomActionCommand { get; }

		public ICommand BrowseFileCommand { get; }

		public ICommand BrowseFileInMSICommand { get; }

		public ICommand AddNewAppendPrependTextInFileLineCommand { get; }

		public ICommand EditAppendPrependTextInFileLineCommand { get; }

		public ICommand RemoveAppendPrependTextInFileineCommand { get; }

		public ICommand OpenInstallExecuteSequenceEditorCommand { get; }

		public ICommand OpenInstallExecuteSequenceEditorFlyoutCommand { get; }

		public FlyoutController<CustomActionsEditorViewModel> InstallExecuteSequenceFlyoutController { get; }

		private bool _isCustomActionEditorMPFlyoutOpened;

		/// <summary>
		/// True while the predefined picker flyout is shown; set by OpenCustomActionEditorMPFlyout
		/// and cleared by CloseCustomActionEditorMPFlyout and BeforeCloseFlyout.
		/// </summary>
		public bool IsCustomActionEditorMPFlyoutOpened
		{
			get => _isCustomActionEditorMPFlyoutOpened;
			set => SetProperty(ref _isCustomActionEditorMPFlyoutOpened, value);
		}

		/// <summary>
		/// Lookups for the Type column are split by group name: Group1 holds the base type choices,
		/// Group2 the return processing options. First() throws InvalidOperationException if the
		/// config has no CustomAction/Type lookup. These two properties return the config's own
		/// AttributeValue objects, not copies.
		/// </summary>
		public IReadOnlyList<AttributeValue> TypeLookup => DependencyManager.Find<CellValueLookupConfig>().GetAttributeValueLookups("CustomAction", "Type").First().Attributes.Where(x => "Group1".Equals(x.GroupName)).ToList().AsReadOnly();

		public IReadOnlyCollection<AttributeValue> ReturnProcessingLookup => DependencyManager.Find<CellValueLookupConfig>().GetAttributeValueLookups("CustomAction", "Type").First().Attributes.Where(x => "Group2".Equals(x.GroupName)).ToList().AsReadOnly();

        public IReadOnlyCollection<AttributeValue> SchedulingOptionsLookup
        {
            get
            {
                // Each Group3 entry is copied into a new AttributeValue before its label is
                // trimmed. Removing the prefix, e.g. "Scheduling Option: X" becoming "X",
                // therefore changes only the copies and leaves the config entries as they were. A
                // fresh list is built on every read.
                var schedulingOptionsLookup = DependencyManager.Find<CellValueLookupConfig>().GetAttributeValueLookups("CustomAction", "Type").First().Attributes.Where(x => "Group3".Equals(x.GroupName)).Select(x =>
                new AttributeValue()
                {
                    Value = x.Value,
                    Description = x.Description,
                    GroupName = x.GroupName,
                    AddSeperatorAfter = x.AddSeperatorAfter
                }).ToList().AsReadOnly();

                schedulingOptionsLookup.ForEach(x => {
                    x.Description = x.Description.Replace("Scheduling Option: ", string.Empty);
                });
                return schedulingOptionsLookup;
            }
        }

        /// <summary>
        /// Names of the static encoding properties on System.Text.Encoding, offered as choices for
        /// the encoding= field that the text file predefined actions carry in their parameter
        /// strings.
        /// </summary>
        private static readonly ReadOnlyCollection<string> FileEncodingTypesValue = new ReadOnlyCollection<string>(new Collection<string>
        {
            "ASCII", "BigEndianUnicode", "Default", "Unicode", "UTF32", "UTF7", "UTF8"
        });

        /// <summary>
        /// Action-name prefixes that mark a row as predefined. The MP_Set names here are the same
        /// strings passed as the third argument when AddPredefinedCustomActions creates the inline
        /// actions. RefreshPredefinedCustomActions matches each row's Action against this list with
        /// StartsWith.
        /// </summary>
        private static readonly IList<string> PredefinedCustomActionsList = new ReadOnlyCollection<string>(new List<string>
        {
            "MP_SetApplyHKCUForAllUsers",
            "MP_SetRemoveHKCUForAllUsers",
            PredefinedCACopyToUserProfileViewModel.Id,
            PredefinedCARemoveFromUserProfileViewModel.Id,
            "MP_SetRunPowerShellScript",
            "MP_SetReplaceStringInTextFile",
            "MP_SetAddFirewallException",
            "MP_SetRemoveFirewallException",
            "MP_SetAddAppendPrependTextInFile",
            "MP_SetRemoveAppendPrependTextInFile",
            PredefinedCARegisterDllViewModel.Id,
			PredefinedCAUnregisterDllViewModel.Id,
            PredefinedCAInstallMsixPackageViewModel.Id,
			PredefinedCAUninstallMsixPackageViewModel.Id,
            PredefinedCAInstallDriverViewModel.Id,
			PredefinedCAUninstallDriverViewModel.Id
        });

        public IReadOnlyCollection<AttributeValue> ExecutionOptionsLookup
        {
            get
            {
                // Same copy-then-trim pattern as SchedulingOptionsLookup, applied to Group4 and
                // stripping the "Execution Context: " prefix from the copies only.
                var exectionOptionsLookup = DependencyManager.Find<CellValueLookupConfig>().GetAttributeValueLookups("CustomAction", "Type").First().Attributes.Where(x => "Group4".Equals(x.GroupName)).
                    Select(x =>
                    new AttributeValue()
                    {
                        Value = x.Value,
                        Description = x.Description,
                        GroupName = x.GroupName,
                        AddSeperatorAfter = x.AddSeperatorAfter
                    }).ToList().AsReadOnly();
                exectionOptionsLookup.ForEach(x => {
                    x.Description = x.Description.Replace("Execution Context: ", string.Empty);
                });
                return exectionOptionsLookup;
            }
        }

        public IList<string> PredefinedCustomActions => PredefinedCustomActionsList;

        private string MPApplyHKCUForAllUsersDisplayName => "Apply HKCU registries to all users";

        private string MPRemoveHKCUForAllUsersDisplayName => "Remove HKCU registries from all users";

        /// <summary>
        /// Without a Pro license the label gains a " *Pro" suffix. AddPredefinedCustomActions
        /// compares picked items against this property, so a label picked under one license state
        /// only matches while that state holds.
        /// </summary>
        private string MPExecutePowershellDisplayName
        {
            get
            {
                if (!ProLicenseFeatureController.IsProLicense)
                {
                    return "Run PowerShell Script *Pro";
                }

                return "Run PowerShell Script";
            }
        }

        private string MPReplaceStringInTextFileDisplayName => "Replace string in text file";

        private string MPFirewallExceptionDisplayName => "Add firewall exception";

        private string MPAppendPrependTextInFileDisplayName
        {
            get
            {
                var baseName = "Append or prepend text line in file";
                if (!ProLicenseFeatureController.IsProLicense)
                {
                    return baseName + " *Pro";
                }

                return baseName;
            }
        }

        /// <summary>
        /// Labels shown in the predefined picker, rebuilt on every read so the Pro-dependent labels
        /// follow the current license. Items picked from it land in SelectedPredefinedCustomActions
        /// and are matched label by label in AddPredefinedCustomActions.
        /// </summary>
        public IList<string> PredefinedCustomActionsDisplayListProperty
        {
            get
            {
                return new ReadOnlyCollection<string>(new List<string>
                {
                    MPApplyHKCUForAllUsersDisplayName,
                    MPRemoveHKCUForAllUsersDisplayName,
                    SelraTix.UI.CustomActions.Predefined_CA.PredefinedCACopyToUserProfileViewModel.DisplayName,
                    SelraTix.UI.CustomActions.Predefined_CA.PredefinedCARemoveFromUserProfileViewModel.SelectionName,
                    MPExecutePowershellDisplayName,
                    MPReplaceStringInTextFileDisplayName,
                    MPFirewallExceptionDisplayName,
                    MPAppendPrependTextInFileDisplayName,
                    SelraTix.UI.CustomActions.Predefined_CA.PredefinedCARegisterDllViewModel.SelectionName,
                    SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAUnregisterDllViewModel.SelectionName,
                    SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAInstallMsixPackageViewModel.SelectionName,
                    SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAUninstallMsixPackageViewModel.SelectionName,
                    SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAInstallDriverViewModel.SelectionName,
                    SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAUninstallDriverViewModel.SelectionName,
                    
                });
            }
        }

        /// <summary>
        /// Single-item selection; only CanAddPredefinedCustomAction reads it, while
        /// AddPredefinedCustomActions works from the SelectedPredefinedCustomActions list.
        /// </summary>
        public string SelectedPredefinedCustomAction { get; set; }

        private int _selectedTabIndex;

        /// <summary>
        /// CorrectPredefinedCASelection is called on every assignment, whatever SetProperty
        /// reports, so setting the same index again still re-checks the selection.
        /// </summary>
        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                SetProperty(ref _selectedTabIndex, value);
                CorrectPredefinedCASelection();
            }
        }

        private List<string> _selectedPredefinedCustomActions = new List<string>();
       
        /// <summary>
        /// The setter replaces the list and raises the change on every assignment without comparing
        /// values; changing the list's contents in place raises nothing.
        /// </summary>
        public List<string> SelectedPredefinedCustomActions
        { 
            get => _selectedPredefinedCustomActions;
            set
            {
                _selectedPredefinedCustomActions = value;
                OnPropertyChanged(nameof(SelectedPredefinedCustomActions));
            }
        }

        public IList<string> FileEncodingTypes => FileEncodingTypesValue;

        private string _selectedAppendPrependTextInFileLine;

        public string SelectedAppendPrependTextInFileLine
        {
            get => _selectedAppendPrependTextInFileLine;
            set => SetProperty(ref _selectedAppendPrependTextInFileLine, value);
        }

        /// <summary>
        /// The event handlers below share one pattern: the base handling and the rebuild of
        /// CustomActionMPModels go into one action passed to RunOnUIThread. The rebuild therefore
        /// runs after the base handler and filters whatever Models that handler leaves behind.
        /// </summary>
        public override void OnDatabaseOpened(DatabaseOpenedEvent appEvent)
        {
            new Action(() =>
            {
                base.OnDatabaseOpened(appEvent);
                RefreshPredefinedCustomActions();
            }).RunOnUIThread();
        }

        /// <summary>
        /// This handler runs the base handling and the rebuild directly on the calling thread
        /// instead of through RunOnUIThread.
        /// </summary>
        public override void OnDatabaseClosed()
        {
            base.OnDatabaseClosed();
            RefreshPredefinedCustomActions();
        }

        public override void OnDatabaseChanged()
        {
            new Action(() =>
            {
                base.OnDatabaseChanged();
                RefreshPredefinedCustomActions();
            }).RunOnUIThread();
        }

        public override void OnDirectoriesAndFilesModifiedEvent()
        {
            new Action(() =>
            {
                base.OnDirectoriesAndFilesModifiedEvent();
                RefreshPredefinedCustomActions();
            }).RunOnUIThread();
        }

        public override void OnBulkCellUpdateEvent(BulkCellUpdateEvent @event)
        {
            new Action(() =>
            {
                base.OnBulkCellUpdateEvent(@event);
                RefreshPredefinedCustomActions();
            }).RunOnUIThread();
        }

        public override void OnTableAdded(TableAddedEvent appEvent)
        {
            new Action(() =>
            {
                base.OnTableAdded(appEvent);
                RefreshPredefinedCustomActions();
            }).RunOnUIThread();
        }

        public override void OnTableImported(TableImportedEvent appEvent)
        {
            new Action(() =>
            {
                base.OnTableImported(appEvent);
                RefreshPredefinedCustomActions();
            }).RunOnUIThread();
        }

        public override void OnTableDropped(TableDroppedEvent appEvent)
        {
            new Action(() =>
            {
                base.OnTableDropped(appEvent);
                RefreshPredefinedCustomActions();
            }).RunOnUIThread();
        }

        public override void OnRowsAdded(RowsAddedEvent appEvent)
        {
            new Action(() =>
            {
                base.OnRowsAdded(appEvent);
                RefreshPredefinedCustomActions();
            }).RunOnUIThread();
        }

        public override void OnRowsDeleted(RowsDeletedEvent appEvent)
        {
            new Action(() =>
            {
                base.OnRowsDeleted(appEvent);
                RefreshPredefinedCustomActions();
            }).RunOnUIThread();
        }

        public override void OnPrimaryKeyModified(PrimaryKeyModifiedEvent appEvent)
        {
            new Action(() =>
            {
                base.OnPrimaryKeyModified(appEvent);
                RefreshPredefinedCustomActions();
            }).RunOnUIThread();
        }

        public override void OnRowModified(RowModifiedEvent appEvent)
        {
            new Action(() =>
            {
                base.OnRowModified(appEvent);
                RefreshPredefinedCustomActions();
            }).RunOnUIThread();
        }

        /// <summary>
        /// True when either the single selection or the multi-selection list holds something.
        /// </summary>
        public bool CanAddPredefinedCustomAction()
        {
            return SelectedPredefinedCustomAction.IsNotEmpty() || SelectedPredefinedCustomActions.IsNotEmpty();
        }

        protected override string GetManagedTableName()
        {
            return "CustomAction";
        }

        protected override string GetLoadingDisplayValue()
        {
            return "Loading Custom Action Editor";
        }

        /// <summary>
        /// When the main flyout closes, the predefined picker flyout and the InstallExecuteSequence
        /// flyout are closed with it.
        /// </summary>
        protected override void BeforeCloseFlyout()
        {
            base.BeforeCloseFlyout();
            IsCustomActionEditorMPFlyoutOpened = false;
            InstallExecuteSequenceFlyoutController.CloseFlyoutCommand.Execute(null);
        }

        /// <summary>
        /// If the database has no CustomAction table yet, the table that owns the edited row is
        /// added to the database and looked up again, so that table holds a reference before the
        /// row is added.
        /// </summary>
        protected override void InsertNew()
        {
            var table = MsiDatabaseManager.GetDatabase().FindTable("CustomAction");
            if (table == null)
            {
                MsiDatabaseManager.GetDatabase().AddTable(EditedModel.Row.Table);
                table = MsiDatabaseManager.GetDatabase().FindTable("CustomAction");
            }
            // Changes are committed before the row is added. The AddedToTable check keeps a row
            // that already belongs to the table from being added a second time, so saving an
            // existing action only commits.
            EditedModel.CommitChanges();
            if (!EditedModel.Row.AddedToTable)
            {
                table.AddRow(EditedModel.Row, null);
            }
        }

        /// <summary>
        /// Prefix checks ignore case and run in order, so the first Id that the Action starts with
        /// picks the model type. An empty Action or no match yields the plain
        /// CustomActionsEditorModel. The inline predefined actions such as the HKCU and firewall
        /// ones have no case here and also get the plain model.
        /// </summary>
        protected override CustomActionsEditorModel InstantiateModel(MsiDataRow row)
        {
            var action = row["Action"].ValueAsString();

            if (action.IsNotEmpty() && action.StartsWith(PredefinedCARegisterDllViewModel.Id, StringComparison.OrdinalIgnoreCase))
            {
                return new SelraTix.UI.CustomActions.Predefined_CA.PredefinedCARegisterDllViewModel(row);
            }

            if (action.IsNotEmpty() && action.StartsWith(PredefinedCAUnregisterDllViewModel.Id, StringComparison.OrdinalIgnoreCase))
            {
                return new SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAUnregisterDllViewModel(row);
            }

            if (action.IsNotEmpty() && action.StartsWith(PredefinedCAInstallMsixPackageViewModel.Id, StringComparison.OrdinalIgnoreCase))
            {
                return new SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAInstallMsixPackageViewModel(row);
            }

            if (action.IsNotEmpty() && action.StartsWith(PredefinedCAUninstallMsixPackageViewModel.Id, StringComparison.OrdinalIgnoreCase))
            {
                return new SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAUninstallMsixPackageViewModel(row);
            }
			
            if (action.IsNotEmpty() && action.StartsWith(PredefinedCACopyToUserProfileViewModel.Id, StringComparison.OrdinalIgnoreCase))
            {
                return new SelraTix.UI.CustomActions.Predefined_CA.PredefinedCACopyToUserProfileViewModel(row);
            }

            if (action.IsNotEmpty() && action.StartsWith(PredefinedCARemoveFromUserProfileViewModel.Id, StringComparison.OrdinalIgnoreCase))
            {
                return new SelraTix.UI.CustomActions.Predefined_CA.PredefinedCARemoveFromUserProfileViewModel(row);
            }

            if (action.IsNotEmpty() && action.StartsWith(PredefinedCAInstallDriverViewModel.Id, StringComparison.OrdinalIgnoreCase))
            {
                return new SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAInstallDriverViewModel(row);
            }

            if (action.IsNotEmpty() && action.StartsWith(PredefinedCAUninstallDriverViewModel.Id, StringComparison.OrdinalIgnoreCase))
            {
                return new SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAUninstallDriverViewModel(row);
            }

            return new CustomActionsEditorModel(row);
        }

        /// <summary>
        /// Only the multi-selection list drives this method. Each picked label is compared with the
        /// current labels and dispatched to one branch. Inline branches call
        /// PredefinedActions.AddBinary and AddPredefinedCustomAction; the others delegate to the
        /// static AddCustomAction of the matching predefined view model.
        /// </summary>
        private async Task AddPredefinedCustomActions()
        {
            if (SelectedPredefinedCustomActions.IsNotEmpty())
            {
                //Model's Already Exist
                var existingPredefinedCACount = CustomActionMPModels.Count;

                // The count above is taken before anything is added and is used after the loop to
                // find the first new entry. Both tables are found or initialised once here and
                // shared by every inline branch in the loop.
                var customActionTable = MsiDatabaseUtils.FindOrInitPredefinedTable("CustomAction");
                var binaryTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Binary");

                foreach (var item in SelectedPredefinedCustomActions)
                {
                    if (item == MPApplyHKCUForAllUsersDisplayName)
                    {
                        PredefinedActions.AddBinary("MP_ApplyHKCUForAllUsers.dll", binaryTable);
                        // "NOT REMOVE" is a Windows Installer condition that is true whenever the
                        // REMOVE property is unset, i.e. when the product is not being removed.
                        // The sample registry text gives the user a starting point to edit.
                        PredefinedActions.AddPredefinedCustomAction(
                            customActionTable,
                            "MP_ApplyHKCUForAllUsers",
                            "MP_SetApplyHKCUForAllUsers",
                            "MP_ApplyHKCUForAllUsers.dll",
                            "ApplyHKCUForAllUsers",
                            @"Windows Registry Editor Version 5.00" + Environment.NewLine + Environment.NewLine + @"[\[]HKEY_CURRENT_USER\Software\SomeKey[\]]" +
                                Environment.NewLine + @"""SomeValue""=""""",
                            "NOT REMOVE",
                            5010
                            );
                    }
                    else if (item == MPRemoveHKCUForAllUsersDisplayName)
                    {
                        PredefinedActions.AddBinary("MP_RemoveHKCUForAllUsers.dll", binaryTable);
                        // REMOVE~="ALL" uses the Windows Installer case-insensitive comparison, so
                        // this action is conditioned on a full uninstall, the counterpart of the
                        // install-time HKCU action above.
                        PredefinedActions.AddPredefinedCustomAction(
                            customActionTable,
                            "MP_RemoveHKCUForAllUsers",
                            "MP_SetRemoveHKCUForAllUsers",
                            "MP_RemoveHKCUForAllUsers.dll",
                            "RemoveHKCUForAllUsers",
                            @"Windows Registry Editor Version 5.00" + Environment.NewLine + Environment.NewLine + @"[\[]HKEY_CURRENT_USER\Software\SomeKey[\]]" +
                                Environment.NewLine + @"""SomeValue""=""""",
                            @"REMOVE~=""ALL""",
                            2610
                            );
                    }
                    else if (item == MPExecutePowershellDisplayName)
                    {
                        // Pro-only: without the license no rows are added, the Pro notice is
                        // awaited, and the loop goes on with the next picked item.
                        if (ProLicenseFeatureController.IsProLicense)
                        {
                            PredefinedActions.AddBinary("MP_RunPowerShellScript.dll", binaryTable);
                            PredefinedActions.AddPredefinedCustomAction(
                                customActionTable,
                                "MP_RunPowerShellScript",
                                "MP_SetRunPowerShellScript",
                                "MP_RunPowerShellScript.dll",
                                "ExecutePowerShell",
                                @"<#" + Environment.NewLine + @"  .DESCRIPTION" + Environment.NewLine + @"     This Custom Action can be used to run PowerShell scripts." +
                                Environment.NewLine + @"     Use exit codes for error handling." + Environment.NewLine + @"  .EXAMPLE" + Environment.NewLine + @"     Exit 1 " + Environment.NewLine + @"#>",
                                "NOT REMOVE",
                                4010
                                );
                        }
                        else
                        {
                            await ProLicenseFeatureController.ShowProRequiredWindow();
                        }
                    }
                    else if (item == MPReplaceStringInTextFileDisplayName)
                    {
                        PredefinedActions.AddBinary("MP_ReplaceStringInTextFile.dll", binaryTable);
                        // Parameters are pipe-separated key=value pairs. [#SomeFile] is the
                        // Windows Installer formatted reference to a file's full path by its File
                        // key, left as a sample for the user to change.
                        PredefinedActions.AddPredefinedCustomAction(
                            customActionTable,
                            "MP_ReplaceStringInTextFile",
                            "MP_SetReplaceStringInTextFile",
                            "MP_ReplaceStringInTextFile.dll",
                            "ReplaceStringInTextFile",
                            @"path=[#SomeFile]|oldValue=Old Value|newValue=New Value|useRegex=false|encoding=Unicode|isCaseSensitive=false",
                            "NOT REMOVE",
                            4005
                            );
                    }
                    else if (item == MPFirewallExceptionDisplayName)
                    {
                        // One binary serves two actions: the removal action runs on full uninstall
                        // and the add action when not removing. Both use the same
                        // FirewallException name and differ in action=uninstall or action=install
                        // and the extra add fields.
                        PredefinedActions.AddBinary("MP_FirewallException.dll", binaryTable);
                        PredefinedActions.AddPredefinedCustomAction(
                            customActionTable,
                            "MP_RemoveFirewallException",
                            "MP_SetRemoveFirewallException",
                            "MP_FirewallException.dll",
                            "FirewallException",
                            @"name=Java|action=uninstall",
                            @"REMOVE~=""ALL""",
                            2615
                            );
                        PredefinedActions.AddPredefinedCustomAction(
                            customActionTable,
                            "MP_AddFirewallException",
                            "MP_SetAddFirewallException",
                            "MP_FirewallException.dll",
                            "FirewallException",
                            @"name=Java|path=[#SomeFile]|direction=in,out|protocol=any|profile=domain|action=install",
                            @"NOT REMOVE",
                            4015
                            );
                    }
                    else if (item == MPAppendPrependTextInFileDisplayName)
                    {
                        // Also Pro-only. The sample lines in the parameter text are joined by
                        // @split@. The remove and add actions carry the same three lines and
                        // differ in action=, with checkExisting and isAppend present only on the
                        // add action.
                        if (ProLicenseFeatureController.IsProLicense)
                        {
                            PredefinedActions.AddBinary("MP_AppendPrependTextInFile.dll", binaryTable);
                            PredefinedActions.AddPredefinedCustomAction(
                                customActionTable,
                                "MP_RemoveAppendPrependTextInFile",
                                "MP_SetRemoveAppendPrependTextInFile",
                                "MP_AppendPrependTextInFile.dll",
                                "RemoveAppendPrependTextInFile",
                                @"path=C:\Windows\System32\drivers\etc\services|lines=sample-channels   11111/udp                           #Sample Channels Port@split@directplaysrvr  11111/tcp                           #Direct Play Server@split@directplaysrvr  11111/udp                           #Direct Play Server|encoding=Unicode|isCaseSensitive=false|action=uninstall",
                                @"REMOVE~=""ALL""",
                                2620
                            );
                            PredefinedActions.AddPredefinedCustomAction(
                                customActionTable,
                                "MP_AddAppendPrependTextInFile",
                                "MP_SetAddAppendPrependTextInFile",
                                "MP_AppendPrependTextInFile.dll",
                                "AppendPrependTextInFile",
                                @"path=C:\Windows\System32\drivers\etc\services|lines=sample-channels   11111/udp                           #Sample Channels Port@split@directplaysrvr  11111/tcp                           #Direct Play Server@split@directplaysrvr  11111/udp                           #Direct Play Server|checkExisting=true|isAppend=true|encoding=Unicode|isCaseSensitive=false|action=install",
                                @"NOT REMOVE",
                                4020
                            );
                        }
                        else
                        {
                            await ProLicenseFeatureController.ShowProRequiredWindow();
                        }
                    }
                    else if (item == SelraTix.UI.CustomActions.Predefined_CA.PredefinedCARegisterDllViewModel.SelectionName)
                    {
                        // These predefined types create their rows through their own static
                        // AddCustomAction instead of the inline PredefinedActions calls above.
                        await SelraTix.UI.CustomActions.Predefined_CA.PredefinedCARegisterDllViewModel.AddCustomAction();
                    }
                    else if (item == SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAUnregisterDllViewModel.SelectionName)
                    {
                        await SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAUnregisterDllViewModel.AddCustomAction();
                    }
                    else if (item == SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAInstallMsixPackageViewModel.SelectionName)
                    {
                        await SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAInstallMsixPackageViewModel.AddCustomAction();
                    }
                    else if (item == SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAUninstallMsixPackageViewModel.SelectionName)
                    {
                        await SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAUninstallMsixPackageViewModel.AddCustomAction();
                    }
                    else if (item == SelraTix.UI.CustomActions.Predefined_CA.PredefinedCACopyToUserProfileViewModel.SelectionName)
                    {
                        SelraTix.UI.CustomActions.Predefined_CA.PredefinedCACopyToUserProfileViewModel.AddCustomAction();
                    }
                    else if (item == SelraTix.UI.CustomActions.Predefined_CA.PredefinedCARemoveFromUserProfileViewModel.SelectionName)
                    { 
                        SelraTix.UI.CustomActions.Predefined_CA.PredefinedCARemoveFromUserProfileViewModel.AddCustomAction();
                    }
                    else if (item == SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAInstallDriverViewModel.SelectionName)
                    {
                        await SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAInstallDriverViewModel.AddCustomAction();
                    }
                    else if (item == SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAUninstallDriverViewModel.SelectionName)
                    {
                        SelraTix.UI.CustomActions.Predefined_CA.PredefinedCAUninstallDriverViewModel.AddCustomAction();
                    }

                }
                    


                

                CloseCustomActionEditorMPFlyout();
                // The index simplifies to existingPredefinedCACount: with 3 entries before and 5
                // now, 5 - (5 - 3) = 3 picks the first entry past the old count. Nothing is
                // selected when the list did not grow, e.g. when the only pick was a Pro action
                // without a license.
                if (CustomActionMPModels.IsNotEmpty() && CustomActionMPModels.Count > existingPredefinedCACount)
                {
                    SelectedModel = CustomActionMPModels[CustomActionMPModels.Count - (CustomActionMPModels.Count - existingPredefinedCACount)];
                }
            }
        }

        /// <summary>
        /// Rebuilds the filtered list from Models using case-sensitive, culture-sensitive
        /// StartsWith against every id, then calls Refresh on each model kept.
        /// </summary>
        private void RefreshPredefinedCustomActions()
        {
            CustomActionMPModels.Reset(Models.Where(x => PredefinedCustomActions.Any(y => x.Action.StartsWith(y))));
            CustomActionMPModels.ForEach(model => model.Refresh());
        }

        /// <summary>
        /// With a single selection, every model whose Action equals the selected model's Source or
        /// Action is removed, so a predefined action and the row its Source names go together in
        /// one cascade delete. With a multi-selection the same matching is gathered over all
        /// selected models into one list first. With no selection nothing happens.
        /// </summary>
        private async Task RemoveSelectedMPCA()
        {
            if (SelectedModel != null && SelectedModels.IsEmpty())
            {
                // Where is lazy; the ToList below builds the list of rows before the awaited
                // delete starts.
                var customActionMPModelsToRemove = Models.Where(x => x.Action == SelectedModel.Source || x.Action == SelectedModel.Action);
                await DependencyManager.Find<CascadeActionViewModel>().CascadeDeleteRows(customActionMPModelsToRemove.Select(x => x.Row).ToList());
                return;
            }

            List<CustomActionsEditorModel> customActionMPModelsToRemoveSelected = new List<CustomActionsEditorModel>();
            foreach (var selectedModel in SelectedModels)
            {
                var matchingModels = Models.Where(x => x.Action == selectedModel.Source || x.Action == selectedModel.Action);
                if (matchingModels.IsNotEmpty())
                {
                    customActionMPModelsToRemoveSelected.AddRange(matchingModels);
                }
            }

            if (customActionMPModelsToRemoveSelected.IsNotEmpty())
            {
                await DependencyManager.Find<CascadeActionViewModel>().CascadeDeleteRows(customActionMPModelsToRemoveSelected.Select(x => x.Row).ToList());
                return;
            }
        }

        /// <summary>
        /// The three editor openers share a pattern: load the current text into a
        /// ScriptEditorViewModel, restrict the languages, show it modally, and write the text back
        /// only when the user confirmed. Cancelling leaves the model untouched.
        /// </summary>
        private void OpenHKCUEditor()
        {
            var vM = new ScriptEditorViewModel();
            vM.Text = EditedModel.MPHKCURegistryValue;
            vM.SetLanguage("Registry");
            vM.SetSupportedLanguages(new string[] { "Registry"});

            var window = WindowManager.CreateWindow<ScriptEditorWindow>(vM);
            vM.ShowModalWindow();

            if (vM.IsConfirmed)
            {
                EditedModel.MPHKCURegistryValue = vM.Text;
            }
        }

        private void OpenPS1Editor()
        {
            var vM = new ScriptEditorViewModel();
            vM.Text = EditedModel.MPExecutePowershellScript;
            vM.SetLanguage("PowerShell");
            vM.SetSupportedLanguages(new string[] { "PowerShell" });

            var window = WindowManager.CreateWindow<ScriptEditorWindow>(vM);
            vM.ShowModalWindow();

            if (vM.IsConfirmed)
            {
                EditedModel.MPExecutePowershellScript = vM.Text;
            }
        }

        /// <summary>
        /// The language is preset only for the text script types 38 (VBScript) and 37 (JScript);
        /// for any other type the editor keeps its default, while both languages stay selectable.
        /// </summary>
        private void OpenScriptEditor()
        {
            var vM = new ScriptEditorViewModel();
            vM.Text = EditedModel.Target;

            if (EditedModel.SelectedCAType == VBScriptTextType)
            {
                vM.SetLanguage("VBScript");
            }
            else if (EditedModel.SelectedCAType == JScriptTextType)
            {
                vM.SetLanguage("JavaScript");
            }
            vM.SetSupportedLanguages(new string[] { "VBScript", "JavaScript" });

            var window = WindowManager.CreateWindow<ScriptEditorWindow>(vM);
            vM.ShowModalWindow();

            if (vM.IsConfirmed)
            {
                EditedModel.Target = vM.Text;
            }
        }

        /// <summary>
        /// Picks a file filter from the binary-stored type: type 6 gives ".vbs" and the dialog
        /// filter ".vbs|*.vbs". Other types open the dialog unfiltered. A non-empty path is passed
        /// to SetEmbeddedInBinary; cancelling changes nothing.
        /// </summary>
        private void SelectFileFromDisk()
        {
            var filter = string.Empty;
            var selectedFile = string.Empty;

            if (EditedModel.SelectedCAType == VBScriptInBinaryType)
            {
                filter = ".vbs";
            }
            else if (EditedModel.SelectedCAType == JScriptInBinaryType)
            {
                filter = ".js";
            }
            else if (EditedModel.SelectedCAType == DllInBinaryType)
            {
                filter = ".dll";
            }
            else if (EditedModel.SelectedCAType == ExeInBinaryType)
            {
                filter = ".exe";
            }

            if (filter.IsNotEmpty())
            {
                selectedFile = WindowManager.OpenFileDialog(filter, filter + "|*" + filter);
            }
            else
            {
                selectedFile = WindowManager.OpenFileDialog(null, null);
            }

            if (selectedFile.IsNotEmpty())
            {
                EditedModel.SetEmbeddedInBinary(selectedFile);
            }
        }

        /// <summary>
        /// Source receives the bare File key of the chosen file, without the [# ] wrapping used for
        /// Target values.
        /// </summary>
        private void SelectFileFromMsi()
        {
            var viewModel = new SelectFileFromMsiViewModel(EditedModel.Source, false);
            WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(viewModel);
            viewModel.ShowModalWindow();
            if (viewModel.Confirmed)
            {
                EditedModel.Source = viewModel.SelectedFile.FileKey;
            }
        }

        /// <summary>
        /// Does nothing when the database has no CustomAction table. Otherwise it switches the main
        /// window to the table editor, selects the table by name, and focuses its selected row, in
        /// that order.
        /// </summary>
        private void ShowCustomActionTable()
        {
            var table = MsiDatabaseManager.GetDatabase().FindTable("CustomAction");
            if (table != null)
            {
                DependencyManager.Find<MainApplicationViewModel>().ShowTableEditorCommand.Execute(null);
                DependencyManager.Find<TableEditorViewModel>().SetSelectedTable(table.TableName);
                DependencyManager.Find<TableEditorViewModel>().FocusSelectedRow();
            }
        }

        /// <summary>
        /// Source takes the Directory key of the chosen entry; a confirmed dialog with no directory
        /// selected leaves Source as it was.
        /// </summary>
        private void SelectDirectory()
        {
            var viewModel = new SelectDirectoryFromMsiViewModel(EditedModel.Source, false);
            WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(viewModel);
            viewModel.ShowModalWindow();
            if (viewModel.Confirmed && viewModel.SelectedDirectory != null)
            {
                EditedModel.Source = viewModel.SelectedDirectory.Directory;
            }
        }

        /// <summary>
        /// Target ends up as the formatted reference in double quotes, e.g. choosing File1 gives
        /// "[#File1]" including the quote characters.
        /// </summary>
        private void SelectFileFromMsiToStringFileKey()
        {
            // The result is wrapped in quotes only when a file was chosen. On cancel the old value
            // is returned and kept as it is.
            var selectedValue = SelectFileFromMsiToStringFileKeyValue(EditedModel.Target);
            if (!ReferenceEquals(selectedValue, EditedModel.Target))
            {
                EditedModel.Target = "\"" + selectedValue + "\"";
            }
        }

        /// <summary>
        /// Strips the formatted wrapping to preselect the file: "[#File1]" trims to "File1".
        /// TrimStart treats '[' and '#' as a set, so any run of them at the start is removed. On
        /// confirm it returns "[#key]". On cancel it returns the very same existingValue instance,
        /// which the caller tests with ReferenceEquals. A null existingValue stays null through the
        /// trims.
        /// </summary>
        private string SelectFileFromMsiToStringFileKeyValue(string existingValue)
        {
            var existingValueFormatted = existingValue?.TrimStart("[#".ToArray()).TrimEnd(']');
            var viewModel = new SelectFileFromMsiViewModel(existingValueFormatted, false);
            WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(viewModel);
            viewModel.ShowModalWindow();
            if (viewModel.Confirmed)
            {
                return "[#" + viewModel.SelectedFile.FileKey + "]";
            }
            return existingValue;
        }

        /// <summary>
        /// Opens the dialog in the folder of the current path and returns the chosen file, or the
        /// unchanged path when the dialog returns nothing.
        /// </summary>
        private string BrowseFile(string path)
        {
            var selectedFile = OpenFileServiceHelpers.SelectFileWithDialog(null, null, Path.GetDirectoryName(path));

            if (selectedFile.IsNotEmpty())
            {
                return selectedFile;
            }
            return path;
        }

        /// <summary>
        /// Unlike the Target variant, Path receives the [#key] form without added quotes, and on
        /// cancel it is reassigned its own value.
        /// </summary>
        private void SelectFileFromMsiToStringFileKeyPredefinedCA()
        {
            EditedModel.Path = SelectFileFromMsiToStringFileKeyValue(EditedModel.Path);
        }

        private void BrowseFileForAppendPrependTextInFile()
        {
            EditedModel.Path = BrowseFile(EditedModel.Path);
        }

        /// <summary>
        /// The whole .reg file text replaces MPHKCURegistryValue. File.ReadAllText detects a byte
        /// order mark and otherwise reads UTF-8.
        /// </summary>
        private void SelectHKCUFile()
        {
            var selectedFile = OpenFileServiceHelpers.SelectFileWithDialog(".reg", "Registration Files (.reg)|*.reg");
            if (selectedFile.IsNotEmpty())
            {
                var fileContents = File.ReadAllText(selectedFile);
                EditedModel.MPHKCURegistryValue = fileContents;
            }
        }

        /// <summary>
        /// Same as SelectHKCUFile for .ps1 files, replacing MPExecutePowershellScript with the
        /// file's text.
        /// </summary>
        private void SelectPS1File()
        {
            var selectedFile = OpenFileServiceHelpers.SelectFileWithDialog(".ps1", "PowerShell Scripts (.ps1)|*.ps1");
            if (selectedFile.IsNotEmpty())
            {
                var fileContents = File.ReadAllText(selectedFile);
                EditedModel.MPExecutePowershellScript = fileContents;
            }
        }

        /// <summary>
        /// The display properties are recomputed on read. Raising these changes before opening
        /// makes bound controls pick up labels for the current license state.
        /// </summary>
        private void OpenCustomActionEditorMPFlyout()
        {
            OnPropertyChanged(nameof(MPExecutePowershellDisplayName));
            OnPropertyChanged(nameof(MPAppendPrependTextInFileDisplayName));
            OnPropertyChanged(nameof(PredefinedCustomActionsDisplayListProperty));

            IsCustomActionEditorMPFlyoutOpened = true;
        }

        private void CloseCustomActionEditorMPFlyout()
        {
            IsCustomActionEditorMPFlyoutOpened = false;
        }

        /// <summary>
        /// Starts from an empty window model labelled Add. On confirm with a result, the line is
        /// added to SelectedModel and SelectedModel is announced again so bindings re-read its line
        /// list. The command's predicate requires a SelectedModel.
        /// </summary>
        private void AddNewAppendPrependTextInFileLine()
        {
            var lineViewModel = new SelraTix.UI.CustomActions.Predefined_CA.AppendPrependTextInFileViewModel(new AppendPrependTextInFileWindowModel(null), "Add");
            var window = WindowManager.CreateWindow<AppendPrependTextInFileLineWindow>(lineViewModel);
            lineViewModel.ShowModalWindow();
            if (lineViewModel.Confirmed && lineViewModel.SelectedModel != null)
            {
                SelectedModel.AddAppendPrependTextInFileLine(lineViewModel.SelectedModel.Line);
                OnPropertyChanged(nameof(SelectedModel));
            }
        }

        private void EditAppendPrependTextInFileLine()
        {
            var windowModel = new AppendPrependTextInFileWindowModel(SelectedAppendPrependTextInFileLine);
            // The original text is captured before the dialog opens and is passed as the key of
            // the line to replace.
            var existingLine = SelectedAppendPrependTextInFileLine;

            var lineViewModel = new SelraTix.UI.CustomActions.Predefined_CA.AppendPrependTextInFileViewModel(windowModel, "Save");
            var window = WindowManager.CreateWindow<AppendPrependTextInFileLineWindow>(lineViewModel);
            lineViewModel.ShowModalWindow();
            if (lineViewModel.Confirmed && lineViewModel.SelectedModel != null)
            {
                SelectedModel.EditAppendPrependTextInFileLine(existingLine, lineViewModel.SelectedModel.Line);
                OnPropertyChanged(nameof(SelectedModel));
            }
        }

        /// <summary>
        /// Acts only with exactly one selected model and a non-empty selected line. After removal
        /// the first remaining line becomes selected; when none remain, the selected line property
        /// keeps the removed text.
        /// </summary>
        private void RemoveAppendPrependTextInFileLine()
        {
            if (SelectedModel != null && SelectedModels.Count == 1 && SelectedAppendPrependTextInFileLine.IsNotEmpty())
            {
                SelectedModel.RemoveAppendPrependTextInFileLine(SelectedAppendPrependTextInFileLine);
                if (SelectedModel.AppendPrependTextInFileLines.IsNotEmpty())
                {
                    var first = SelectedModel.AppendPrependTextInFileLines.FirstOrDefault();
                    if (first.IsNotEmpty())
                    {
                        SelectedAppendPrependTextInFileLine = first;
                    }
                }
            }
        }

        /// <summary>
        /// Preselects the sequence entry whose ActionName equals the action, but only for rows
        /// already in the table; FirstOrDefault sets null when there is none. In single-view mode
        /// the sequence view is switched to; otherwise its flyout opens and this editor's flyout
        /// closes.
        /// </summary>
        private void OpenInstallExecuteSequenceEditor()
        {
            var vm = DependencyManager.Find<InstallExecuteSequenceEditorViewModel>();
            if (SelectedModel != null && SelectedModel.Row.AddedToTable)
            {
                var selectedModel = vm.Models.Where(m => string.Equals(m.ActionName, SelectedModel.Action)).FirstOrDefault();
                vm.SelectedModel = selectedModel;
            }

            if (vm.IsSingleEditorView)
            {
                vm.IsViewSelected = true;
            }
            else
            {
                vm.IsFlyoutOpened = true;
                IsFlyoutOpened = false;
            }
        }

        /// <summary>
        /// Adds a sequence row only when the selected action has none yet, then opens the sequence
        /// flyout preselected on that action.
        /// </summary>
        private void OpenInstallExecuteSequenceEditorFlyout()
        {
            if (SelectedModel != null && !SelectedModel.IsAddedToInstallExecuteSequenceTable)
            {
                // insert new sequence
                var installExecuteSequenceTable = MsiDatabaseManager.GetDatabase().FindTable("InstallExecuteSequence");
                if (installExecuteSequenceTable == null)
                {
                    installExecuteSequenceTable = MsiDatabaseManager.GetDatabase().CreatePredefinedTable("InstallExecuteSequence");
                }

                // do not insert to end but to particular place
                MsiDataRow installFinalizeRow = installExecuteSequenceTable.FindRows().Where("Action", "InstallFinalize").GetSingleResult();
                // Placement is one past the highest Sequence below InstallFinalize: with rows at
                // 6400 and 6500 and InstallFinalize at 6600, the new row gets 6501. If no row lies
                // below InstallFinalize the value is 1. Without an InstallFinalize row it is the
                // table maximum plus 1, or 1 for an empty table.
                int? installFinalizeSequence = installFinalizeRow?["Sequence"].Value.ToNullableInt();

                var newRow = installExecuteSequenceTable.CreateRow();
                newRow["Action"].Value = SelectedModel.Action;
                // In Windows Installer, "NOT Installed" is true only while the product is not yet
                // installed, so the new entry is conditioned on the first installation.
                newRow["Condition"].Value = "NOT Installed";
                
                int newSequence;
                if (installFinalizeSequence != null)
                {
                    var previousRow = installExecuteSequenceTable.Rows.Where(row => row["Sequence"].Value.ToInt() < installFinalizeSequence.GetValueOrDefault())
                        .OrderByDescending(row => row["Sequence"].Value.ToInt()).FirstOrDefault();

                    int? previousSequence = previousRow?["Sequence"].Value.ToNullableInt();
                    newSequence = previousSequence.GetValueOrDefault() + 1;
                }
                else
                {
                    var rowWithMaxSequence = installExecuteSequenceTable.Rows.OrderByDescending(row => row["Sequence"].Value.ToInt()).FirstOrDefault();
                    int? maxSequence = rowWithMaxSequence?["Sequence"].Value.ToNullableInt();
                    newSequence = maxSequence.GetValueOrDefault() + 1;
                }

                newRow["Sequence"].Value = newSequence;
                // The row is added and UpdateSequences receives the table, the new number and the
                // row before a newly created table is attached to the database.
                installExecuteSequenceTable.AddRow(newRow, null);
                MsiDatabaseUtils.UpdateSequences(installExecuteSequenceTable, newSequence, newRow);
                if (!installExecuteSequenceTable.AddedToDatabase)
                {
                    MsiDatabaseManager.GetDatabase().AddTable(installExecuteSequenceTable);
                }
                // Raised by hand so bindings re-read IsAddedToInstallExecuteSequenceTable now that
                // the row exists.
                SelectedModel.NotifyPropertyChanged(nameof(CustomActionsEditorModel.IsAddedToInstallExecuteSequenceTable));
            }
            
            var vm = DependencyManager.Find<InstallExecuteSequenceEditorViewModel>();
            // The sequence entry is preselected only when a model is selected.
            if (SelectedModel != null)
            {
                vm.SelectedModel = vm.Models.Where(m => string.Equals(m.ActionName, SelectedModel.Action)).FirstOrDefault();
            }
            InstallExecuteSequenceFlyoutController.OpenFlyoutCommand.Execute(null);
        }

        /// <summary>
        /// Acts only on the predefined tab (index 1). If a list entry's Source equals the selected
        /// Action, that entry becomes selected. Otherwise, if no entry shares the selected Action,
        /// the first entry is selected, or StartAddNew runs when the list is empty. A selection
        /// already in the list by Action is left alone.
        /// </summary>
        private void CorrectPredefinedCASelection()
        {
            if (SelectedModel != null && _selectedTabIndex == 1)
            {
                var found = CustomActionMPModels.Where(x => x.Source == SelectedModel.Action).FirstOrDefault();
                if (found != null)
                {
                    SelectedModel = found;
                }
                else if (CustomActionMPModels.Where(x => x.Action == SelectedModel.Action).IsEmpty())
                {
                    var candidate = CustomActionMPModels.FirstOrDefault();
                    if (candidate == null)
                    {
                        StartAddNew();
                    }
                    else
                    {
                        SelectedModel = candidate;
                    }
                }
            }
        }

        /// <summary>
        /// On license activation only the PowerShell label is announced again; the append/prepend
        /// label and the picker list are refreshed when the picker flyout opens.
        /// </summary>
        [EventListener(Event = typeof(LicenseActivatedEvent))]
        private void UpdateProFields()
        {
            OnPropertyChanged(nameof(MPExecutePowershellDisplayName));
        }
    }
}
