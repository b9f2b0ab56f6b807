/*
 * Backs the application menu. It keeps a bindable list of recently opened files, the
 * hide-empty-tables toggle and two license-dependent values. The recent list is rebuilt from
 * RecentlyOpenedFileManager when the menu is created and again when a database is closed. A
 * license activation re-raises change notice for the compare header.
 */
using System.Collections.Generic;
using System.Linq;
using SelraTix.Config;
using SelraTix.Commands;
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Events;
using SelraTix.Models;
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    public class MenuViewModel : NotifyPropertyChangedSupport
    {
        private bool _isHideEmptyTablesChecked;
        private RecentlyOpenedFileModel _selectedRecentlyOpenedFile;

        public ObservableList<RecentlyOpenedFileModel> RecentlyOpenedFiles { get; } = [];

        public MenuViewModel()
        {
            MenuCommands = new MenuCommands(this);
            LoadRecenlyOpenedFiles();
        }

        public MenuCommands MenuCommands { get; }

        public RecentlyOpenedFileModel SelectedRecentlyOpenedFile
        {
            get => _selectedRecentlyOpenedFile;
            set => SetProperty(ref _selectedRecentlyOpenedFile, value);
        }

        public bool IsHideEmptyTablesChecked
        {
            get => _isHideEmptyTablesChecked;
            set => SetProperty(ref _isHideEmptyTablesChecked, value) ;
        }

        /// <summary>
        /// True unless a license manager is registered and reports a pro license, so a missing
        /// manager leaves the upgrade entry visible. The value is computed on every read, so
        /// RefereshUpgradeLicenseVisible has to be called to update bindings.
        /// </summary>
        public bool IsUpgradeLicenseVisible => DependencyManager.Find<Licensing.LicenseManager>()?.IsProLicense != true;

        public string CompareAgainstHeader => "Compare Against";

        #region Events

        [EventListener(Event = typeof(DatabaseClosedEvent), Priority = int.MaxValue)]
        private void OnDatabaseClosed()
        {
            LoadRecenlyOpenedFiles();
            // The selection is cleared because the list was just refilled with new model objects.
            SelectedRecentlyOpenedFile = null;
        }


        private void LoadRecenlyOpenedFiles()
        {
            // The list is cleared first so that a reload never duplicates entries. A null path
            // list leaves the menu empty.
            RecentlyOpenedFiles.Clear();
            var recentlyOpenedPaths = DependencyManager.Find<RecentlyOpenedFileManager>().RecentlyOpenedFiles;

            if (recentlyOpenedPaths != null)
                RecentlyOpenedFiles.AddRange(recentlyOpenedPaths.Select(path => new RecentlyOpenedFileModel(path)));
        }

        #endregion

        [EventListener(Event = typeof(LicenseActivatedEvent))]
        void UpdateProFields()
        {
            OnPropertyChanged(nameof(CompareAgainstHeader));
        }

        public void RefereshUpgradeLicenseVisible()
        {
            OnPropertyChanged(nameof(IsUpgradeLicenseVisible));
        }
    }
}
