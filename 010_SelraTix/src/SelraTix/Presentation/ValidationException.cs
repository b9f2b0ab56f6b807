namespace SelraTix.Presentation
{
    using System;

    /// <summary>
    /// Thrown by NotifyDataErrorInfoSupport2.SetProperty when a value fails a validator that does not
    /// allow the source to be updated; the message is the validator's error.
    /// </summary>
    public class ValidationException : Exception
    {
        public ValidationException(string message)
            : base(message)
        {
        }
    }
}
