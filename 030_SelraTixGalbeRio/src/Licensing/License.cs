/*
 * Models the JSON of a decoded license payload. Short JSON names are mapped to readable
 * properties, and Type holds a one-letter code that TypeDisplay turns into a label.
 */
using System;
using System.Text.Json.Serialization;

namespace SelraTix.GalbeRio.Licensing
{
    public class License
    {
        public const string LicenseTypePro = "P";
        public const string LicenseTypeEnterprise = "E";

        [JsonPropertyName("e")]
        public string Email { get; set; }

        [JsonPropertyName("o")]
        public string Org { get; set; }

        [JsonPropertyName("t")]
        public string Type { get; set; }

        /// <summary>
        /// Maps the standard JWT exp claim, which that format defines as seconds since the Unix
        /// epoch.
        /// </summary>
        [JsonPropertyName("exp")]
        public long Exp { get; set; }

        /// <summary>
        /// "P" gives Pro and "E" gives Enterprise. Any other code, including null, throws.
        /// </summary>
        public string TypeDisplay
        {
            get {
                if (Type == LicenseTypePro) {
                    return "Pro";
                }
                if (Type == LicenseTypeEnterprise) {
                    return "Enterprise";
                }
                throw new ArgumentException("Unknown license type");
            }
        }
    }
}
