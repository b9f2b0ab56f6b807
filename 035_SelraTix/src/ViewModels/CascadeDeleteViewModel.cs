/*
 * Builds, on a background worker, a tree of rows that would be deleted along with the chosen rows,
 * lets the user tick which ones go, and returns the ticked rows. Init only attaches the build
 * step, and nothing runs until ShowWindow, ShowModalWindow or WaitInitCompletion starts the
 * worker. When the build finishes it fills Selectables and flips the Initializing and Initialized
 * flags. A manual reset event is set when the build ends or the window closes, which releases
 * WaitInitCompletion. Closing the window while the build runs asks the worker to cancel, which
 * stops the walk early and leaves Selectables unset.
 */
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.Models;
using SelraTix.Presentation;
using SelraTix.TableReferences;
using SelraTix.UI.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace SelraTix.ViewModels
{
    public class CascadeDeleteViewModel : WindowViewModel
    {
        private const string WindowTitleValue = "Cascaded Deletion";
        private const string InfoTextValue = "Please select rows you want to be deleted:";

        private readonly BackgroundWorker _worker;
        /// <summary>
        /// Starts unset. It is set in the worker's finally block and in CloseWindow, so waiters are
        /// released whether the build finishes, is cancelled, throws, or the window closes first.
        /// </summary>
        private readonly ManualResetEvent _initCompletedEvent;
        private readonly IMsiTableRelationshipBuilder _relationshipBuilder;

        private string _infoText;
        private IReadOnlyCollection<CascadeUpdateAndDeleteTreeNode> _selectables;
        private bool _initialized;
        private bool _initializing;
        /// <summary>
        /// Direction of the next SelectRootsOrAll toggle. It is set true after the build because
        /// every node is created selected.
        /// </summary>
        private bool _isAllSelected;
        private bool _isConfirmed;

        public CascadeDeleteViewModel(IMsiTableRelationshipBuilder relationshipBuilder)
        {
            WindowTitle = WindowTitleValue;

            InfoText = InfoTextValue;

            SelectRootsOrAllCommand = new CommandDelegate(SelectRootsOrAll);
            ConfirmCommand = new CommandDelegate(Confirm);
            CancelCommand = new CommandDelegate(Cancel);
            OnWindowClosingCommand = new CommandDelegate(OnClosingWindow);

            _worker = new BackgroundWorker();
            _worker.WorkerSupportsCancellation = true;

            _initCompletedEvent = new ManualResetEvent(false);

            _relationshipBuilder = relationshipBuilder;
        }

        public ICommand SelectRootsOrAllCommand { get; }
        public ICommand ConfirmCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand OnWindowClosingCommand { get; }

        public string InfoText
        {
            get => _infoText;
            set => SetProperty(ref _infoText, value);
        }

        public bool IsConfirmed => _isConfirmed;

        public IReadOnlyCollection<CascadeUpdateAndDeleteTreeNode> Selectables
        {
            get => _selectables;
            set => SetProperty(ref _selectables, value);
        }

        public bool Initialized
        {
            get => _initialized;
            set => SetProperty(ref _initialized, value);
        }
        public bool Initializing
        {
            get => _initializing;
            set => SetProperty(ref _initializing, value);
        }

        public override void ShowWindow()
        {
            _worker.RunWorkerAsync();

            base.ShowWindow();
        }
        public override void ShowModalWindow()
        {
            _worker.RunWorkerAsync();

            base.ShowModalWindow();
        }
        public override void CloseWindow()
        {
            // Setting the event before closing releases any thread blocked in WaitInitCompletion,
            // even if the build has not finished.
            _initCompletedEvent.Set();

            base.CloseWindow();
        }
        public override void HideWindow()
        {
            throw new NotSupportedException("Cascade delete window cannot be hidden");
        }

        /// <summary>
        /// Only subscribes the work handler. rowsToDelete is enumerated later, on the worker
        /// thread, once the worker is started.
        /// </summary>
        public void Init(IEnumerable<MsiDataRow> rowsToDelete)
        {
            Initializing = true;

            _worker.DoWork += (object o, DoWorkEventArgs a) =>
            {
                try
                {
                    var roots = new List<CascadeUpdateAndDeleteTreeNode>();

                    var msiTables = MsiDatabaseManager.GetDatabase().Tables;

                    foreach (var rowToDelete in rowsToDelete)
                    {
                        // Depth-first walk per chosen row using an explicit stack. Each node holds
                        // one TrackedReference, and its ReferencedRow is what gets expanded.
                        var stack = new Stack<CascadeUpdateAndDeleteTreeNode>();

                        var root = new CascadeUpdateAndDeleteTreeNode();
                        root.AddItem(new TrackedReference { ReferencedRow = rowToDelete });
                        root.IsSelected = true;
                        root.IsRoot = true;

                        stack.Push(root);
                        roots.Add(root);

                        while (stack.Any())
                        {
                            if (_worker.CancellationPending)
                            {
                                a.Cancel = true;
                                return;
                            }

                            var node = stack.Pop();
                            // Drops references flagged IgnoreCascade and those whose predefined
                            // reference says to ignore cascade delete. A null PredefinedReference
                            // passes, since null is not an IgnoreCascadeDeleteAction.
                            var ownedColumnTableReferences = _relationshipBuilder.BuildOwnedReferences(node.Items.First().ReferencedRow)
                                .Where(r => !r.IgnoreCascade)
                                .Where(r => r.PredefinedReference?.CascadeDeleteAction is not IgnoreCascadeDeleteAction)
                                .ToList();

                            foreach (var ownedColumnTableReference in ownedColumnTableReferences)
                            {
                                var childNode = new CascadeUpdateAndDeleteTreeNode();

                                childNode.AddItem(ownedColumnTableReference);
                                childNode.IsSelected = true;

                                // Walks up the tree from the current node, and a match with any
                                // node's row skips the child so reference cycles cannot loop
                                // forever. For example, if row A owns B and B owns A, expanding B
                                // finds A at the root and does not add it again.
                                var isRecursive = false;
                                node.WalkTreeUpWithAction(parentNode =>
                                {
                                    if (!isRecursive)
                                    {
                                        isRecursive = parentNode != null && parentNode.Items.First().ReferencedRow.Equals(ownedColumnTableReference.ReferencedRow);
                                    }
                                });

                                if (!isRecursive)
                                {
                                    node.AddChildNode(childNode);
                                    stack.Push(childNode);
                                }
                            }
                        }
                    }

                    // Every node was created selected, so the toggle state starts at "all".
                    _isAllSelected = true;

                    // Assigned on the worker thread, so the property change notifications are
                    // raised there too.
                    Selectables = roots.AsReadOnly();
                    Initializing = false;
                    Initialized = true;
                }
                finally
                {
                    _initCompletedEvent.Set();
                }
            };
        }

        /// <summary>
        /// Flattens each root's tree, keeps selected nodes, and returns each row once. A row
        /// reached along several paths is therefore listed a single time.
        /// </summary>
        public IEnumerable<MsiDataRow> GetSelectedRowsForDeletion()
        {
            return Selectables
                .SelectMany(x => x.GetFlat())
                .Where(x => x.IsSelected)
                .SelectMany(x => x.Items)
                .Select(item => item.ReferencedRow)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Starts the build and blocks the caller until the event is set, so the result can be used
        /// without showing the window.
        /// </summary>
        public void WaitInitCompletion()
        {
            _worker.RunWorkerAsync();
            _initCompletedEvent.WaitOne();
        }

        private void Confirm()
        {
            // IsConfirmed reads this after the window closes to tell Confirm from Cancel.
            _isConfirmed = true;

            CloseWindow();
        }
        private void Cancel()
        {
            CloseWindow();
        }

        /// <summary>
        /// Sets every descendant of each root to the new state and leaves the roots themselves
        /// unchanged. Right after the build _isAllSelected is true, so the first call makes it
        /// false and unticks all non-root nodes.
        /// </summary>
        private void SelectRootsOrAll()
        {
            _isAllSelected = !_isAllSelected;

            IEnumerable<TreeViewNode<TrackedReference>> rootChildren = Selectables
                .Where(x => x.IsRoot)
                .SelectMany(x => x.Children)
                .ToList();

            foreach (var child in rootChildren)
            {
                child.WalkTreeDownWithAction(child =>
                {
                    child.IsSelected = _isAllSelected;
                });
            }
        }

        /// <summary>
        /// Only requests cancellation. The loop checks CancellationPending once per popped node, so
        /// the build stops at the next node.
        /// </summary>
        private void OnClosingWindow()
        {
            if (_worker == null)
            {
                return;
            }

            if(_worker.IsBusy == true)
            {
                _worker.CancelAsync();
            }
        }
    }
}
