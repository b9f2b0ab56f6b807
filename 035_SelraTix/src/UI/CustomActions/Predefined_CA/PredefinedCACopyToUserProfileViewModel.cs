/*
 * Edits a predefined custom action that copies a package file or directory into the user profile.
 * Source, destination and replace flag are kept in Target as pipe-separated key=value pairs.
 * ReadArguments fills the properties under a reading flag so the setters do not write back, while
 * WriteArguments and WriteUserProfilePath rebuild Target. The full target path, made of
 * destination plus source file name, locates the companion remove-from-profile model in the
 * editor's list. CleanupDefault reads and toggles that model, and WriteUserProfilePath retargets
 * it when the source or destination changes.
 */
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Database;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.ViewModels;
using SelraTix.Views;
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using SelraTix.UI.FileEditor;

namespace SelraTix.UI.CustomActions.Predefined_CA {
    public class PredefinedCACopyToUserProfileViewModel : PredefinedCABaseViewModel {
        /// <summary>
        /// Prefix of the row's Action value; the base strips it to build the shown name.
        /// </summary>
        public static readonly string Id = "MP_SetCopyToUserProfile";
        public static readonly string DisplayName = "Copy to UserProfile";

        private string _userProfileSource, _userProfileTarget;
        private bool _overwrite;
        /// <summary>
        /// True while ReadArguments assigns properties, so Overwrite's setter and
        /// OnCleanupDefaultChanged do not rewrite Target or the companion action mid-read.
        /// </summary>
        private bool _isReading;

        public PredefinedCACopyToUserProfileViewModel(MsiDataRow row) : base(row) {
            SelectFileOrDirectoryCommand = new CommandDelegate(SelectFileOrDirectory);
            WriteUserProfilePathCommand = new CommandDelegate(WriteUserProfilePath);
        }

        public static string SelectionName => DisplayName;

        public ICommand SelectFileOrDirectoryCommand { get; }
        public ICommand WriteUserProfilePathCommand { get; }


        [PropertyValidator(nameof(UserProfileSource), Validator = typeof(FieldRequiredValidator),
            Error = "Source is required.", UpdateSourceOnError = true)]
        public string UserProfileSource {
            get => _userProfileSource;
            set => SetPropertyWithValidaton(ref _userProfileSource, value);
        }

        /// <summary>
        /// Unlike Overwrite, changing source or target alone does not update Target; that needs
        /// WriteUserProfilePathCommand or SelectFileOrDirectory.
        /// </summary>
        public string UserProfileTarget {
            get => _userProfileTarget;
            set => SetPropertyWithValidaton(ref _userProfileTarget, value);
        }

        public bool Overwrite {
            get => _overwrite;
            set {
                SetProperty(ref _overwrite, value);
                // Target is rewritten at once, except during ReadArguments, where WriteArguments
                // returns early.
                WriteArguments();
            }
        }

        public bool CleanupDefault {
            // No backing field: the value is true only when a companion exists for FullTargetPath
            // and has IsDeleteFromDefault set.
            get {
                var matchingEntry = FindMatchingRemoveFromUserProfileCA(FullTargetPath);
                return matchingEntry != null && matchingEntry.IsDeleteFromDefault;
            }
            set => OnCleanupDefaultChanged(value);
        }

        /// <summary>
        /// Example: source "C:\data\app.ini" with target "AppData\Roaming" gives
        /// "AppData\Roaming\app.ini".
        /// </summary>
        public string FullTargetPath => GetFullTargetPath(UserProfileSource, UserProfileTarget);

