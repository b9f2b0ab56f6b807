using System;
using System.Threading;

namespace SelraTix.Commons;

/// <summary>
/// Carries the progress of a long-running job (processed out of total, a message and its
/// severity) to the callback given to the constructor, which runs on every change.
/// </summary>
public class ProgressCallback
{
    public enum MessageSeverity
    {
        LOW,
        NORMAL,
        Debug,
        Info,
        Warning,
        Error
    }

    private readonly Action<ProgressCallback> _callback;
    private readonly MessageSeverity _minimumSeverity;
    private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
    private long _processed;
    private long _total;

    /// <summary>
    /// Messages less severe than minimumSeverity are not passed on.
    /// </summary>
    public ProgressCallback(Action<ProgressCallback> callback, MessageSeverity minimumSeverity = MessageSeverity.LOW)
    {
        _callback = callback;
        _minimumSeverity = minimumSeverity;
    }

    /// <summary>
    /// A callback that reports to nobody, for callers that need one.
    /// </summary>
    public static ProgressCallback Empty => new ProgressCallback(_ => { });

    public long Processed => Interlocked.Read(ref _processed);

    public long Total => Interlocked.Read(ref _total);

    /// <summary>
    /// Processed out of total, from 0 to 1; 0 while the total is unknown.
    /// </summary>
    public virtual double Progress
    {
        get
        {
            var total = Total;
            return total <= 0 ? 0 : Math.Min(1d, (double)Processed / total);
        }
    }

    public string Message { get; private set; } = string.Empty;

    public MessageSeverity Severity { get; private set; } = MessageSeverity.Info;

    public bool IsIndeterminate { get; private set; }

    public CancellationToken CancellationToken => _cancellationTokenSource.Token;

    public void SetProcessed(long processed)
    {
        Interlocked.Exchange(ref _processed, processed);
        Notify();
    }

    public void AddProcessed(long processed = 1)
    {
        Interlocked.Add(ref _processed, processed);
        Notify();
    }

    public void AddTotal(long total)
    {
        Interlocked.Add(ref _total, total);
        Notify();
    }

    /// <summary>
    /// Starts counting again from nothing processed out of nothing.
    /// </summary>
    public void Reset()
    {
        Interlocked.Exchange(ref _processed, 0);
        Interlocked.Exchange(ref _total, 0);
        Notify();
    }

    /// <summary>
    /// Marks all of the total as processed.
    /// </summary>
    public void Complete()
    {
        Interlocked.Exchange(ref _processed, Total);
        Notify();
    }

    public void AsIndeterminate(bool indeterminate)
    {
        IsIndeterminate = indeterminate;
        Notify();
    }

    public void SetMessage(string message)
    {
        SetMessage(message, MessageSeverity.Info);
    }

    public void SetWarning(string message)
    {
        SetMessage(message, MessageSeverity.Warning);
    }

    public void SetError(string message)
    {
        SetMessage(message, MessageSeverity.Error);
    }

    /// <summary>
    /// Requests cancellation through CancellationToken and reports the message.
    /// </summary>
    public void Cancel(string message)
    {
        _cancellationTokenSource.Cancel();
        SetMessage(message);
    }

    private void SetMessage(string message, MessageSeverity severity)
    {
        if (severity < _minimumSeverity)
        {
            return;
        }

        Message = message;
        Severity = severity;
        Notify();
    }

    private void Notify()
    {
        _callback?.Invoke(this);
    }
}
