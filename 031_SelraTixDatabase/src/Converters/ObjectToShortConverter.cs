/*
 * Normalizes a column value to Int16. A non-empty string is parsed as hex when prefixed with 0x,
 * and otherwise as decimal. A stream or an unparsable string raises ValueConvertionException. An
 * int or long is narrowed with overflow checking, and an empty string becomes null. Anything else
 * passes through unchanged, including a short, null or a value of another type.
 */
#region Using Directives

using System;
using System.Globalization;
using SelraTix.Database.Exceptions;

#endregion

namespace SelraTix.Database.Converters
{
    /// <summary>
    /// The <see cref="IObjectConverter"/> implementation for short objects.
    /// </summary>
    public class ObjectToShortConverter : IObjectConverter
    {
        #region IObjectConverter Members

        /// <summary>
        /// Attempts to convert the specified <see cref="Object"/> to a Int16 object.
        /// </summary>
        /// <param name="value">The object to convert to Int16.</param>
        /// <returns>Value as a Int16.</returns>
        /// <exception cref="ValueConvertionException">If the conversion fails due to unsupported Value.</exception>
        public object Convert(object value)
        {
            if (value is string && !string.IsNullOrEmpty(value as string))
            {
                string stringValue = value as string;
                short ret;
                // The hex parse takes no sign, so "0x7FFF" gives 32767 and "0xFFFF" gives -1. A
                // five-digit hex string such as "0x10000" fails here and again as decimal below,
                // so the method throws.
                if (stringValue.StartsWith("0x") &&
                    short.TryParse(stringValue.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ret))
                {
                    return ret;
                }

                // The decimal parse allows surrounding whitespace and a leading sign, but "40000"
                // fails because it exceeds the Int16 range.
                if (short.TryParse(stringValue, out ret))
                {
                    return ret;
                }

                throw new ValueConvertionException("Failed to convert a value = \"" + (value) + "\" to a 2 byte integer. " +
                                                  "This column only accepts 2 byte integers.");
            }

            if (value is System.IO.Stream)
            {
                throw new ValueConvertionException("Failed to convert a value = \"" + (value) + "\" to a 2 byte integer. " +
                                                  "This column only accepts 2 byte integers.");
            }
          
            // Convert.ToInt16 throws OverflowException outside -32768 to 32767, for example for
            // the int 40000. That exception is rethrown as ValueConvertionException.
            if (value is int || value is long)
            {
                try
                {
                    return System.Convert.ToInt16(value);
                }
                catch (OverflowException)
                {
                    throw new ValueConvertionException("Failed to convert a value = \"" + (value) + "\" to a 2 byte integer. " +
                                                      "This column only accepts 2 byte integers.");
                }
            }
            
            if (value is string && string.IsNullOrEmpty(value as string))
            {
                return null;
            }

            return value;
        }

        #endregion
    }
}
