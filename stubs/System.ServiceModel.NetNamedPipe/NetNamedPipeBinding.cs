// Stand-in for NetNamedPipeBinding of the System.ServiceModel.NetNamedPipe package, which is not served here
// (WCF's net.pipe transport exists for Windows only). The binding can be made and given to channel factories;
// no named-pipe service can be reached from this machine, so a client channel fails when it connects with
// EndpointNotFoundException, as it does on Windows when no service listens at the address.
using System.ServiceModel.Channels;

namespace System.ServiceModel
{
    public class NetNamedPipeBinding : Binding
    {
        public override string Scheme
        {
            get { return "net.pipe"; }
        }

        public override BindingElementCollection CreateBindingElements()
        {
            return new BindingElementCollection { new BinaryMessageEncodingBindingElement(), new NamedPipeTransportBindingElement() };
        }

        private sealed class NamedPipeTransportBindingElement : TransportBindingElement
        {
            public override string Scheme
            {
                get { return "net.pipe"; }
            }

            public override BindingElement Clone()
            {
                return new NamedPipeTransportBindingElement();
            }

            public override bool CanBuildChannelFactory<TChannel>(BindingContext context)
            {
                return typeof(TChannel) == typeof(IDuplexSessionChannel);
            }

            public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
            {
                return (IChannelFactory<TChannel>)(object)new NamedPipeChannelFactory(context.Binding);
            }
        }

        private sealed class NamedPipeChannelFactory : ChannelFactoryBase<IDuplexSessionChannel>
        {
            public NamedPipeChannelFactory(IDefaultCommunicationTimeouts timeouts) : base(timeouts)
            {
            }

            protected override IDuplexSessionChannel OnCreateChannel(EndpointAddress address, Uri via)
            {
                return new NamedPipeChannel(this, address, via);
            }

            protected override void OnOpen(TimeSpan timeout)
            {
            }

            protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
            {
                return Threading.Tasks.Task.CompletedTask;
            }

            protected override void OnEndOpen(IAsyncResult result)
            {
            }
        }

        /// <summary>
        /// Opening connects to the pipe, which no service serves here; nothing else is reached before that.
        /// </summary>
        private sealed class NamedPipeChannel : ChannelBase, IDuplexSessionChannel
        {
            public NamedPipeChannel(ChannelManagerBase manager, EndpointAddress address, Uri via) : base(manager)
            {
                RemoteAddress = address;
                Via = via;
            }

            public EndpointAddress RemoteAddress { get; }

            public Uri Via { get; }

            public EndpointAddress LocalAddress => null;

            public IDuplexSession Session => null;

            private EndpointNotFoundException Unreachable() =>
                new EndpointNotFoundException($"There was no endpoint listening at {RemoteAddress.Uri}: no named-pipe service can be reached on this machine.");

            protected override void OnOpen(TimeSpan timeout) => throw Unreachable();

            protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state) => throw Unreachable();

            protected override void OnEndOpen(IAsyncResult result) => throw Unreachable();

            protected override void OnAbort()
            {
            }

            protected override void OnClose(TimeSpan timeout)
            {
            }

            protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state) => Threading.Tasks.Task.CompletedTask;

            protected override void OnEndClose(IAsyncResult result)
            {
            }

            public void Send(Message message) => throw Unreachable();

            public void Send(Message message, TimeSpan timeout) => throw Unreachable();

            public IAsyncResult BeginSend(Message message, AsyncCallback callback, object state) => throw Unreachable();

            public IAsyncResult BeginSend(Message message, TimeSpan timeout, AsyncCallback callback, object state) => throw Unreachable();

            public void EndSend(IAsyncResult result) => throw Unreachable();

            public Message Receive() => throw Unreachable();

            public Message Receive(TimeSpan timeout) => throw Unreachable();

            public IAsyncResult BeginReceive(AsyncCallback callback, object state) => throw Unreachable();

            public IAsyncResult BeginReceive(TimeSpan timeout, AsyncCallback callback, object state) => throw Unreachable();

            public Message EndReceive(IAsyncResult result) => throw Unreachable();

            public bool TryReceive(TimeSpan timeout, out Message message) => throw Unreachable();

            public IAsyncResult BeginTryReceive(TimeSpan timeout, AsyncCallback callback, object state) => throw Unreachable();

            public bool EndTryReceive(IAsyncResult result, out Message message) => throw Unreachable();

            public bool WaitForMessage(TimeSpan timeout) => throw Unreachable();

            public IAsyncResult BeginWaitForMessage(TimeSpan timeout, AsyncCallback callback, object state) => throw Unreachable();

            public bool EndWaitForMessage(IAsyncResult result) => throw Unreachable();
        }
    }
}
