/*
 * Runtime error raised during cab processing. It carries only a message and no inner exception.
 */
#region

using SelraTix.Commons;

#endregion

namespace SelraTix.Database.Exceptions
{
    public class CabProcessingException : AppRuntimeException
    {
        #region Constructors / Destructors

        public CabProcessingException(string msg) : base(msg)
        {
        }

        #endregion
    }
}
