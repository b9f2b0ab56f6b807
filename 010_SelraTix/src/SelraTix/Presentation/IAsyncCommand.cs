namespace SelraTix.Presentation
{
    /// <summary>
    /// The parameterless async command (AsyncCommandDelegate, AsyncAppCommand): an IAsyncCommand whose
    /// parameter is ignored. Written for its callers; it was missing from the code.
    /// </summary>
    public interface IAsyncCommand : IAsyncCommand<object>
    {
    }
}
