/*
 * Chooses a list template from a WimConvertItem state value, so the bound object must be the state
 * rather than the item itself. Both SelectTemplateCore overloads share one mapping, and any other
 * value yields null.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.WIM
{
    internal class WimConvertItemDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// An unassigned template stays null, because default! only suppresses the nullable
        /// warning.
        /// </summary>
        public DataTemplate ReadingTemplate { get; set; } = default!;
        public DataTemplate ConvertingTemplate { get; set; } = default!;
        public DataTemplate ConvertedTemplate { get; set; } = default!;
        public DataTemplate ErrorTemplate { get; set; } = default!;

        protected override DataTemplate SelectTemplateCore(object item)
        {
            return DoSelectTemplate(item);
        }

        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
        {
            return DoSelectTemplate(item);
        }

        private DataTemplate DoSelectTemplate(object item)
        {
            // Passing a WimConvertItem itself fails this type test and produces no template.
            if (item is not WimConvertItem.WimConvertItemState state)
                return default;

            return state switch
            {
                WimConvertItem.WimConvertItemState.Reading => ReadingTemplate,
                WimConvertItem.WimConvertItemState.Converting => ConvertingTemplate,
                WimConvertItem.WimConvertItemState.Converted => ConvertedTemplate,
                WimConvertItem.WimConvertItemState.Error => ErrorTemplate,
                _ => default,
            };
        }
    }
}
