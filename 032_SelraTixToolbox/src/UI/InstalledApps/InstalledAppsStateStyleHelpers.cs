/*
 * Defines an attached boolean property that, once set on an element, binds its TextBlock
 * foreground and text decorations to the State property of its data context. Two private
 * converters turn that state into a green brush for Added, a red brush and a strike-through for
 * Removed, and unset or null values for other states so that the style's values apply.
 */
namespace SelraTix.Toolbox.UI.InstalledApps;

#region Usings

using Windows.UI;
using Windows.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;

#endregion

internal class InstalledAppsStateStyleHelpers
{
    /// <summary>
    /// The default metadata value is null rather than false, so the first assignment of either true
    /// or false counts as a change and the callback runs; the callback ignores the new value and
    /// binds in both cases.
    /// </summary>
    public static readonly DependencyProperty ApplyProperty =
        DependencyProperty.RegisterAttached(
            "Apply",
            typeof(bool),
            typeof(InstalledAppsStateStyleHelpers),
            new PropertyMetadata(null, OnApplyPropertyChanged)
        );

    public static bool GetApply(DependencyObject obj) => (bool)obj.GetValue(ApplyProperty);
    public static void SetApply(DependencyObject obj, bool value) => obj.SetValue(ApplyProperty, value);

    private static void OnApplyPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        // Clear any local values that overrides the style
        obj.ClearValue(TextBlock.ForegroundProperty);

        obj.ClearValue(TextBlock.TextDecorationsProperty);

        // The binding path resolves against the element's DataContext, so it only works where that
        // context exposes State; OneWay lets later State notifications refresh the brush.
        BindingOperations.SetBinding(obj, TextBlock.ForegroundProperty, new Binding
        {
            Path = new PropertyPath("State"),
            Mode = BindingMode.OneWay,
            Converter = new InstalledAppStateToForegroundConverter()
        });

        BindingOperations.SetBinding(obj, TextBlock.TextDecorationsProperty, new Binding
        {
            Path = new PropertyPath("State"),
            Mode = BindingMode.OneWay,
            Converter = new InstalledAppStateToTextDecorationsConverter()
        });
    }

    private class InstalledAppStateToForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is InstalledApp.InstalledAppState state)
            {
                // Returning UnsetValue gives the binding no value, so Foreground falls back to its
                // default or style value instead of being set to a colour.
                return state switch
                {
                    InstalledApp.InstalledAppState.Added => new SolidColorBrush(Color.FromArgb(255, 84, 186, 106)),
                    InstalledApp.InstalledAppState.Removed => new SolidColorBrush(Color.FromArgb(255, 218, 79, 79)),
                    _ => DependencyProperty.UnsetValue
                };
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }

    private class InstalledAppStateToTextDecorationsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Strike-through when removed
            if (value is InstalledApp.InstalledAppState state)
            {
                if (state == InstalledApp.InstalledAppState.Removed)
                    return TextDecorations.Strikethrough;
            }

            return null; // no decoration
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
