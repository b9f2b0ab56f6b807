using System;
using System.Linq;
using Microsoft.UI.Xaml.Data;

namespace MasterWrapper.UI.Converters;

/// <summary>
/// Shows a PowerShell script read-only: tabs as four spaces, one kind of line ending, and no blank
/// lines before or after the code.
/// </summary>
public class PowerShellScriptDisplayConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is not string script)
        {
            return string.Empty;
        }

        var lines = script.Replace("\t", "    ").Replace("\r\n", "\n").Split('\n')
            .SkipWhile(string.IsNullOrWhiteSpace)
            .Reverse().SkipWhile(string.IsNullOrWhiteSpace).Reverse();
        return string.Join(Environment.NewLine, lines.Select(line => line.TrimEnd()));
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language) => throw new NotSupportedException();
}
