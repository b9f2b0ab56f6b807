namespace SelraTix.Presentation
{
    /// <summary>
    /// The parameterless async command (AsyncCommandDelegate, AsyncAppCommand): an IAsyncCommand whose
    /// parameter is ignored.
    /// </summary>
    public interface IAsyncCommand : IAsyncCommand<object>
    {
    }
}
