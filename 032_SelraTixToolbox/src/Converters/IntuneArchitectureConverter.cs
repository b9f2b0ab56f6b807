/*
 * Maps Intune WindowsArchitecture values to short labels for a one-way binding; any other value
 * shows its ToString, and null stays null.
 */
using Microsoft.Graph.Beta.Models;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SelraTix.Toolbox.Converters
{
    public class IntuneArchitectureConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Each arm is an exact match, so X86 and X64 together read as Any, while any other
            // flag combination falls to ToString.
            return value switch
            {
                WindowsArchitecture.X86 | WindowsArchitecture.X64 => "Any",
                WindowsArchitecture.X86 => "x86",
                WindowsArchitecture.X64 => "x64",
                _ => value?.ToString(),
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
