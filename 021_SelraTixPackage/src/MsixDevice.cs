/*
 * Defines one device for a device capability: a required ID and a required list of functions,
 * limited by Max attributes to 512 and 100.
 */
using System.Collections.Generic;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("Defines device that is associated with the device capability.")]
    public class MsixDevice : PackageObject
    {
        [PropertyMetadata("The identifier of the device.")]
        [Required]
        [Max(512)]
        public string Id { get; set; }

        /// <summary>
        /// Required supplies its own error message, so a missing function list is reported as
        /// needing at least one function.
        /// </summary>
        [PropertyMetadata("List of functions for the device.")]
        [Valid]
        [Required(ErrorMessage = "At least one device function is required.")]
        [Max(100)]
        public List<MsixDeviceFunction> Functions { get; set; }
    }
}
