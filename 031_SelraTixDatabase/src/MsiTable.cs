namespace SelraTix.Database
{
    /// <summary>
    /// Standard table names; ToString() gives the table name.
    /// </summary>
    public enum MsiTable
    {
        Component,
        CustomAction,
        Environment,
        InstallExecuteSequence,
        Registry
    }
}
