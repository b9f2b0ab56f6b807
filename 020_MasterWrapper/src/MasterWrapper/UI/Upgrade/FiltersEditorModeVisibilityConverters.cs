using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using FiltersEditingMode = SelraTix.AppDeployToolkit.V4.RemoveMsiUsingProductNameScript.RemoveMsiUsingProductNameFiltersEditingMode;

namespace MasterWrapper.UI.Upgrade;

/// <summary>
/// Shows the filter list in simple editing mode.
/// </summary>
internal class FiltersEditorModeAsSimpleVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language) =>
        value is FiltersEditingMode.Simple ? Visibility.Visible : Visibility.Collapsed;

    public object ConvertBack(object value, Type targetType, object parameter, string language) => throw new NotSupportedException();
}

/// <summary>
/// Shows the filter script text in advanced editing mode.
/// </summary>
internal class FiltersEditorModeAsAdvancedVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language) =>
        value is FiltersEditingMode.Advanced ? Visibility.Visible : Visibility.Collapsed;

    public object ConvertBack(object value, Type targetType, object parameter, string language) => throw new NotSupportedException();
}
