/*
 * Database failure marked as unrecoverable. It is built either from a message alone or from a
 * message plus the underlying exception.
 */
using System;

namespace SelraTix.Database.Exceptions
{
    public class UnrecoverableDatabaseException : Exception
    {
        #region Constructors

        public UnrecoverableDatabaseException(string msg) : base(msg)
        {
        }


        public UnrecoverableDatabaseException(string msg, Exception e)
            : base(msg, e)
        {
        }

        #endregion
    }
}
