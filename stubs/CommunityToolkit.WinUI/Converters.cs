// Stands in for CommunityToolkit.WinUI.Converters, which NuGet does not serve here: the converters the repo's
// code and application XAML use, converting as the toolkit's do.
using System;
using System.Collections;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace CommunityToolkit.WinUI.Converters;

/// <summary>Gives TrueValue for true and FalseValue otherwise; a parameter "True" inverts.</summary>
public partial class BoolToObjectConverter : DependencyObject, IValueConverter
{
    public static readonly DependencyProperty TrueValueProperty =
        DependencyProperty.Register(nameof(TrueValue), typeof(object), typeof(BoolToObjectConverter), null);
    public static readonly DependencyProperty FalseValueProperty =
        DependencyProperty.Register(nameof(FalseValue), typeof(object), typeof(BoolToObjectConverter), null);

    public object TrueValue
    {
        get => GetValue(TrueValueProperty);
        set => SetValue(TrueValueProperty, value);
    }

    public object FalseValue
    {
        get => GetValue(FalseValueProperty);
        set => SetValue(FalseValueProperty, value);
    }

    public object Convert(object value, Type targetType, object parameter, string language)
    {
        var boolValue = value is bool b && b;
        if (ConverterTools.TryParseBool(parameter))
        {
            boolValue = !boolValue;
        }

        return ConverterTools.Convert(boolValue ? TrueValue : FalseValue, targetType);
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        var result = Equals(value, ConverterTools.Convert(TrueValue, value?.GetType() ?? typeof(object)));
        return ConverterTools.TryParseBool(parameter) ? !result : result;
    }
}

/// <summary>true → Visible, false → Collapsed.</summary>
public partial class BoolToVisibilityConverter : BoolToObjectConverter
{
    public BoolToVisibilityConverter()
    {
        TrueValue = Visibility.Visible;
        FalseValue = Visibility.Collapsed;
    }
}

/// <summary>Negates a bool.</summary>
public partial class BoolNegationConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language) => !(value is bool b && b);

    public object ConvertBack(object value, Type targetType, object parameter, string language) => !(value is bool b && b);
}

/// <summary>Gives NotEmptyValue for a value that is not null, not an empty string and not an empty collection.</summary>
public partial class EmptyObjectToObjectConverter : DependencyObject, IValueConverter
{
    public static readonly DependencyProperty NotEmptyValueProperty =
        DependencyProperty.Register(nameof(NotEmptyValue), typeof(object), typeof(EmptyObjectToObjectConverter), null);
    public static readonly DependencyProperty EmptyValueProperty =
        DependencyProperty.Register(nameof(EmptyValue), typeof(object), typeof(EmptyObjectToObjectConverter), null);

    public object NotEmptyValue
    {
        get => GetValue(NotEmptyValueProperty);
        set => SetValue(NotEmptyValueProperty, value);
    }

    public object EmptyValue
    {
        get => GetValue(EmptyValueProperty);
        set => SetValue(EmptyValueProperty, value);
    }

    public object Convert(object value, Type targetType, object parameter, string language)
    {
        var isEmpty = value switch
        {
            null => true,
            string s => s.Length == 0,
            ICollection c => c.Count == 0,
            IEnumerable e => !e.GetEnumerator().MoveNext(),
            _ => false,
        };
        if (ConverterTools.TryParseBool(parameter))
        {
            isEmpty = !isEmpty;
        }

        return ConverterTools.Convert(isEmpty ? EmptyValue : NotEmptyValue, targetType);
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language) =>
        throw new NotImplementedException();
}

internal static class ConverterTools
{
    public static bool TryParseBool(object parameter) =>
        parameter != null && bool.TryParse(parameter.ToString(), out var result) && result;

    // XAML gives TrueValue="Visible" as a string; the target type wants the enum.
    public static object Convert(object value, Type targetType)
    {
        if (value == null || targetType == null || targetType.IsInstanceOfType(value)) return value!;
        if (targetType.IsEnum && value is string text) return Enum.Parse(targetType, text);
        return value;
    }
}
