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
        Error,

        // The editor (035) uses the evaluation message type names.
        ICE_INFO = Info,
        ICE_WARNING = Warning,
        ICE_ERROR = Error
    }
}
