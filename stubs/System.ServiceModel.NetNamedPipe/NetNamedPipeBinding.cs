// Stand-in for NetNamedPipeBinding of the System.ServiceModel.NetNamedPipe package, which is not served here
// (WCF's net.pipe transport exists for Windows only). Making the binding says plainly that the transport is not
// available on this machine; it throws there rather than when a channel is built, where WCF's faulted factory
// would hide the reason.
using System.ServiceModel.Channels;

namespace System.ServiceModel
{
    public class NetNamedPipeBinding : Binding
    {
        public NetNamedPipeBinding()
        {
            throw new PlatformNotSupportedException(
                "The WCF named-pipe transport (net.pipe) is not available here: System.ServiceModel.NetNamedPipe is not served and needs Windows.");
        }

        public override string Scheme
        {
            get { return "net.pipe"; }
        }

        public override BindingElementCollection CreateBindingElements()
        {
            throw new PlatformNotSupportedException("The WCF named-pipe transport (net.pipe) is not available here.");
        }
    }
}
