/*
 * Picks the data template for validation content: only a boxed true selects ErrorTemplate, while
 * false, null or any other object gets DefaultTemplate.
 */
using Microsoft.UI.Xaml;

namespace SelraTix.WinUI.Commons.Validation
{
    public partial class ValidationDataTemplateSelector : Microsoft.UI.Xaml.Controls.DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate ErrorTemplate { get; set; }

        protected override DataTemplate SelectTemplateCore(object item)
        {
            return DoSelectTemplate(item);
        }

        /// <summary>
        /// Both overrides call the same method, so the container is ignored and only the item
        /// decides the template.
        /// </summary>
        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
        {
            return DoSelectTemplate(item);
        }

        private DataTemplate DoSelectTemplate(object item)
        {
            if ((item is bool errorState) && (errorState))
                return ErrorTemplate;
            return DefaultTemplate;
        }

    }
}
