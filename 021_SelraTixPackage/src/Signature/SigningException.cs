using System;

namespace SelraTix.Signature
{
    /// <summary>
    /// Signing a file failed; the message is signtool's output and is shown to the user as it is.
    /// </summary>
    public class SigningException : Exception
    {
        public SigningException(string message)
            : base(message)
        {
        }

        public SigningException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
