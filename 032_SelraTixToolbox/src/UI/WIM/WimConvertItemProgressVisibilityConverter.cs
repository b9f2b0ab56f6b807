/*
 * Shows the progress indicator only while a WimConvertItem state is Reading or Converting. It
 * collapses it for Converted, Error or any non-state value. The binding must be one-way because
 * ConvertBack throws.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using System;

namespace SelraTix.Toolbox.UI.WIM
{
    internal class WimConvertItemProgressVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is not WimConvertItem.WimConvertItemState state)
                return Visibility.Collapsed;

            return state switch
            {
                WimConvertItem.WimConvertItemState.Reading or WimConvertItem.WimConvertItemState.Converting => Visibility.Visible,
                _ => Visibility.Collapsed,
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
