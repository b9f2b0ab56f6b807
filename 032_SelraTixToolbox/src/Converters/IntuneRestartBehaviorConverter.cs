/*
 * Translates the Win32 LOB app restart behavior enum into descriptive sentences for display;
 * values outside the four listed members, and null, go through the ToString fallback, and
 * conversion back throws NotImplementedException.
 */
using Microsoft.Graph.Beta.Models;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SelraTix.Toolbox.Converters
{
    internal class IntuneRestartBehaviorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Each arm replaces the member name with a full sentence describing what happens to
            // the device after install.
            return value switch
            {
                Win32LobAppRestartBehavior.BasedOnReturnCode => "Determine behavior based on return codes",
                Win32LobAppRestartBehavior.Allow => "App install may force a device restart",
                Win32LobAppRestartBehavior.Suppress => "No specific action",
                Win32LobAppRestartBehavior.Force => "Intune will force a mandatory device restart",
                _ => value?.ToString()
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
