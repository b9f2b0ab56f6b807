/*
 * Root package object. The output types select which formats are built, while the Msi and Msix
 * sections hold format-specific details that override the shared BasePackage fields. ValidPackage
 * adds a whole-object rule on top of the per-property attributes.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ValidPackage]
    [ObjectMetadata("Common package-level details. Properties in " +
        "this section will be automatically inherited by all " +
        "specific packages.")]
    public class Package : BasePackage
    {
        /// <summary>
        /// Order -2 makes OutputTypes serialize ahead of any property left at the default order of
        /// 0.
        /// </summary>
        [JsonPropertyOrder(-2)]
        [PropertyMetadata("Package output types.")]
        [Required(ErrorMessage = "At least one output type is required.")]
        [ValidEnumStringRange]
        public IList<OutputType>? OutputTypes { get; set; }

        [PropertyMetadata("MSI package-specific details and common value " +
            "overrides.")]
        [Valid]
        public MsiPackage? Msi { get; set; }

        [PropertyMetadata("MSIX package-specific details and common value " +
            "overrides.")]
        [Valid]
        public MsixPackage? Msix { get; set; }
    }
}