        /// <summary>
        /// Adds the binary and the copy action, which runs at sequence 4010 when not removing, then
        /// a companion remove action. When [FOLDER] has no disk path, GetFullTargetPath falls back
        /// to the raw source, producing the same "AppData\Roaming\[FOLDER]" path, so the two match.
        /// </summary>
        public static void AddCustomAction() {
            var customActionTable = MsiDatabaseUtils.FindOrInitPredefinedTable(CustomActionsEditorViewModel.CustomActionTableName);
            var binaryTable = MsiDatabaseUtils.FindOrInitPredefinedTable(BinaryManager.TableName);

            PredefinedActions.AddBinary("MP_CopyToUserProfile.dll", binaryTable);
            PredefinedActions.AddPredefinedCustomAction(customActionTable, "MP_CopyToUserProfile", Id, "MP_CopyToUserProfile.dll", "CopyToUserProfile",
                    "source=[FOLDER]|destination=AppData\\Roaming|replace=true", "NOT REMOVE", 4010);
            PredefinedCARemoveFromUserProfileViewModel.AddCustomAction("AppData\\Roaming\\[FOLDER]", true);
        }

        public override string GetDisplayName() => DisplayName;
        public override string GetId() => Id;
        /// <summary>
        /// A missing or unparseable replace value yields false. The finally block clears the flag
        /// even if reading throws, so later edits still write.
        /// </summary>
        protected override void ReadArguments() {
            try {
                _isReading = true;
                UserProfileSource = GetCAParamValue("source=");
                UserProfileTarget = GetCAParamValue("destination=");
                Overwrite = bool.TryParse(GetCAParamValue("replace="), out var overwrite) && overwrite;
            } finally {
                _isReading = false;
            }
        }

        /// <summary>
        /// Example: "source=[#File1]|destination=AppData\Roaming|replace=True"; the bool is written
        /// capitalized, and ReadArguments parses it case-insensitively.
        /// </summary>
        protected override void WriteArguments() {
            if (_isReading) return;
            Target = $"source={UserProfileSource}|destination={UserProfileTarget}|replace={Overwrite}";
        }

        /// <summary>
        /// Preselects the picker from the current source. "[#Key]" opens on file Key, "[Dir]" opens
        /// on directory Dir, and anything else opens with no selection. The "[#" test must come
        /// first because "[#Key]" also matches the "[" pattern.
        /// </summary>
        private void SelectFileOrDirectory() {
            SelectFileOrDirectoryFromMsiViewModel viewModel;
            var source = UserProfileSource?.Trim();
            if (source.IsEmpty()) viewModel = new SelectFileOrDirectoryFromMsiViewModel(null);
            else if (source.StartsWith("[#") && source.EndsWith("]"))
                viewModel = new SelectFileOrDirectoryFromMsiViewModel(source.Substring(2).TrimEnd(']'), true);
            else if (source.StartsWith("[") && source.EndsWith("]"))
                viewModel = new SelectFileOrDirectoryFromMsiViewModel(source.Substring(1).TrimEnd(']'));
            else viewModel = new SelectFileOrDirectoryFromMsiViewModel(null);

            WindowManager.CreateWindow<SelectDirectoryOrFileFromMsiWindow>(viewModel, true, false);
            viewModel.ShowModalWindow();
            // A chosen file wins over a directory; cancelling leaves the source unchanged.
            if (viewModel.Confirmed && viewModel.SelectedFile?.FileKey != null) UserProfileSource = "[#" + viewModel.SelectedFile.FileKey + "]";
            else if (viewModel.Confirmed && viewModel.SelectedDirectory != null) UserProfileSource = "[" + viewModel.SelectedDirectory.Directory + "]";
            // This runs even after a cancel, but returns early when the values already match
            // Target.
            WriteUserProfilePath();
        }

