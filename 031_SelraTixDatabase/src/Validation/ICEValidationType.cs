namespace SelraTix.Database.Validation
{
    /// <summary>
    /// Unknown is 0, so it is the value of an unset field.
    /// </summary>
    public enum ICEValidationType
    {
        Unknown,
        Info,
        Warning,
        Error
    }
}
