/*
 * Data-annotation check that accepts non-string, null or empty values and otherwise requires an
 * absolute http or https URI.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MasterWrapper.UI.Validations;

internal class ValidUrlAttribute : ValidationAttribute
{
    public override bool IsValid(object value)
    {
        if (value is not string s) return true;
        if (string.IsNullOrEmpty(s)) return true;
        if (!Uri.TryCreate(s, UriKind.Absolute, out Uri? uri)) return false;
        if (uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeHttp) return false;
        return true;
    }
}
