/*
 * Switches the editor's bottom panel among search results, table references and ICE validation.
 * Each show method clears the other two visibility flags, sets its own and sets
 * SelectedBottomMenuItem to the panel's index: 0, 1 or 2. Table references is shown at
 * construction and again when a database is opened or closed.
 */
using SelraTix.Commons;
using SelraTix.Commons.Events;
using SelraTix.Events;
using SelraTix.Presentation;
using System.Windows.Input;


namespace SelraTix.ViewModels {

    public class EditorViewModel : NotifyPropertyChangedSupport {

        private bool _tableReferencesVisibility;
        private bool searchResultsVisibility;
        private bool iceValidationVisibility;
        private int selectedBottomMenuItem;

        /// <summary>
        /// ShowTableReferences runs before the commands are assigned; it only sets properties and
        /// does not use them.
        /// </summary>
        public EditorViewModel() {
            ShowTableReferences();
            ShowSearchResultsCommand = new CommandDelegate(ShowSearchResults);
            ShowTableReferencesCommand = new CommandDelegate(ShowTableReferences);
            ShowICEValidationCommand = new CommandDelegate(ShowICEValidation);
        }

        public ICommand ShowSearchResultsCommand { get; private set; }
        public ICommand ShowTableReferencesCommand { get; private set; }
        public ICommand ShowICEValidationCommand { get; private set; }

        private void ShowSearchResults() {
            TableReferencesVisibility = false;
            ICEValidationVisibility = false;
            SearchResultsVisibility = true;
            SelectedBottomMenuItem = 0;
        }

        /// <summary>
        /// This parameterless method also handles DatabaseClosedEvent, so closing a database
        /// returns the panel to table references.
        /// </summary>
        [EventListener(Event = typeof(DatabaseClosedEvent))]
        private void ShowTableReferences() {
            SearchResultsVisibility = false;
            ICEValidationVisibility = false;
            TableReferencesVisibility = true;
            SelectedBottomMenuItem = 1;
        }

        [EventListener(Event = typeof(DatabaseOpenedEvent))]
        private void OnDatabaseOpenedEvent(DatabaseOpenedEvent appEvent) {
            ShowTableReferences();
            appEvent.ProgressCallback?.AddProcessed();
        }

        private void ShowICEValidation() {
            SearchResultsVisibility = false;
            TableReferencesVisibility = false;            
            ICEValidationVisibility = true;
            SelectedBottomMenuItem = 2;
        }

        public bool TableReferencesVisibility {
            get {
                return _tableReferencesVisibility;
            }

            private set {
                SetProperty(ref _tableReferencesVisibility, value, "TableReferencesVisibility");
            }
        }

        public bool SearchResultsVisibility {
            get {
                return searchResultsVisibility;
            }

            private set {
                SetProperty(ref searchResultsVisibility, value, "SearchResultsVisibility");
            }
        }

        public bool ICEValidationVisibility {
            get {
                return iceValidationVisibility;
            }

            private set {
                SetProperty(ref iceValidationVisibility, value, "ICEValidationVisibility");
            }
        }

        /// <summary>
        /// The setter is public and only raises a notification; setting it directly does not change
        /// any visibility flag.
        /// </summary>
        public int SelectedBottomMenuItem {
            get {
                return selectedBottomMenuItem;
            }

            set {
                SetProperty(ref selectedBottomMenuItem, value, "SelectedBottomMenuItem");
            }
        }

        /// <summary>
        /// Looks up the shared TableEditorViewModel on every read instead of storing it.
        /// </summary>
        public TableEditorViewModel TableEditorViewModel {
            get {
                return DependencyManager.Find<TableEditorViewModel>();
            }
        }
    }
}
