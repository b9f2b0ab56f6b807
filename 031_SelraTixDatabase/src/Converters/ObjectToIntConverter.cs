/*
 * Normalizes a column value to Int32. A non-empty string is parsed as hex when prefixed with 0x,
 * and otherwise as decimal. A stream or an unparsable string raises ValueConvertionException. A
 * short or long is narrowed with overflow checking, and an empty string becomes null. Anything
 * else passes through unchanged, including an int, null or a value of another type.
 */
#region Using Directives

using System;
using System.Globalization;
using SelraTix.Database.Exceptions;

#endregion

namespace SelraTix.Database.Converters
{
    /// <summary>
    /// The <see cref="IObjectConverter"/> implementation for int objects.
    /// </summary>
    public class ObjectToIntConverter : IObjectConverter
    {
        #region IObjectConverter Members

        /// <summary>
        /// Attempts to convert the specified <see cref="Object"/> to an Int32 object.
        /// </summary>
        /// <param name="value">The object to convert to Int32.</param>
        /// <returns>Value as an Int32.</returns>
        /// <exception cref="ValueConvertionException">If the conversion fails due to unsupported Value.</exception>
        public object Convert(object value)
        {
            if (value is string && !string.IsNullOrEmpty(value as string))
            {
                string stringValue = value as string;
                int ret;
                // The hex parse takes no sign, so "0xFF" gives 255 and "0xFFFFFFFF" gives -1. If
                // it fails, as for "0xZZ", the decimal parse below also fails and the method
                // throws.
                if (stringValue.StartsWith("0x") &&
                    int.TryParse(stringValue.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ret))
                {
                    return ret;
                }

                // The decimal parse allows surrounding whitespace and a leading sign, as in " -12
                // ".
                if (int.TryParse(stringValue, out ret))
                {
                    return ret;
                }

                throw new ValueConvertionException("Failed to convert \"" + (value) + "\" value to a numeric data type." +
                                                  "This column only accepts numeric data types.");
            }
            
            if (value is System.IO.Stream)
            {
                throw new ValueConvertionException("Failed to convert \"" + (value) + "\" value to a numeric data type. " +
                                                  "This column only accepts numeric data types.");
            }
            
            // Convert.ToInt32 throws OverflowException outside the Int32 range, for example for
            // the long 3000000000. That exception is rethrown as ValueConvertionException. A short
            // always fits.
            if (value is short || value is long)
            {
                try
                {
                    return System.Convert.ToInt32(value);
                }
                catch (OverflowException)
                {
                    throw new ValueConvertionException("Failed to convert a value = \"" + (value) + "\" to a 4 byte integer. " +
                                                      "This column only accepts 4 byte integers.");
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
