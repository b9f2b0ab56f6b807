/*
 * Turns a Graph Win32LobAppRestartBehavior value into display text for the UI. The conversion is
 * one way only: ConvertBack throws.
 */
using System;
using Microsoft.Graph.Beta.Models;
using Microsoft.UI.Xaml.Data;

namespace SelraTix.Toolbox.UI.Intune;

internal class IntuneRestartBehaviorConverter: IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string culture)
    {
        // Enum members without a listed text show their enum name. Values that are not this enum
        // fall back to ToString, and null gives null.
        return value is Win32LobAppRestartBehavior win32LobAppRestartBehavior
            ? win32LobAppRestartBehavior switch
            {
                Win32LobAppRestartBehavior.BasedOnReturnCode => "Determine behavior based on return codes",
                Win32LobAppRestartBehavior.Allow => "App install may force a device restart",
                Win32LobAppRestartBehavior.Suppress => "No specific action",
                Win32LobAppRestartBehavior.Force => "Intune will force a mandatory device restart",
                _ => value.ToString()
            }
            : value?.ToString();
    }

    public object ConvertBack(object value, Type targetType, object parameter, string culture)
    {
        throw new NotSupportedException();
    }
}
