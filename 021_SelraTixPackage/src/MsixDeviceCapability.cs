/*
 * Declares one device capability the MSIX package needs: a name from MsixDeviceCapabilityName and
 * an optional device list marked Valid and capped by Max(1000).
 */
using System.Collections.Generic;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("Defines device capability required by the MSIX package to function properly.")]
    public class MsixDeviceCapability : PackageObject
    {
        /// <summary>
        /// The type offers named instances only, so a device interface class GUID has no listed
        /// instance and would have to come through the type's public constructor.
        /// </summary>
        [PropertyMetadata("The name of the device capability, either specified as a friendly name or a device interface class GUID.")]
        [Required]
        public MsixDeviceCapabilityName Name { get; set; }

        [PropertyMetadata("Declares a function for a device that is associated with the device capability.")]
        [Valid]
        [Max(1000)]
        public List<MsixDevice> Devices { get; set; }
    }
}
