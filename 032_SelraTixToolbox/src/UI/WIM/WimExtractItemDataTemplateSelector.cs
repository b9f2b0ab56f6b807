/*
 * Chooses the item template from an extract item's state value, so the view can swap between the
 * opening, extracting, extracted and error layouts.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.WIM
{
    internal partial class WimExtractItemDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate OpeningTemplate { get; set; }
        public DataTemplate ExtractingTemplate { get; set; }
        public DataTemplate ExtractedTemplate { get; set; }
        public DataTemplate ErrorTemplate { get; set; }

        protected override DataTemplate SelectTemplateCore(object item) => DoSelectTemplate(item);
        /// <summary>
        /// Both overloads share one path, and the container is ignored.
        /// </summary>
        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container) => DoSelectTemplate(item);

        private DataTemplate DoSelectTemplate(object item)
        {
            // The bound item must be the state value itself, not the WimExtractItem; anything else
            // yields no template.
            if (item is not WimExtractItem.WimExtractItemState state)
                return null;

            // Opened has no template of its own, so it falls to the default case and returns null.
            return state switch
            {
                WimExtractItem.WimExtractItemState.Opening => OpeningTemplate,
                WimExtractItem.WimExtractItemState.Extracting => ExtractingTemplate,
                WimExtractItem.WimExtractItemState.Extracted => ExtractedTemplate,
                WimExtractItem.WimExtractItemState.Error => ErrorTemplate,
                _ => null,
            };
        }
    }
}
