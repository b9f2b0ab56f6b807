/*
 * Defines one MSI property as a name, a value and flags for repair and upgrade.
 */
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;
using System.Text.Json.Serialization;

namespace SelraTix.Package
{
    [ObjectMetadata("MSI property definition.")]
    public class MsiProperty : PackageObject
    {
        [Required]
        [PropertyMetadata(Description = "Property name.")]
        public string Name { get; set; }

        /// <summary>
        /// Uses a conditional required attribute instead of Required because, per its description,
        /// the value may be omitted when SaveOnRepair is true.
        /// </summary>
        [PropertyValueRequired]
        [PropertyMetadata(Description = "Property value. Optional when $.saveOnRepair is set as true.")]
        public string Value { get; set; }

        /// <summary>
        /// Nullable, so an omitted flag can be told apart from an explicit false.
        /// </summary>
        [DefaultValue(false)]
        [PropertyMetadata(Description = "Save on repair.")]
        public bool? SaveOnRepair { get; set; }

        /// <summary>
        /// JsonIgnore and Ignore keep this flag out of package JSON and out of the described
        /// fields.
        /// </summary>
        [JsonIgnore]
        [PropertyMetadata(Ignore = true)]
        public bool? SaveOnUpgrade {  get; set; }
    }
}
