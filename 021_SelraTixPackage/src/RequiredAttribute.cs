/*
 * Replaces the standard data-annotation required check under the same name. It adds a validation
 * metadata name and a fixed error message, and may be applied once per field or property.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SelraTix.Package
{
    [ValidationMetadata(Name = "required")]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class RequiredAttribute : System.ComponentModel.DataAnnotations.RequiredAttribute
    {
        public RequiredAttribute()
        {
            // The message is set in the constructor, so every use shares it unless ErrorMessage is
            // given as a named argument, which is applied after construction.
            base.ErrorMessage = "Field is required.";
        }
    }
}
