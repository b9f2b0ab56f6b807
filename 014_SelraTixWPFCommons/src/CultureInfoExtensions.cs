/*
 * Applies the shared invariant-culture setup, then makes WPF elements use it too by overriding the
 * default Language of every FrameworkElement.
 */
using SelraTix.Commons;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace SelraTix.WPF.Commons
{
    public static class CultureInfoExtensions
    {
        public static void ConfigureAsInvariant()
        {
            global::SelraTix.Commons.CultureInfoExtensions.ConfigureAsInvariant();

            // Finally, set xml:lang attribute
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
        }
    }
}
