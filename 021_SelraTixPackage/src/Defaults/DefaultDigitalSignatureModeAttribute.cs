/*
 * Attribute marking one field or property as defaulting to the FilesAndPackage signature mode.
 */
using System;

namespace SelraTix.Package.Defaults
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class DefaultDigitalSignatureModeAttribute : DefaultValueAttribute
    {
        public DefaultDigitalSignatureModeAttribute() : base(DigitalSignatureMode.FilesAndPackage, false) { }
    }
}
