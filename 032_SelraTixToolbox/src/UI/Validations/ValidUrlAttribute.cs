using System.ComponentModel.DataAnnotations;

namespace SelraTix.Toolbox.UI.Validations;

internal class ValidUrlAttribute : ValidationAttribute
{
    /// <summary>
    /// Non-strings and empty strings count as valid; pair with a required check if a value must be
    /// present.
    /// </summary>
    public override bool IsValid(object? value)
    {
        if (value is not string url)
        {
            return true;
        }

        if (string.IsNullOrEmpty(url))
        {
            return true;
        }

        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
        {
            return false;
        }

        if (uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeHttp)
        {
            return false;
        }

        return true;
    }
}
