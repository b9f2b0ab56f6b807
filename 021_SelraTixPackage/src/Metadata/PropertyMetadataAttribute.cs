/*
 * Attribute that stores a description, a constant string, a type and an ignore flag as plain
 * settable values, with no logic of its own.
 */
using System;

namespace SelraTix.Package.Metadata
{
    public class PropertyMetadataAttribute : Attribute
    {
        public PropertyMetadataAttribute()
        {
        }

        public PropertyMetadataAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; set; }

        public string Const { get; set; }

        public Type JsonType { get; set; }

        public bool Ignore { get; set; }
    }
}
