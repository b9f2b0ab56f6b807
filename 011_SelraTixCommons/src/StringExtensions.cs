using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SelraTix.Commons;

public static class StringExtensions
{
    /// <summary>
    /// Null counts as empty; whitespace does not. This overload wins over the object and
    /// IEnumerable&lt;char&gt; ones for string receivers.
    /// </summary>
    public static bool IsEmpty(this string str)
    {
        return string.IsNullOrEmpty(str);
    }

    public static bool IsNotEmpty(this string str)
    {
        return !string.IsNullOrEmpty(str);
    }

    /// <summary>
    /// Never throws for out-of-range arguments: the start and length are clipped to the string,
    /// so "abc".SafeSubstring(1, 10) gives "bc" and a start past the end gives "". Null gives "".
    /// </summary>
    public static string SafeSubstring(this string str, int startIndex, int length)
    {
        if (str == null)
        {
            return string.Empty;
        }

        startIndex = Math.Clamp(startIndex, 0, str.Length);
        length = Math.Clamp(length, 0, str.Length - startIndex);
        return str.Substring(startIndex, length);
    }

    /// <summary>
    /// Removes every whitespace character, including line breaks and tabs.
    /// </summary>
    public static string RemoveWhitespace(this string str)
    {
        return str == null ? null : Regex.Replace(str, @"\s+", string.Empty);
    }

    /// <summary>
    /// Lower-cases only the first character, e.g. "MemberNames" gives "memberNames".
    /// </summary>
    public static string ToCamelCase(this string str)
    {
        if (str.IsEmpty())
        {
            return str;
        }

        return char.ToLowerInvariant(str[0]) + str.Substring(1);
    }

    /// <summary>
    /// The extension of the path with its leading dot (e.g. ".ico"), or defaultValue when the path
    /// is empty or has no extension. With withDot false the dot is left out.
    /// </summary>
    public static string GetPathExtensionOrDefault(this string path, string defaultValue, bool withDot = true)
    {
        var extension = path.IsEmpty() ? null : Path.GetExtension(path);
        if (extension.IsEmpty())
        {
            return defaultValue;
        }

        return withDot ? extension : extension.Substring(1);
    }

    public static bool IsInt(this string str)
    {
        return int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out _);
    }

    /// <summary>
    /// True for a whole number, optionally signed, that fits a long (e.g. "255", "-101"); decimals
    /// and empty text are not numeric.
    /// </summary>
    public static bool IsNumeric(this string str)
    {
        return long.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out _);
    }

    /// <summary>
    /// "true"/"false" in any case; anything else, null included, gives false.
    /// </summary>
    public static bool ToBoolean(this string str)
    {
        return bool.TryParse(str?.Trim(), out var result) && result;
    }

    /// <summary>
    /// Decodes hex digits (no separators) as UTF-16LE text, the form of REG_EXPAND_SZ and
    /// REG_MULTI_SZ data in .reg files: "410042000000" gives "AB\0".
    /// </summary>
    public static string FromHexString(this string hex)
    {
        return hex == null ? null : Encoding.Unicode.GetString(Convert.FromHexString(hex));
    }

    /// <summary>
    /// Inverse of FromHexString: the UTF-16LE bytes of the text as lower-case hex digits, so "A\0"
    /// gives "41000000".
    /// </summary>
    public static string ToHexString(this string str)
    {
        return str == null ? null : Convert.ToHexString(Encoding.Unicode.GetBytes(str)).ToLowerInvariant();
    }

    /// <summary>
    /// Drops the first count characters; a string shorter than that becomes "".
    /// </summary>
    public static string RemoveFirst(this string str, int count = 1)
    {
        if (str == null)
        {
            return null;
        }

        return count >= str.Length ? string.Empty : str.Substring(count);
    }

    /// <summary>
    /// Drops the last character; an empty string stays empty.
    /// </summary>
    public static string RemoveLast(this string str)
    {
        if (str.IsEmpty())
        {
            return str;
        }

        return str.Substring(0, str.Length - 1);
    }

    /// <summary>
    /// Removes blank (empty or whitespace-only) lines at the start and the end; the remaining
    /// lines keep their indentation and line breaks, and no line break is left at the end.
    /// </summary>
    public static string TrimEmptyLines(this string str)
    {
        if (str == null)
        {
            return null;
        }

        var lines = str.Split('\n');
        var first = 0;
        var last = lines.Length - 1;
        while (first <= last && string.IsNullOrWhiteSpace(lines[first]))
        {
            first++;
        }
        while (last >= first && string.IsNullOrWhiteSpace(lines[last]))
        {
            last--;
        }

        if (first > last)
        {
            return string.Empty;
        }

        // Inner lines keep their '\r', so "\r\n" breaks come back when joined with '\n'.
        return string.Join("\n", lines, first, last - first + 1).TrimEnd('\r');
    }

    /// <summary>
    /// Replaces %NAME% with the environment variable's value; unknown variables stay as written.
    /// Null gives null.
    /// </summary>
    public static string ExpandEnvVars(this string str)
    {
        return str == null ? null : Environment.ExpandEnvironmentVariables(str);
    }

    /// <summary>
    /// Path.IsPathRooted, extended so that Windows paths ("C:\x", "C:", "\x") count as rooted on
    /// every platform, since the paths handled here come from Windows systems.
    /// </summary>
    public static bool IsPathRooted(this string path)
    {
        if (path.IsEmpty())
        {
            return false;
        }

        return Path.IsPathRooted(path)
               || path[0] == '\\'
               || (path.Length >= 2 && char.IsAsciiLetter(path[0]) && path[1] == ':');
    }

    /// <summary>
    /// Splits the text into pieces of count characters; the last piece holds the remainder, so
    /// "abcde" by 2 gives "ab", "cd", "e".
    /// </summary>
    public static IEnumerable<string> TakeEvery(this string str, int count)
    {
        if (str == null)
        {
            yield break;
        }

        for (var i = 0; i < str.Length; i += count)
        {
            yield return str.Substring(i, Math.Min(count, str.Length - i));
        }
    }
}
