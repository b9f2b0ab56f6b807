/*
 * Base for an upgrade action stored in the 'RemoveMSI_ProductName' region, holding a product name,
 * parameters and continue-on-error flag. It is built new at a nesting level or from a parsed
 * region, and its properties only store values.
 */
namespace SelraTix.AppDeployToolkit;

public abstract class RemoveMsiUsingProductNameScript : BaseUpgradeAction, IRemoveMsiUsingProductNameScript
{
    public static readonly string Region = "RemoveMSI_ProductName";

    private string? _productName;

    private bool _continueOnError;

    private string? _parameters;

    public RemoveMsiUsingProductNameScript(int level) : base(Region, level)
    {
    }

    public RemoveMsiUsingProductNameScript(RegionFragment region) : base(region)
    {
    }

    public string? ProductName
    {
        get => _productName;
        set => _productName = value;
    }

    public bool ContinueOnError
    {
        get => _continueOnError;
        set => _continueOnError = value;
    }

    public string? Parameters
    {
        get => _parameters;
        set => _parameters = value;
    }
}
