/*
 * Chooses a template per main menu item, showing Separator entries with SeperatorTemplate and all
 * others with PageTemplate.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.MainMenu
{
    internal class MainMenuPageItemSelector : DataTemplateSelector
    {
        public DataTemplate PageTemplate { get; set; }
        public DataTemplate SeperatorTemplate { get; set; }

        protected override DataTemplate SelectTemplateCore(object item)
        {
            // Items must be MainMenuPageItem, since anything else fails the cast.
            if (((MainMenuPageItem)item).Id == MainMenuPageItemId.Separator)
                return SeperatorTemplate;
            else return PageTemplate;
        }
    }
}
