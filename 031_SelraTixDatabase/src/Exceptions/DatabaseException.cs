/*
 * General database error deriving directly from Exception, with an optional inner exception that
 * preserves the underlying cause.
 */
#region

using System;

#endregion

namespace SelraTix.Database.Exceptions
{
    public class DatabaseException : Exception
    {
        #region Constructors

        public DatabaseException(string msg)
            : base(msg)
        {
        }


        public DatabaseException(string msg, Exception e)
            : base(msg, e)
        {
        }

        #endregion
    }
}
