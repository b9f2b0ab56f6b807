using MasterWrapper.UI.PowerShell;
using Xunit;

namespace SelraTix.Tests.MasterWrapper;

/// <summary>
/// The script editor's serial scheduler, which forwards the editor's messages to the PowerShell language server.
/// </summary>
public class SyncBackgroundTaskSchedulerTests
{
    [Fact]
    public void Stop_ReturnsOnlyAfterTheQueuedMessagesWereSent()
    {
        var scheduler = new SyncBackgroundTaskScheduler();
        var sent = new List<string>();
        foreach (var message in new[] { "initialize", "textDocument/didOpen" })
        {
            scheduler.Schedule(async () =>
            {
                await Task.Delay(50);
                lock (sent) sent.Add(message);
            });
        }

        scheduler.Stop();

        Assert.Equal(new[] { "initialize", "textDocument/didOpen" }, sent);
    }

    [Fact]
    public void AFailedMessage_DoesNotStopTheMessagesAfterIt()
    {
        var scheduler = new SyncBackgroundTaskScheduler();
        var sent = new List<string>();
        scheduler.Schedule(async () =>
        {
            await Task.Yield();
            throw new IOException("Pipe is broken.");
        });
        scheduler.Schedule(() =>
        {
            lock (sent) sent.Add("textDocument/didChange");
            return Task.CompletedTask;
        });

        scheduler.Stop();

        Assert.Equal(new[] { "textDocument/didChange" }, sent);
    }
}
