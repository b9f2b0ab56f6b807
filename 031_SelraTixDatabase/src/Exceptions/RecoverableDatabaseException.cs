/*
 * Database failure that always wraps an inner exception, because its only constructor requires
 * one.
 */
using System;

namespace SelraTix.Database.Exceptions
{
    public class RecoverableDatabaseException : Exception
    {
        #region Constructors

        public RecoverableDatabaseException(string msg, Exception e)
            : base(msg, e)
        {
        }

        #endregion
    }
}
