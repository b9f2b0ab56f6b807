/*
 * Turns a UIPage value into a bool or a Visibility that tells whether it matches the configured
 * page or set of pages, for one-way bindings only.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace SelraTix.UI
{
    public class UIPageConverter : IValueConverter
    {
        public UIPage? UIPage { get; set; }
        public UIPage[] UIPages { get; set; }


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isPage = false;
            UIPage page = (UIPage)value;
            // A single UIPage takes precedence over UIPages, and with neither set the result is
            // false. For example, with UIPages holding two pages and a value equal to the second,
            // the result is true, or Visible for a Visibility target.
            if (UIPage.HasValue) {
                isPage = page == UIPage.Value;
            } else if (UIPages != null) {
                isPage = UIPages.Contains(page);
            }


            if (typeof(Boolean) == targetType || typeof(Boolean?) == targetType) {
                return isPage;
            }

            if (typeof(Visibility) == targetType) {
                return isPage ? Visibility.Visible : Visibility.Collapsed;
            }

            throw new NotSupportedException("\"" + targetType.FullName + "\" not supported.");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Only allows one way conversion");
        }
    }
}
