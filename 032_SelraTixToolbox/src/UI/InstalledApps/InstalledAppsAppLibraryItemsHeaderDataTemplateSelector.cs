/*
 * Chooses the header template for the installed-app library list from the library state. It
 * returns the loading template while the state is Initialized, the no-match template for NoMatch,
 * and a blank template for any other state or any item that is not that state type.
 */
namespace SelraTix.Toolbox.UI.InstalledApps
{
    using Microsoft.UI.Xaml;
    using Microsoft.UI.Xaml.Controls;

    internal class InstalledAppsAppLibraryItemsHeaderDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// One shared blank template stands for "no header", so these cases draw nothing rather
        /// than leaving the choice to the default selection.
        /// </summary>
        private static readonly DataTemplate Empty = new DataTemplate();

        public DataTemplate LoadingTemplate { get; set; }

        public DataTemplate NoMatchTemplate { get; set; }

        protected override DataTemplate SelectTemplateCore(object item)
        {
            return this.DoSelectTemplate(item);
        }

        /// <summary>
        /// Both overloads route to the same logic, and the container is ignored.
        /// </summary>
        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
        {
            return this.DoSelectTemplate(item);
        }

        private DataTemplate DoSelectTemplate(object item)
        {
            InstalledApp.InstalledAppLibraryState libraryState;
            if (item is InstalledApp.InstalledAppLibraryState) {
                libraryState = (InstalledApp.InstalledAppLibraryState)item;
            }
            else
            {
                // Empty templates produce no visual at all.
                return Empty;
            }

            switch (libraryState) {
                case InstalledApp.InstalledAppLibraryState.Initialized:
                    return this.LoadingTemplate;
                case InstalledApp.InstalledAppLibraryState.NoMatch:
                    return this.NoMatchTemplate;
                default:
                    return Empty;
            }
        }
    }
}
