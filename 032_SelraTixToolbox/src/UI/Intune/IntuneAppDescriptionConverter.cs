/*
 * Builds a one-line summary of an IntuneApp for XAML binding by joining the publisher, the
 * version, a fixed Win32 type, a Yes/No assigned flag and the creation date, which a shared
 * DateFormatConverter formats with "G".
 */
using System;
using SelraTix.WinUI.Commons.Converters;
using Microsoft.UI.Xaml.Data;

namespace SelraTix.Toolbox.UI.Intune;

internal class IntuneAppDescriptionConverter : IValueConverter
{
    private static readonly DateFormatConverter DateFormatConverter = new();

    public object Convert(object? value, Type targetType, object parameter, string language)
    {
        // Any value that is not an IntuneApp, null included, yields null instead of a string.
        if (value is not IntuneApp app)
            return default!;

        return $"{app.GeneralInfo.Publisher} | {app.GeneralInfo.Version} | Type: Win32"
               + $" | Assigned: {IsAssigned(app.IsAssigned)} | Creation Date: {DateFormatConverter.Convert(app.CreationDate, typeof(string), "G", default!)}";
    }

    public object ConvertBack(object? value, Type targetType, object parameter, string language)
        => throw new NotSupportedException();

    private static string IsAssigned(bool assigned) => assigned ? "Yes" : "No";
}
