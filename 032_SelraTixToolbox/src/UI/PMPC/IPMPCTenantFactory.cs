namespace SelraTix.Toolbox.UI.PMPC;

/// <summary>
/// Builds the tenant view model of a saved or new Patch My PC account.
/// </summary>
internal interface IPMPCTenantFactory
{
    PMPCTenant Create(PMPCAccountSettings settings);
}
