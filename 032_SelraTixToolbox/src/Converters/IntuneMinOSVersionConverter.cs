/*
 * Expands Intune minimum OS version codes such as 1607 or 22H2 into labelled Windows release names
 * for display, while unrecognised strings and non-string values pass through ToString; conversion
 * back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SelraTix.Toolbox.Converters
{
    internal class IntuneMinOSVersionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as cast yields null for anything that is not a string, which sends it to the
            // fallback arm.
            string version = value as string;
            // Switching on the null test lets every arm carry its own when guard; the comparisons
            // are exact and case-sensitive, so 21h2 matches no arm and is shown unchanged.
            return (version != null) switch
            {
                true when version == "1607" => "Windows 10 1607",
                true when version == "1703" => "Windows 10 1703",
                true when version == "1709" => "Windows 10 1709",
                true when version == "1803" => "Windows 10 1803",
                true when version == "1809" => "Windows 10 1809",
                true when version == "1903" => "Windows 10 1903",
                true when version == "1909" => "Windows 10 1909",
                true when version == "2004" => "Windows 10 2004",
                true when version == "20H2" => "Windows 10 20H2",
                true when version == "21H1" => "Windows 10 21H1",
                true when version == "21H2" => "Windows 10 21H2",
                true when version == "22H1" => "Windows 11 22H1",
                true when version == "22H2" => "Windows 11 22H2",
                _ => value?.ToString(),
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
