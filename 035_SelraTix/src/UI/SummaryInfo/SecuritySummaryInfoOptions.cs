namespace SelraTix.UI.SummaryInfo
{
    /// <summary>
    /// Flags of the summary information's Word Count property (the source image type). The flag the
    /// editor reads is 8, "elevated privileges are not required": the package requires
    /// administrator rights while it is clear.
    /// </summary>
    public enum SecuritySummaryInfoOptions
    {
        ShortFileNames = 1,
        Compressed = 2,
        AdministrativeImage = 4,
        ApplicationRequiresUserAdminPrivileges = 8
    }
}
