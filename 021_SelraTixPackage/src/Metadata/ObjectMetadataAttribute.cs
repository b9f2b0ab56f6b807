/*
 * Attribute that stores an optional free-text description, set through either constructor or the
 * settable property.
 */
using System;

namespace SelraTix.Package.Metadata
{
    public class ObjectMetadataAttribute : Attribute
    {
        public ObjectMetadataAttribute()
        {
        }

        public ObjectMetadataAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; set; }
    }
}
