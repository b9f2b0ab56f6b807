/*
 * Orders values for sorting: if either side is a DateTime, both go to the default comparer;
 * otherwise their text goes to the shared alphanumeric comparer, with null counting as empty text.
 */
using SelraTix.Commons;
using System;
using System.Collections;

namespace SelraTix.WinUI.Commons.Helpers
{
    public class AlphanumericDateTimeComparer : IComparer
    {
        private static readonly AlphanumericComparer AlphanumericComparer = new();
        public static readonly AlphanumericDateTimeComparer Default = new();

        public int Compare(object x, object y)
        {
            if (x is DateTime || y is DateTime)
                return Comparer.Default.Compare(x, y);
            else
                return AlphanumericComparer.Compare(x?.ToString() ?? string.Empty, y?.ToString() ?? string.Empty);

        }
    }
}
