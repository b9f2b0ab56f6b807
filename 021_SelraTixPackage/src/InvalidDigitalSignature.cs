/*
 * A DigitalSignature variant that re-declares SignWith as required and range-checked.
 */
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    internal class InvalidDigitalSignature : DigitalSignature
    {
        [Required, ValidEnumStringRange]
        public override DigitalSignatureSource SignWith { get; set; }
    }
}
