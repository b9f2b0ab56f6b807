/*
 * Runtime error for failures while extracting files. It carries only a message.
 */
#region

using SelraTix.Commons;

#endregion

namespace SelraTix.Database.Exceptions
{
    public class ExtractFilesException : AppRuntimeException
    {
        #region Constructors

        public ExtractFilesException(string msg) : base(msg)
        {
        }

        #endregion
    }
}
