/*
 * A WPF value converter that makes a double width 50 smaller, but only while the Advanced Editor
 * page is selected. Any other input is passed through unchanged.
 */
using GongSolutions.Wpf.DragDrop.Utilities;
using SelraTix.Commons;
using SelraTix.UI.AdvancedEditor;
using System;
using System.Windows.Data;

namespace SelraTix.UI.CustomActions
{
    public class CustomActionEditorIESFlyoutWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double width;

            if (value is double)
            {
                width = (double)value;
            }
            else
                return value;

            var editorViewModel = DependencyManager.Find<AdvancedEditorViewModel>();
            if (editorViewModel == null)
                return value;

            // If no MainApplicationViewModel is found, this yields null, which also differs from
            // AdvancedEditor, so the input is returned as is.
            if (DependencyManager.Find<SelraTix.ViewModels.MainApplicationViewModel>()?.SelectedPage != UIPage.AdvancedEditor)
                return value;

            // For example, a width of 800 becomes 750.
            var calculatedWidth = width - 50;

            return calculatedWidth;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back always throws, so bindings that use this converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
