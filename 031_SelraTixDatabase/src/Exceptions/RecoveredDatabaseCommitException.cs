/*
 * Commit failure that derives from ApplicationException rather than Exception and always requires
 * an inner cause.
 */
using System;

namespace SelraTix.Database.Exceptions
{
    public class RecoveredDatabaseCommitException : ApplicationException
    {
        #region Constructors

        public RecoveredDatabaseCommitException(string msg, Exception e)
            : base(msg, e)
        {
        }

        #endregion
    }
}
