/*
 * One key-value entry of an INI section, with the MSI action that writes it. Key, Value and Action
 * are required. Action starts as CreateOrUpdate and also carries a default attribute.
 */
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;
using System;
using System.Text.Json.Serialization;

namespace SelraTix.Package
{
    [Metadata.ObjectMetadata("MSI INI file key-value pair definition.")]
    public class MsiIniFileValue : PackageObject
    {
        [Required]
        [Metadata.PropertyMetadata(Description = "INI file entry key.")]
        public string Key { get; set; }

        [Required]
        [Metadata.PropertyMetadata(Description = "INI file entry value.")]
        public string Value { get; set; }

        /// <summary>
        /// Hidden from JSON and from metadata, so it can only be set from code.
        /// </summary>
        [JsonIgnore]
        [PropertyMetadata(Ignore = true)]
        public bool UseRawValue { get; set; }

        /// <summary>
        /// The initializer already sets CreateOrUpdate, so a new entry passes Required unless it is
        /// explicitly cleared.
        /// </summary>
        [Required]
        [ValidEnumStringRange]
        [DefaultMsiIniFileValueAction]
        [Metadata.PropertyMetadata(Description = "INI file entry MSI actions.")]
        public MsiIniFileValueAction Action { get; set; } = MsiIniFileValueAction.CreateOrUpdate;
    }
}
