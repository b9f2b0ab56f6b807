using System;
using System.Threading.Tasks;

namespace SelraTix.WinUI.Commons
{
    /// <summary>
    /// Passes progress reported on a worker thread to the UI thread. While one update waits in the
    /// dispatcher queue, newer values only replace the pending value, so a fast reporter does not
    /// flood the queue and the UI always shows the latest value.
    /// </summary>
    public class ProgressDispatcher
    {
        private readonly IUIDispatcher _uiDispatcher;
        private readonly Action<double> _setProgress;
        private readonly object _lock = new();
        private double _pendingProgress;
        private Task? _pendingUpdate;

        public ProgressDispatcher(IUIDispatcher uiDispatcher, Action<double> setProgress)
        {
            _uiDispatcher = uiDispatcher;
            _setProgress = setProgress;
        }

        public Task EnqueueProgressAsync(double progress)
        {
            lock (_lock)
            {
                _pendingProgress = progress;
                if (_pendingUpdate is not null)
                    return _pendingUpdate;

                _pendingUpdate = _uiDispatcher.EnqueueAsync(() =>
                {
                    double value;
                    lock (_lock)
                    {
                        value = _pendingProgress;
                        _pendingUpdate = null;
                    }

                    _setProgress(value);
                });
                return _pendingUpdate;
            }
        }
    }
}
