/*
 * Drives one update from the client side over local named pipes. It first asks the scheduler
 * service to start an update and receives a session id. It then keeps trying to open a duplex
 * channel to the updater service, so that progress reports reach the given callback. Connection
 * failures are retried for ten seconds; after that, the session's updater log decides between a
 * fault and a normal return.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using SelraTix.Updater.Api.Config;

namespace SelraTix.Updater.Api
{
    public class UpdaterClient : IUpdaterClient
    {
        private readonly string _id;
        private readonly NetNamedPipeBinding _binding;

        public UpdaterClient(UpdaterConfig config)
        {
            _id = config.App.Id;
            // Both timeouts are set to the maximum so that WCF's default send and receive limits
            // do not end a long update session on an open channel.
            _binding = new NetNamedPipeBinding
            {
                SendTimeout = TimeSpan.MaxValue,
                ReceiveTimeout = TimeSpan.MaxValue,
            };
        }

        public async Task Update(IUpdateProgress progress)
        {
            var schedulerServiceUri = new Uri("net.pipe://localhost/" + _id + "-Scheduler");
            string updateSessionId;
            using (var factory = new ChannelFactory<IScheduler>(_binding, new EndpointAddress(schedulerServiceUri)))
            {
                var client = factory.CreateChannel();
                updateSessionId = client.StartUpdate();
            }

            var serviceUri = new Uri("net.pipe://localhost/" + _id + "-Updater");

            var monitorConnectionTimer = Stopwatch.StartNew();
            while (true)
            {
                // A new factory is made for each attempt because an aborted one cannot be opened
                // again.
                var updaterChannelFactory =
                    new DuplexChannelFactory<IUpdater>(new InstanceContext(progress), _binding, new EndpointAddress(serviceUri));
                
                var updaterClient = updaterChannelFactory.CreateChannel();
                try
                {
                    await updaterClient.Connect();
                    updaterChannelFactory.Close();
                    return;
                }
                catch (FaultException<UpdaterServiceFault>)
                {
                    updaterChannelFactory.Abort();
                    throw;
                }
                catch (CommunicationException communicationException)
                {
                    updaterChannelFactory.Abort();
                    // Retries every 500 ms while less than 10 seconds have passed since the first
                    // attempt. An UpdaterServiceFault ends the loop without a retry.
                    if (monitorConnectionTimer.Elapsed <= TimeSpan.FromSeconds(10))
                    {
                        await Task.Delay(500);
                        continue;
                    }
                    
                    // Past the deadline, the log for this session decides the outcome. No log
                    // gives CommunicationWithUpdaterFailed, and a logged fault is rethrown. A
                    // logged success falls through to the break and returns normally.
                    var updaterResult = UpdaterResult.ReadFromLog(updateSessionId);
                    if (updaterResult == null)
                    {
                        throw new FaultException<UpdaterServiceFault>(
                            new UpdaterServiceFault(UpdaterServiceFaultType.CommunicationWithUpdaterFailed),
                            "Communication with updater failed. Exception: " + communicationException.GetType().Name + " | Message: " +
                            communicationException.Message);
                    }

                    if (updaterResult.Fault != null)
                    {
                        throw new FaultException<UpdaterServiceFault>(
                            updaterResult.Fault,
                            "Update failed.");
                    }
                }
                
                break;
            }
        }
    }
}
