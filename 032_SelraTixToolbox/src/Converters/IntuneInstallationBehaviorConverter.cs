/*
 * Shows the Intune RunAsAccountType used for installation as System or User for a one-way binding,
 * passing any other value through ToString.
 */
using Microsoft.Graph.Beta.Models;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SelraTix.Toolbox.Converters
{
    public class IntuneInstallationBehaviorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null reaches the fallback arm and stays null through the null-conditional call.
            return value switch
            {
                RunAsAccountType.System => "System",
                RunAsAccountType.User => "User",
                _ => value?.ToString()
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
