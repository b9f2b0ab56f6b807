using System;
using System.Collections.Generic;

namespace SelraTix.Licensing
{
    /// <summary>
    /// The licence carried by a signed key (MpSingedXml deserializes it with the DataContractSerializer);
    /// only the members the apps and validators read.
    /// </summary>
    public class License
    {
        public LicenseTypes Type { get; set; }

        /// <summary>
        /// Perpetual or subscription, which the About and support dialogs show; Type is what the
        /// validators check.
        /// </summary>
        public LicenseType LicenseType { get; set; }

        public LicenseEdition Edition { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public string? ExpiresInVersion { get; set; }

        public int MajorVersion { get; set; }

        public List<string> Products { get; set; } = new List<string>();

        public string? Email { get; set; }

        public string? Company { get; set; }

        public int LicenseCount { get; set; }
    }
}
