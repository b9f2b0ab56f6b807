using System;
using System.Collections;
using System.Collections.Generic;

namespace SelraTix.Commons;

/// <summary>
/// Natural ("alphanumeric") order: runs of digits compare by their numeric value, other
/// characters one by one ignoring case. So "Pkg 2" sorts before "Pkg 10" and "1.9" before "1.10".
/// Null sorts first; texts that only differ in case or leading zeros fall back to ordinal order.
/// </summary>
public class AlphanumericComparer : IComparer<string>, IComparer
{
    public static readonly AlphanumericComparer Default = new AlphanumericComparer();

    public int Compare(string x, string y)
    {
        if (ReferenceEquals(x, y))
        {
            return 0;
        }
        if (x == null)
        {
            return -1;
        }
        if (y == null)
        {
            return 1;
        }

        int i = 0, j = 0;
        while (i < x.Length && j < y.Length)
        {
            if (char.IsAsciiDigit(x[i]) && char.IsAsciiDigit(y[j]))
            {
                int startX = i, startY = j;
                while (i < x.Length && char.IsAsciiDigit(x[i]))
                {
                    i++;
                }
                while (j < y.Length && char.IsAsciiDigit(y[j]))
                {
                    j++;
                }

                // Without leading zeros, a longer run of digits is the larger number, and runs of
                // equal length compare digit by digit; this works for numbers of any size.
                var numberX = x.AsSpan(startX, i - startX).TrimStart('0');
                var numberY = y.AsSpan(startY, j - startY).TrimStart('0');
                var result = numberX.Length != numberY.Length
                    ? numberX.Length.CompareTo(numberY.Length)
                    : numberX.SequenceCompareTo(numberY);
                if (result != 0)
                {
                    return result;
                }
            }
            else
            {
                var result = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
                if (result != 0)
                {
                    return result;
                }
                i++;
                j++;
            }
        }

        var remainder = (x.Length - i).CompareTo(y.Length - j);
        return remainder != 0 ? remainder : string.CompareOrdinal(x, y);
    }

    /// <summary>
    /// Compares the objects' text, so non-string values sort by their ToString.
    /// </summary>
    public int Compare(object x, object y)
    {
        return Compare(x as string ?? x?.ToString(), y as string ?? y?.ToString());
    }
}
