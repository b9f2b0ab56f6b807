namespace SelraTix.AppDeployToolkit.V3;

/// <summary>
/// Configuration options that exist only for the V3 toolkit.
/// </summary>
public interface IAdtConfig : SelraTix.AppDeployToolkit.IAdtConfig
{
    bool Toast_Disable { get; set; }

    string? Toast_AppName { get; set; }

    /// <summary>
    /// Applies only to Toast. Toast requires 150x150 pixel image as
    /// indicated by Microsoft throughout their documentation
    /// on https://learn.microsoft.com/en-us/
    /// </summary>
    string? Assets_Toast { get; set; }
}
