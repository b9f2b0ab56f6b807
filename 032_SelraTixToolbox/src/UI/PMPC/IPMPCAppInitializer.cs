namespace SelraTix.Toolbox.UI.PMPC;

/// <summary>
/// Fills a Patch My PC app from its source (a local installer, a PSADT project, the catalog entry).
/// </summary>
internal interface IPMPCAppInitializer
{
    Task InitAsync(PMPCApp app);
}
