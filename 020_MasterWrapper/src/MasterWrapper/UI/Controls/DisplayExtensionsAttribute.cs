/*
 * Declares an attribute that may be placed only on properties and fields, carrying display name,
 * description, browsability and input-sanitizing settings as plain strings and one flag.
 */
using System;

namespace MasterWrapper.UI.Controls
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    class DisplayExtensionsAttribute :Attribute
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string DescriptionProperty { get; set; }
        public bool Browsable { get; set; }
        public string BrowsableCommand { get; set; }
        public string SanitizeInput { get; set; }
    }
}
