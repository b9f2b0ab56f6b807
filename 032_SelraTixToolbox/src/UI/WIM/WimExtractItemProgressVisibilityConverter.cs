/*
 * Shows the progress element only while an extract item is Opening or Extracting. It collapses the
 * element for every other state and for any value that is not a state.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using System;

namespace SelraTix.Toolbox.UI.WIM
{
    internal partial class WimExtractItemProgressVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is not WimExtractItem.WimExtractItemState state)
                return Visibility.Collapsed;

            return state == WimExtractItem.WimExtractItemState.Extracting
                || state == WimExtractItem.WimExtractItemState.Opening ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Only one-way bindings are supported.
            throw new NotSupportedException();
        }
    }
}
