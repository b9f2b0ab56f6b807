using System;
using System.Globalization;

namespace SelraTix.Commons;

public static class ObjectExtensions
{
    /// <summary>
    /// ToString that never throws on null: null gives "", as does a ToString that returns null.
    /// </summary>
    public static string SafeToString(this object obj)
    {
        return obj == null ? string.Empty : obj.ToString() ?? string.Empty;
    }

    /// <summary>
    /// An object is empty when it is null or its text is "" (an empty string, DBNull); any other
    /// object, e.g. a stream or a model, is not. Strings and collections bind to their own
    /// overloads.
    /// </summary>
    public static bool IsEmpty(this object obj)
    {
        return obj.SafeToString().Length == 0;
    }

    public static bool IsNotEmpty(this object obj)
    {
        return !obj.IsEmpty();
    }

    /// <summary>
    /// Convert.ToInt32 with the invariant culture: null gives 0, a fractional number is rounded to
    /// the nearest (even) value, and text that is not a whole number throws FormatException.
    /// </summary>
    public static int ToInt(this object obj)
    {
        return Convert.ToInt32(obj, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Null, DBNull and text that is not a whole number give null; numbers are converted.
    /// </summary>
    public static int? ToNullableInt(this object obj)
    {
        if (obj == null || obj is DBNull)
        {
            return null;
        }

        if (obj is string str)
        {
            return int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : null;
        }

        return Convert.ToInt32(obj, CultureInfo.InvariantCulture);
    }

    public static long ToLong(this object obj)
    {
        return Convert.ToInt64(obj, CultureInfo.InvariantCulture);
    }

    public static short ToShort(this object obj)
    {
        return Convert.ToInt16(obj, CultureInfo.InvariantCulture);
    }
}
