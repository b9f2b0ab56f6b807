/*
 * Holds one validation entry with its type, description, path and url. Each setter goes through
 * SetProperty from NotifyDataErrorInfoSupport, so views bound to these properties can follow
 * changes to any of the four values.
 */
namespace BriroVex.Models;

using SelraTix.Presentation;

public class MsixValidationModel : NotifyDataErrorInfoSupport
{
    private string? type;
    public string? Type
    {
        get
        {
            return type;
        }
        set
        {
            SetProperty(ref type, value);
        }
    }

    private string? description;
    public string? Description
    {
        get
        {
            return description;
        }
        set
        {
            SetProperty(ref description, value);
        }
    }

    private string? path;
    public string? Path
    {
        get
        {
            return path;
        }
        set
        {
            SetProperty(ref path, value);
        }
    }

    private string? url;
    public string? Url
    {
        get
        {
            return url;
        }
        set
        {
            SetProperty(ref url, value);
        }
    }
}
