namespace SelraTix.Database
{
    /// <summary>
    /// Names of standard actions in the sequence tables.
    /// </summary>
    public static class MsiStandardActions
    {
        public const string CostFinalize = "CostFinalize";
    }
}
