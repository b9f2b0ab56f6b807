/*
 * Carries only a fault type. A parameterless instance has Type 0, which names no member because
 * the members start at 1.
 */
using System.Runtime.Serialization;

namespace SelraTix.Updater.Api
{
    [DataContract]
    public class UpdaterServiceFault
    {
        public UpdaterServiceFault()
        {
        }

        public UpdaterServiceFault(UpdaterServiceFaultType type)
        {
            Type = type;
        }

        [DataMember]
        public UpdaterServiceFaultType Type { get; set; }
    }
}
