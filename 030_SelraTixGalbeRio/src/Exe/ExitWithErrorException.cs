namespace SelraTix.GalbeRio.Exe;

/// <summary>
/// An Exception thrown by galberio when it encounters an error it can't recover from.
/// </summary>
class ExitWithErrorException : Exception
{
    /// <summary>
    /// An Exception thrown by galberio when it encounters an error it can't recover from.
    /// </summary>
	public ExitWithErrorException() : base() {}
	
    /// <summary>
    /// An Exception thrown by galberio when it encounters an error it can't recover from.
    /// </summary>
	public ExitWithErrorException(String message) : base(message) {}

}
