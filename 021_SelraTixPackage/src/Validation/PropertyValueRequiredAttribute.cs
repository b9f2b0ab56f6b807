/*
 * Requires a value on an MSI property entry unless its SaveOnRepair flag is true, in which case
 * any value passes. Otherwise null, blank strings and empty collections fail.
 */
using SelraTix.Package.Metadata;
using System;
using System.ComponentModel.DataAnnotations;

namespace SelraTix.Package.Validation
{
    [ValidationMetadata(Name = "property value conditionally required", Description = "Specific validator for the <code>$.msi.properties.n.value</code> property. The <code>value</code> property is optional if <code>saveOnRepair</code> is set as <code>true</code>.")]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class PropertyValueRequiredAttribute : RequiredAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The cast means the attribute can only be used on members of MsiProperty; any other
            // instance throws InvalidCastException here.
            if (((MsiProperty)validationContext.ObjectInstance).SaveOnRepair == true)
            {
                return ValidationResult.Success;
            }
            return base.IsValid(value, validationContext);
        }
    }
}
