/*
 * Attribute that stores only a settable name and description.
 */
using System;

namespace SelraTix.Package.Metadata
{
    public class ValidationMetadataAttribute : Attribute
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }
}
