/*
 * Shows progress for a background action. The view model builds a ProgressCallback whose update
 * delegate raises a ProgressCallback change notification on the app window's dispatcher queue, so
 * bindings refresh on the UI thread. Run starts the action once on the thread pool, and the Cancel
 * command signals that same callback.
 */
using CommunityToolkit.WinUI;
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace MasterWrapper.UI.Progress
{
    public sealed partial class ProgressDialog : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressDialog"/> class.
        /// </summary>
        public ProgressDialog()
        {
            InitializeComponent();
        }
    }

    internal partial class ProgressDialogViewModel : ObservableObject, IProgressDialog
    {
        private readonly System.Action<ProgressCallback> _backgroundAction;
        private Task? _backgroundTask;
        private readonly ProgressCallback _progressCallback;

        /// <summary>
        /// The callback starts as indeterminate with info severity; the action is only stored here
        /// and does not start until Run is called.
        /// </summary>
        internal ProgressDialogViewModel(System.Action<ProgressCallback> backgroundAction)
        {
            _backgroundAction = backgroundAction;
            _progressCallback = new(pc => App.Window.DispatcherQueue.EnqueueAsync(() => OnPropertyChanged(nameof(ProgressCallback)), DispatcherQueuePriority.Normal), ProgressCallback.MessageSeverity.Info);
            _progressCallback.AsIndeterminate(true);
            _cancelButtonText = "Cancel";
        }

        public ProgressCallback ProgressCallback => _progressCallback;

        public Task Run()
        {
            lock (this)
            {
                // The lock with ??= makes concurrent or repeated calls share one task; passing the
                // callback's token means a cancel before the task starts keeps the action from
                // running.
                _backgroundTask ??= Task.Run(() => _backgroundAction(_progressCallback), _progressCallback.CancellationToken);
                return _backgroundTask;
            }
        }

        [RelayCommand]
        private void Cancel()
        {
            // Exposed as CancelCommand by the toolkit's generator; it signals the shared callback
            // rather than stopping the task directly.
            ProgressCallback.Cancel("Cancelling...");
        }

        /// <summary>
        /// Generates the bindable CancelButtonText property; the constructor sets it, so the
        /// non-null annotation holds.
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private string? _cancelButtonText;
    }
}
