/*
 * Base for an upgrade action stored in the 'RemoveEXE_CommandLine' region. It holds the product
 * name and version, uninstall executable path, parameters and continue-on-error flag. It is built
 * either new at a nesting level or from an existing parsed region, and it reads the
 * $uninstallExePath assignment from region text.
 */
using SelraTix.AppDeployToolkit.RegularExpressions;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit;

public abstract class RemoveExeUsingCommandLineScript : BaseUpgradeAction, IRemoveExeUsingCommandLineScript
{
    public const string Region = "RemoveEXE_CommandLine";

    private string? _productName;

    private string? _productVersion;

    private string? _uninstallExePath;

    private string? _parameters;

    private bool _continueOnError;

    public RemoveExeUsingCommandLineScript(int level) : base(Region, level)
    {
    }

    public RemoveExeUsingCommandLineScript(RegionFragment region) : base(region)
    {
    }

    public string? ProductName
    {
        get => _productName;
        set => _productName = value;
    }

    public string? ProductVersion
    {
        get => _productVersion;
        set => _productVersion = value;
    }

    public string? UninstallExePath
    {
        get => _uninstallExePath;
        set => _uninstallExePath = value;
    }

    public string? Parameters
    {
        get => _parameters;
        set => _parameters = value;
    }

    public bool ContinueOnError
    {
        get => _continueOnError;
        set => _continueOnError = value;
    }

    /// <summary>
    /// Captures group 1, the text between the quotes; the greedy match runs to the last double
    /// quote on the line.
    /// </summary>
    protected static readonly RegexGroupParser<string> UninstallExePathParser = new(
        @"\$uninstallExePath\s*=\s*""(.*)""",
        [1]);

    protected static readonly RegexGroupParser<string> UninstallExeAltPathParser = new(
        @"\$uninstallExePath\s*=\s*'(.*)'",
        [1]);

    /// <summary>
    /// Tries the double-quoted form first and falls back to the single-quoted one when that yields
    /// nothing, as for $uninstallExePath = 'setup.exe'.
    /// </summary>
    protected static string? GetUninstallExePath(string fragment)
    {
        var uninstallExePath = UninstallExePathParser.Read(fragment);
        if (uninstallExePath.IsEmpty())
        {
            uninstallExePath = UninstallExeAltPathParser.Read(fragment);
        }

        return uninstallExePath;
    }
}
