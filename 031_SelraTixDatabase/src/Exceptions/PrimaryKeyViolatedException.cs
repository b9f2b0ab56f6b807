/*
 * Runtime error signalling a primary key violation. It carries a message and no inner exception.
 */
#region

using SelraTix.Commons;

#endregion

namespace SelraTix.Database.Exceptions
{
    public class PrimaryKeyViolatedException : AppRuntimeException
    {
        #region Constructors

        public PrimaryKeyViolatedException(string msg) : base(msg)
        {
        }

        #endregion
    }
}
