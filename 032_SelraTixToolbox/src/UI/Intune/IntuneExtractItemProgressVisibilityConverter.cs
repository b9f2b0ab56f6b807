/*
 * Maps an item state to a Visibility so that a progress indicator shows only while the item is
 * Opening, Decoding or Extracting, and stays collapsed otherwise.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace SelraTix.Toolbox.UI.Intune;

internal class IntuneExtractItemProgressVisibilityConverter : IValueConverter
{
    /// <inheritdoc />
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        // A null or non-state value gives Collapsed rather than throwing.
        if (value is not IntuneExtractItem.IntuneExtractItemState state) {
            return Visibility.Collapsed;
        }

        if (state == IntuneExtractItem.IntuneExtractItemState.Opening
            || state == IntuneExtractItem.IntuneExtractItemState.Decoding
            || state == IntuneExtractItem.IntuneExtractItemState.Extracting) {
            return Visibility.Visible;
        }

        return Visibility.Collapsed;
    }

    /// <inheritdoc />
    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        // Only one-way bindings are supported, so a two-way binding would throw here.
        throw new NotSupportedException();
    }
}
