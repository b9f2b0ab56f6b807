/*
 * Runtime error for a value that is not supported. It carries only a message.
 */
#region

using SelraTix.Commons;

#endregion

namespace SelraTix.Database.Exceptions
{
    public class UnsupportedValueException : AppRuntimeException
    {
        #region Constructors

        public UnsupportedValueException(string msg) : base(msg)
        {
        }

        #endregion
    }
}
