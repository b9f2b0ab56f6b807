/*
 * Shows tracked references as selectable root nodes in a window and builds those nodes on a
 * BackgroundWorker. Init must be called before ShowWindow, ShowModalWindow or WaitInitCompletion,
 * because those start the worker, and the worker runs the handler that Init attaches. The
 * ManualResetEvent is set when that work finishes or when the window closes, which releases
 * WaitInitCompletion. After the window closes, callers read IsConfirmed and GetSelected.
 */
using SelraTix.Commons.Events;
using SelraTix.Commons;
using SelraTix.Events;
using SelraTix.Logging;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.TableReferences;
using SelraTix.UI.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;


namespace SelraTix.ViewModels {
    public class CascadeUpdateViewModel : WindowViewModel {

        private const string WindowTitleValue = "Cascaded Update";
        private const string InfoTextValue = "Please select rows you want to be updated:";
        private readonly BackgroundWorker _worker;
        /// <summary>
        /// Starts unset, so WaitInitCompletion blocks until the worker handler ends or CloseWindow
        /// runs.
        /// </summary>
        private readonly ManualResetEvent _initCompletedEvent;

        private string _infoText;
        private IReadOnlyCollection<CascadeUpdateAndDeleteTreeNode> _selectables;
        private bool _initialized;
        private bool _initializing;
        /// <summary>
        /// Tracks the state that SelectRootsOrAll toggles; the worker sets it to true because every
        /// root starts selected.
        /// </summary>
        private bool _isAllSelected;
        /// <summary>
        /// Only Confirm sets this, so Cancel or closing the window leaves it false.
        /// </summary>
        private bool _confirmed;

        public CascadeUpdateViewModel() {
            WindowTitle = WindowTitleValue;
            InfoText = InfoTextValue;
            SelectRootsOrAllCommand = new CommandDelegate(SelectRootsOrAll);
            ConfirmCommand = new CommandDelegate(Confirm);
            CancelCommand = new CommandDelegate(Cancel);
            OnWindowClosingCommand = new CommandDelegate(OnClosingWindow);
            _worker = new BackgroundWorker();
            _worker.WorkerSupportsCancellation = true;
            _initCompletedEvent = new ManualResetEvent(false);
        }


        public ICommand SelectRootsOrAllCommand {
            get;
        }

        public ICommand ConfirmCommand {
            get;
        }

        public ICommand CancelCommand {
            get;
        }

        public ICommand OnWindowClosingCommand {
            get;
        }

        public string InfoText {
            get {
                return _infoText;
            }

            set {
                SetProperty(ref _infoText, value, "InfoText");
            }
        }

        public bool IsConfirmed {
            get {
                return _confirmed;
            }
        }

        public IReadOnlyCollection<CascadeUpdateAndDeleteTreeNode> Selectables {
            get {
                return _selectables;
            }

            set {
                SetProperty(ref _selectables, value, "Selectables");
            }
        }

        public bool Initialized {
            get {
                return _initialized;
            }

            set {
                SetProperty(ref _initialized, value, "Initialized");
            }
        }

        public bool Initializing {
            get {
                return _initializing;
            }

            set {
                SetProperty(ref _initializing, value, "Initializing");
            }
        }

        /// <summary>
        /// Requires Selectables to be set. Flattens every node tree, keeps the selected nodes and
        /// gathers all of their items into one list.
        /// </summary>
        public List<TrackedReference> GetSelected() {
            return (from x in Selectables.SelectMany(x => x.GetFlat()).Where(x => x.IsSelected).SelectMany(x => x.Items) select x).ToList();
        }

        public override void ShowWindow() {
            // The worker starts before the window opens, so the nodes are built while the window
            // shows its Initializing state.
            _worker.RunWorkerAsync();
            base.ShowWindow();
        }

        public override void ShowModalWindow() {
            _worker.RunWorkerAsync();
            base.ShowModalWindow();
        }

        /// <summary>
        /// Setting the event first keeps a caller of WaitInitCompletion from blocking forever when
        /// the window closes before the worker finishes.
        /// </summary>
        public override void CloseWindow() {
            _initCompletedEvent.Set();
            base.CloseWindow();
        }

        /// <summary>
        /// Starts the worker and blocks the calling thread until the nodes are built. A
        /// BackgroundWorker that is still busy throws if it is started again.
        /// </summary>
        public void WaitInitCompletion() {
            _worker.RunWorkerAsync();
            _initCompletedEvent.WaitOne();
        }

        #region Init

        /// <summary>
        /// Each call attaches one more DoWork handler. The handler runs on the worker thread and
        /// sets Selectables and the flags from there.
        /// </summary>
        public void Init(List<TrackedReference> trackedReferences) {
            Initializing = true;
            _worker.DoWork += ((object o, DoWorkEventArgs a) => {
                try {                    
                    var list = new List<CascadeUpdateAndDeleteTreeNode>();

                    // Cancellation is checked only once, before any node is built.
                    if (_worker.CancellationPending) {
                        a.Cancel = true;
                        return;
                    }

                    foreach (TrackedReference reference in trackedReferences) {
                        var node = new CascadeUpdateAndDeleteTreeNode();
                        node.AddItem(reference);
                        node.IsSelected = true;
                        node.IsRoot = true;
                        list.Add(node);
                    }

                    _isAllSelected = true;
                    Selectables = list.AsReadOnly();
                    Initializing = false;
                    Initialized = true;
                }
                finally {
                    // Runs even if building fails, so waiting threads are always released.
                    _initCompletedEvent.Set();
                }                
            });
        }

        #endregion


        #region Commands

        private void Confirm() {
            _confirmed = true;
            CloseWindow();
        }

        private void Cancel() {
            CloseWindow();
        }

        /// <summary>
        /// Flips only the root nodes' IsSelected. The first call after Init deselects all of them,
        /// because the worker set _isAllSelected to true.
        /// </summary>
        private void SelectRootsOrAll() {
            _isAllSelected = !_isAllSelected;

            foreach (CascadeUpdateAndDeleteTreeNode node in Selectables) {
                node.IsSelected = _isAllSelected;
            }
        }
        #endregion

        /// <summary>
        /// Only asks for cancellation; the worker notices it only if it has not yet passed its
        /// single check.
        /// </summary>
        private void OnClosingWindow() {
            if (_worker != null && _worker.IsBusy) {
                _worker.CancelAsync();
            }
        }
    }
}
