/*
 * Validation failure exception with internal constructors, so only this assembly can raise it. It
 * can optionally wrap the original exception.
 */
using System;

namespace SelraTix.Database.Exceptions
{
    public class ICEValidationFailedException : Exception
    {
        #region Constructors / Destructors

        internal ICEValidationFailedException(string message)
            : base(message)
        {
        }

        internal ICEValidationFailedException(string message, Exception originalException)
            : base(message, originalException)
        {
        }

        #endregion
    }
}
