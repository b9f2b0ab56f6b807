namespace SelraTix.Database
{
    /// <summary>
    /// Apply is 0, so it is the value of an unset field.
    /// </summary>
    public enum MsmErrorHandlingAction
    {
        Apply,
        Rollback,

        // The editor (035) names the same choices differently.
        Accept = Apply,
        Continue = Apply,
        Cancel = Rollback
    }
}
