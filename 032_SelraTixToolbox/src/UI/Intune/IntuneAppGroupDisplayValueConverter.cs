/*
 * Turns a collection of IntuneAppGroup into multi-line text with an "Included:" section and an
 * "Excluded:" section, for one-way display.
 */
using Microsoft.UI.Xaml.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SelraTix.Toolbox.UI.Intune
{
    [WinRT.GeneratedBindableCustomProperty]
    internal partial class IntuneAppGroupDisplayValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string culture)
        {
            // A null value or a value of another type shows as "-".
            if (value is not IEnumerable<IntuneAppGroup> groups)
            {
                return "-";
            }

            if (!groups.Any())
            {
                return "-";
            }

            StringBuilder includedSb = new StringBuilder();
            StringBuilder excludedSb = new StringBuilder();

            foreach (IntuneAppGroup group in groups)
            {
                // A group flagged both included and excluded is listed only under Included.
                if (group.IsIncluded)
                {
                    includedSb.AppendLine(group.Group.DisplayName);
                }
                else if (group.IsExcluded)
                {
                    excludedSb.AppendLine(group.Group.DisplayName);
                }
            }

            StringBuilder valueSb = new StringBuilder();

            if (includedSb.Length > 0)
            {
                valueSb.AppendLine("Included:");
                valueSb.Append(includedSb);
            }
            if (excludedSb.Length > 0)
            {
                if (includedSb.Length > 0)
                {
                    // A blank line separates the two sections when both are present.
                    valueSb.AppendLine();
                }
                valueSb.AppendLine("Excluded:");
                valueSb.Append(excludedSb);
            }

            // Trim removes the trailing newline. If the groups are neither included nor excluded,
            // the result is an empty string, not "-".
            return valueSb.ToString().Trim();
        }

        public object ConvertBack(object value, Type targetType, object parameter, string culture)
        {
            // Conversion runs one way only.
            throw new NotSupportedException();
        }
    }
}
