/*
 * Error for a column that does not exist. It derives directly from Exception and carries a message
 * only.
 */
#region

using System;

#endregion

namespace SelraTix.Database.Exceptions
{
    public class NoSuchColumnException : Exception
    {
        #region Constructors

        public NoSuchColumnException(string msg) : base(msg)
        {
        }

        #endregion
    }
}
