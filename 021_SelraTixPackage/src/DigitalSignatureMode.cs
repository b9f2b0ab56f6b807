/*
 * Defines two named signature modes as EnumString instances, with AllowedValues listing both.
 */
using SelraTix.Commons;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace SelraTix.Package
{
    public class DigitalSignatureMode : EnumString
    {
        public static readonly DigitalSignatureMode Package = new DigitalSignatureMode(nameof(Package));
        public static readonly DigitalSignatureMode FilesAndPackage = new DigitalSignatureMode(nameof(FilesAndPackage));

        public DigitalSignatureMode(string name) : base(name)
        {
        }

        /// <summary>
        /// Kept out of JSON output so the allowed-value list is not written with each mode.
        /// </summary>
        [JsonIgnore]
        public override IReadOnlyCollection<EnumString> Values => AllowedValues;

        /// <summary>
        /// Must stay below Package and FilesAndPackage: static initializers run in textual order,
        /// so moving it up would store nulls.
        /// </summary>
        public static readonly IReadOnlyCollection<DigitalSignatureMode> AllowedValues = new List<DigitalSignatureMode>()
            {Package, FilesAndPackage}.AsReadOnly();
    }
}
