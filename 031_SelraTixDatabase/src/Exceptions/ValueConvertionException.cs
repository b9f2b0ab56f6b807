/*
 * Raised by the integer converters when a value cannot become the column's numeric type.
 */
#region

using SelraTix.Commons;

#endregion

namespace SelraTix.Database.Exceptions
{
    public class ValueConvertionException : AppRuntimeException
    {
        #region Constructors

        public ValueConvertionException(string msg) : base(msg)
        {
        }

        #endregion
    }
}
