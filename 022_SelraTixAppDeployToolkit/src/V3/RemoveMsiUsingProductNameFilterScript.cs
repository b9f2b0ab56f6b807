namespace SelraTix.AppDeployToolkit.V3;

/// <summary>
/// This represents a filter entry for a $filterApplication assignment on the Remove-MSIApplications command.
/// </summary>
public class RemoveMsiUsingProductNameFilterScript
{
    /// <summary>
    /// Names must match the PowerShell property names exactly, because they are written into the
    /// filter array with ToString and read back with Enum.TryParse.
    /// </summary>
    public enum RemoveMsiUsingProductNameFilterProperty
    {
        DisplayName,
        DisplayVersion,
        InstallDate,
        InstallLocation,
        InstallSource,
        Is64BitApplication,
        ProductCode,
        Publisher,
        UninstallString
    }

    /// <summary>
    /// Names are written as the third element of each filter entry and parsed back by name, so
    /// renaming a member breaks reading existing scripts.
    /// </summary>
    public enum RemoveMsiUsingProductNameFilterMatchType
    {
        Contains,
        Exact,
        RegEx,
        WildCard
    }

    #region Fields
    /// <summary>
    /// Nullable so that an entry whose property or match type could not be parsed reads back as
    /// null instead of a default member.
    /// </summary>
    private RemoveMsiUsingProductNameFilterProperty? _property;
    private RemoveMsiUsingProductNameFilterMatchType? _matchType;
    private string _value;
    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the filter property.
    /// </summary>
    public RemoveMsiUsingProductNameFilterProperty? Property
    {
        get { return _property; }
        set { _property = value; }
    }

    /// <summary>
    /// Gets or sets the filter match type.
    /// </summary>
    public RemoveMsiUsingProductNameFilterMatchType? MatchType
    {
        get { return _matchType; }
        set { _matchType = value; }
    }

    /// <summary>
    /// Gets or sets the filter value.
    /// </summary>
    public string Value
    {
        get { return _value; }
        set { _value = value; }
    }
    #endregion
}
