/*
 * Formats its message from the old and new code page objects, so values of any type can be passed.
 */
using SelraTix.Commons;

namespace SelraTix.Database.Exceptions
{
    public class CodePageModifiedException : AppRuntimeException
    {
        private const string Msg = "Changing database code page from \"{0}\" to \"{1}\" resulted in error";

        public CodePageModifiedException(object oldCodePage, object newCodePage)
            : base(string.Format(Msg, oldCodePage, newCodePage))
        {
        }
    }
}