        /// <summary>
        /// Paths compare case-insensitively, with null treated like empty; if several companions
        /// match, the first one is used.
        /// </summary>
        private PredefinedCARemoveFromUserProfileViewModel FindMatchingRemoveFromUserProfileCA(string path) {
            return DependencyManager.Find<CustomActionsEditorViewModel>().Models.OfType<PredefinedCARemoveFromUserProfileViewModel>()
                    .Where(model => string.Equals(model.UserProfileSubPath ?? string.Empty, path ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                    .FirstOrDefault();
        }

        /// <summary>
        /// With no companion, one is created for FullTargetPath with the flag argument true. When a
        /// companion exists, setting true marks delete-from-default. Setting false only clears that
        /// mark while the companion still deletes from users. Otherwise the companion row and the
        /// row whose Action equals its Source are cascade-deleted.
        /// </summary>
        private void OnCleanupDefaultChanged(bool newValue) {
            if (_isReading) return;
            var matchingEntry = FindMatchingRemoveFromUserProfileCA(FullTargetPath);
            if (matchingEntry == null) {
                PredefinedCARemoveFromUserProfileViewModel.AddCustomAction(FullTargetPath, true);
                return;
            }

            if (matchingEntry != null) {
                if (newValue) {
                    matchingEntry.IsDeleteFromDefault = true;
                    return;
                }

                if (matchingEntry.IsDeleteFromUsers) {
                    matchingEntry.IsDeleteFromDefault = false;
                    return;
                }

                var deleteRows = new System.Collections.Generic.List<MsiDataRow> { matchingEntry.Row };
                // Finds the row in this table whose Action equals the companion's Source column;
                // it may be absent, hence the null check.
                var refRow = Row.Table.FindRows().Where("Action", matchingEntry.Row[CustomActionsEditorViewModel.SourceColumnName].Value).GetSingleResult();

                if (refRow != null) deleteRows.Add(refRow);

                var cascadeAction = DependencyManager.Find<CascadeActionViewModel>();

                cascadeAction.CascadeDeleteRows(deleteRows).ContinueWith(task => {
                    // Raised after the cascade completes so the bound checkbox rereads
                    // CleanupDefault, which is now false.
                    OnPropertyChanged(nameof(CleanupDefault));
                });
            }
        }

        /// <summary>
        /// Returns null for an empty source. A bracketed reference is resolved to a disk path
        /// through DirectoryTree, and its file name is kept. Plain text keeps its own file name
        /// part. If that is empty, for example for an unresolved reference or a path ending in a
        /// separator, the whole trimmed source is used. The result is combined with the target when
        /// one is given.
        /// </summary>
        private string GetFullTargetPath(string userProfileSource, string userProfileTarget) {
            if (userProfileSource.IsEmpty()) return null;
            var directoryTree = DependencyManager.Find<DirectoryTree>();
            var trimmedSource = userProfileSource.Trim();
            string targetFileName = null;
            if (trimmedSource.StartsWith("[#") || trimmedSource.StartsWith("[")) {
                var diskTargetPath = directoryTree.GetDiskTargetPath(trimmedSource);
                if (diskTargetPath.IsNotEmpty()) targetFileName = System.IO.Path.GetFileName(diskTargetPath);
            } else {
                targetFileName = System.IO.Path.GetFileName(trimmedSource);
            }

            if (targetFileName.IsEmpty()) targetFileName = trimmedSource;
            if (userProfileTarget.IsNotEmpty()) return System.IO.Path.Combine(userProfileTarget, targetFileName);
            return targetFileName;
        }

        /// <summary>
        /// Compares the values stored in Target with the current properties and stops if both
        /// match.
        /// </summary>
        private void WriteUserProfilePath() {
            var userProfileSource = GetCAParamValue("source=");
            var userProfileTarget = GetCAParamValue("destination=");
            if (string.Equals(userProfileSource, UserProfileSource) &&
                string.Equals(userProfileTarget, UserProfileTarget))
                return;

            // The old path must be computed from the stored values before WriteArguments
            // overwrites Target, or the companion could no longer be found.
            var previousTargetPath = GetFullTargetPath(userProfileSource, userProfileTarget);
            WriteArguments();

            var matchingEntry = FindMatchingRemoveFromUserProfileCA(previousTargetPath);
            if (matchingEntry != null) {
                // Moves the companion to the new path and persists its arguments so both actions
                // stay paired.
                matchingEntry.UserProfileSubPath = FullTargetPath;
                matchingEntry.WriteArgumentsCommand.Execute(null);
            }
        }
    }
}
