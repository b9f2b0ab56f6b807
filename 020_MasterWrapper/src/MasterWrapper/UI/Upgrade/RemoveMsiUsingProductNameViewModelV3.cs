/*
 * Edits a version 3 "remove MSI using product name" upgrade action by copying the script's fields
 * into three child view models: general info, included filters and excluded filters. Edits in any
 * child mark the action as unsaved and refresh the navigation command, and DoCommit writes the
 * children back to the script, turning filter match types from strings back into the enum. Picking
 * or dropping a single .msi file reads its ProductName from the MSI Property table into the
 * general info.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.AppDeployToolkit;
using SelraTix.AppDeployToolkit.V3;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.WinUI.Commons.Dialogs;
using SelraTix.WinUI.Commons.Validation;
using MasterWrapper.UI.DragAndDrop;
using Microsoft.Windows.Storage.Pickers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using IRemoveMsiUsingProductNameScript = SelraTix.AppDeployToolkit.V3.IRemoveMsiUsingProductNameScript;

namespace MasterWrapper.UI.Upgrade
{
    internal partial class RemoveMsiUsingProductNameViewModelV3 : BaseUpgradeActionViewModel<IRemoveMsiUsingProductNameScript>, IDropTarget
    {
        private readonly IDialogManager _dialogManager;

        [ObservableProperty, Valid]
        private RemoveMsiUsingProductNameGeneralInfoViewModelV3 _generalInfo;

        [ObservableProperty, Valid]
        private RemoveMsiUsingProductNameFiltersViewModelV3 _includedApplications;

        [ObservableProperty, Valid]
        private RemoveMsiUsingProductNameFiltersViewModelV3 _excludedApplications;

        public RemoveMsiUsingProductNameViewModelV3(UpgradeViewModel upgradeActions, IDialogManager dialogManager, IRemoveMsiUsingProductNameScript upgradeAction)
           : base(upgradeActions, dialogManager, upgradeAction)
        {
            _dialogManager = dialogManager;

            // The children are filled through field assignment and object initializers before any
            // handler is attached, so loading the script's values does not flag unsaved changes.
            _generalInfo = new RemoveMsiUsingProductNameGeneralInfoViewModelV3(_dialogManager)
            {
                ProductName = upgradeAction.ProductName,
                ExactName = upgradeAction.Exact,
                ContinueOnError = upgradeAction.ContinueOnError,
                Parameters = upgradeAction.Parameters
            };
            // Each filter's MatchType is kept as a string via ToString, with a null enum staying
            // null; DoCommit parses it back.
            _includedApplications = new(dialogManager, "Filter applications", "Filter Applications to include for uninstallation",
                new(upgradeAction.IncludedApplications.Select(app => new RemoveMsiUsingProductNameFilterViewModelV3
                {
                    Property = app.Property,
                    MatchType = app.MatchType?.ToString(),
                    Value = app.Value
                })));
            _excludedApplications = new(dialogManager, "Exclude applications", "Filter Applications to exclude from uninstallation",
                new(upgradeAction.ExcludedApplications.Select(app => new RemoveMsiUsingProductNameFilterViewModelV3
                {
                    Property = app.Property,
                    MatchType = app.MatchType?.ToString(),
                    Value = app.Value
                })));

            GeneralInfo.PropertyChanged += ChildViewModel_PropertyChanged;
            IncludedApplications.PropertyChanged += ChildViewModel_PropertyChanged;
            ExcludedApplications.PropertyChanged += ChildViewModel_PropertyChanged;

            SubscribeToChildErrorsChangedEvents();
        }

        /// <summary>
        /// Copy constructor used by Clone: children are cloned so edits on the copy leave the
        /// original untouched, and handlers are attached again because the clones are new objects.
        /// </summary>
        private RemoveMsiUsingProductNameViewModelV3(RemoveMsiUsingProductNameViewModelV3 self) : base(self)
        {
            _dialogManager = self._dialogManager;
            _generalInfo = self._generalInfo.Clone();
            _includedApplications = self._includedApplications.Clone();
            _excludedApplications = self._excludedApplications.Clone();

            GeneralInfo.PropertyChanged += ChildViewModel_PropertyChanged;
            IncludedApplications.PropertyChanged += ChildViewModel_PropertyChanged;
            ExcludedApplications.PropertyChanged += ChildViewModel_PropertyChanged;

            SubscribeToChildErrorsChangedEvents();
        }

        /// <summary>
        /// A null product name is shown as an empty string.
        /// </summary>
        public override string Name => GeneralInfo.ProductName ?? "";

        public override string Description => "Remove MSI using product name";

        public override string Value => string.Empty;

        public override BaseUpgradeActionViewModel Clone()
        {
            return new RemoveMsiUsingProductNameViewModelV3(this);
        }

        /// <summary>
        /// The toolkit generates a LoadMsiCommand from this method; a cancelled picker returns null
        /// and nothing is changed.
        /// </summary>
        [RelayCommand]
        private async Task LoadMsi()
        {
            var pickResult = await _dialogManager.PickFile(".msi");
            if (pickResult is not null)
            {
                PrefillUpgradeInfo(pickResult.Path);
            }
        }
        private void ChildViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // HasErrors changes are ignored so that a validation refresh is not counted as a user
            // edit.
            if (e.PropertyName != nameof(HasErrors))
            {
                HasUnsavedChanged = true;
                UpgradeActions.NavigatingFromCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Writes every edited value back to the script; call it only when the edits should be
        /// kept, since it also clears the unsaved flags.
        /// </summary>
        protected override void DoCommit()
        {
            PSADTUpgradeAction.ProductName = GeneralInfo.ProductName;
            PSADTUpgradeAction.Exact = GeneralInfo.ExactName;
            PSADTUpgradeAction.ContinueOnError = GeneralInfo.ContinueOnError;
            PSADTUpgradeAction.Parameters = GeneralInfo.Parameters;
            // A MatchType string that is null or fails Enum.TryParse is stored as null, not
            // rejected.
            PSADTUpgradeAction.IncludedApplications = IncludedApplications.Applications.Select(app => new RemoveMsiUsingProductNameFilterScript
            {
                Property = app.Property,
                MatchType = Enum.TryParse<RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType>(app.MatchType, out var matchType) ? matchType : null,
                Value = app.Value
            }).ToList();
            PSADTUpgradeAction.ExcludedApplications = ExcludedApplications.Applications.Select(app => new RemoveMsiUsingProductNameFilterScript
            {
                Property = app.Property,
                MatchType = Enum.TryParse<RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType>(app.MatchType, out var matchType) ? matchType : null,
                Value = app.Value
            }).ToList();

            // The flags are cleared after the script is updated, so a later edit in any child sets
            // HasUnsavedChanged again.
            HasUnsavedChanged = false;
            IncludedApplications.HasUnsavedChanges = false;
            ExcludedApplications.HasUnsavedChanges = false;
        }

        public void Drop(DragInfo dragInfo)
        {
            // Uses the same single-.msi check as DragOver, so a drop that DragOver did not accept
            // is ignored.
            if (dragInfo.Data is IEnumerable<string> files && IsFileAllowedForDrop(files))
            {
                // The check allows at most one path, so the first path is the only one.
                string filePath = files.FirstOrDefault();
                PrefillUpgradeInfo(filePath);
            }
        }

        public void DragOver(DragInfo dragInfo)
        {
            if (dragInfo.Data is IEnumerable<string> files && IsFileAllowedForDrop(files))
            {
                // For anything else AcceptedOperation is left as it was.
                dragInfo.AcceptedOperation = DataPackageOperation.Copy;
            }
        }

        private void PrefillUpgradeInfo(string filePath)
        {
            // The database is opened before the try block, and the finally block closes it even if
            // reading the table throws.
            MsiDatabaseManager.OpenDatabase(filePath, null);
            try
            {
                MsiDataTable propertyTable = MsiDatabaseManager.GetDatabase().FindTable("Property");

                // If the Property table is missing, or the lookup returns no row, the product name
                // is set to null and replaces any earlier value.
                GeneralInfo.ProductName = propertyTable?.FindRows()
                    .Where("Property", "ProductName")
                    .GetSingleResult()?["Value"].ValueAsString();
            }
            finally
            {
                MsiDatabaseManager.CloseDatabase();
            }
        }

        /// <summary>
        /// Accepts exactly one path with a case-insensitive .msi extension: "Setup.MSI" passes, two
        /// files fail on the count, and an empty list fails because Any finds nothing.
        /// </summary>
        private bool IsFileAllowedForDrop(IEnumerable<string> filePaths)
        {
            // Do not allow more than one file
            if (filePaths.Count() > 1)
            {
                return false;
            }

            // Allow .msi only
            return filePaths.Any(path => string.Equals(Path.GetExtension(path), ".msi", StringComparison.OrdinalIgnoreCase));
        }
    }
}
