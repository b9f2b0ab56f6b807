// Stand-in for the server side of WCF (ServiceHost, ServiceBehaviorAttribute, InstanceContextMode of .NET
// Framework's System.ServiceModel), which no served package provides; ConcurrencyMode comes with Primitives.
// A host can be made, given its endpoints and opened (its state says Opened), so the program goes on; it
// listens nowhere, so no client reaches it here (see NetNamedPipeBinding).
using System.Collections.Generic;
using System.ServiceModel.Channels;

namespace System.ServiceModel
{
    public enum InstanceContextMode
    {
        PerSession = 0,
        PerCall = 1,
        Single = 2
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceBehaviorAttribute : Attribute
    {
        public InstanceContextMode InstanceContextMode { get; set; }

        public ConcurrencyMode ConcurrencyMode { get; set; }
    }

    public class ServiceHost
    {
        private readonly object _singletonInstance;
        private readonly Uri[] _baseAddresses;
        private readonly List<Uri> _endpoints = new List<Uri>();

        public ServiceHost(object singletonInstance, params Uri[] baseAddresses)
        {
            _singletonInstance = singletonInstance ?? throw new ArgumentNullException(nameof(singletonInstance));
            _baseAddresses = baseAddresses;
            State = CommunicationState.Created;
        }

        public CommunicationState State { get; private set; }

        public void AddServiceEndpoint(Type implementedContract, Binding binding, string address)
        {
            if (!implementedContract.IsInstanceOfType(_singletonInstance))
            {
                throw new InvalidOperationException($"The service does not implement {implementedContract.Name}.");
            }

            _endpoints.Add(_baseAddresses.Length > 0 ? new Uri(_baseAddresses[0], address) : new Uri(address));
        }

        public void Open()
        {
            State = CommunicationState.Opened;
        }

        public void Close()
        {
            State = CommunicationState.Closed;
        }

        public void Abort()
        {
            State = CommunicationState.Closed;
        }
    }
}
