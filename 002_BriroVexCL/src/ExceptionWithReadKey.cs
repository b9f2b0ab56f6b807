namespace BriroVexCL
{
  using System;

  /// <summary>
  /// Exception carrying a message about a failure in the command-line tool.
  /// </summary>
  public class ExceptionWithReadKey : Exception
  {
    /// <summary>
    /// Creates the exception with the given message.
    /// </summary>
    /// <param name="message">Message describing the failure.</param>
    public ExceptionWithReadKey(string message)
      : base(message)
    {
    }
  }
}
