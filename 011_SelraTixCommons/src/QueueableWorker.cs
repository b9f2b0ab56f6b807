namespace SelraTix.Commons;

/// <summary>
/// The name callers use for SingleTaskWorker: Execute queues the job after the running one and
/// drops any job still waiting; IsBusy and Wait as there.
/// </summary>
public class QueueableWorker : SingleTaskWorker
{
}
