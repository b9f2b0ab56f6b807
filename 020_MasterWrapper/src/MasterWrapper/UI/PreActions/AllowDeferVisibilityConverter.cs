using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace MasterWrapper.UI.PreActions;

/// <summary>
/// Shows deferral options only when the value is an AllowDefer other than DontAllow; any other value,
/// including null, collapses them.
/// </summary>
internal class AllowDeferVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        return value is AllowDefer allowDefer && allowDefer != AllowDefer.DontAllow
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    /// <summary>
    /// One-way binding only; converting back is not supported.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotSupportedException();
    }
}
