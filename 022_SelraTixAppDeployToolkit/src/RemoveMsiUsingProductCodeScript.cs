/*
 * Base for an upgrade action stored in the 'RemoveMSI_ProductCode' region, holding the product
 * name, version, product code, parameters and continue-on-error flag. It is built either new at a
 * nesting level, with the region name passed to the base, or from an already parsed region
 * fragment. The properties here only store values.
 */
namespace SelraTix.AppDeployToolkit;

public abstract class RemoveMsiUsingProductCodeScript : BaseUpgradeAction, IRemoveMsiUsingProductCodeScript
{
    public static readonly string Region = "RemoveMSI_ProductCode";

    private string? _productName;

    private string? _productVersion;

    private string? _productCode;

    private string? _parameters;

    private bool _continueOnError;

    public RemoveMsiUsingProductCodeScript(int level) : base(Region, level)
    {
    }

    public RemoveMsiUsingProductCodeScript(RegionFragment region) : base(region)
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

    public string? ProductCode
    {
        get => _productCode;
        set => _productCode = value;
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
}
