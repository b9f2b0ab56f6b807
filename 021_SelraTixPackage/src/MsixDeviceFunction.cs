/*
 * Declares the type of one device function as a required string capped by Max(100).
 */
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("Defines the function for the device.")]
    public class MsixDeviceFunction : PackageObject
    {
        [PropertyMetadata("The type of function for the device.")]
        [Required]
        [Max(100)]
        public string Type { get; set; }
    }
}
