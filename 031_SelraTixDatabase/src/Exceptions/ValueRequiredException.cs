/*
 * Runtime error for a missing required value. It carries only a message.
 */
#region

using SelraTix.Commons;

#endregion

namespace SelraTix.Database.Exceptions
{
    public class ValueRequiredException : AppRuntimeException
    {
        #region Constructors

        public ValueRequiredException(string msg) : base(msg)
        {
        }

        #endregion
    }
}
