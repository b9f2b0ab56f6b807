/*
 * Keeps a most-recent-first list of opened file paths in MpAppSettingsConfig, capped at MaxItems,
 * and saves the settings after each insert.
 */
using SelraTix.Commons;

namespace SelraTix.Config
{
    public class RecentlyOpenedFileManager : IRecentlyOpenedFileManager
    {
        private const int DefaultMaxItems = 5;

        public void Insert(string filePath)
        {
            // A missing list is replaced with an empty one. If the re-read list is still null,
            // nothing is inserted or saved.
            if (RecentlyOpenedFiles == null)
            {
                var appsetsingsConfig = DependencyManager.Find<MpAppSettingsConfig>();
                appsetsingsConfig.RecentlyOpenedFiles = [];
            }

            if (RecentlyOpenedFiles != null)
            {
                if (RecentlyOpenedFiles.Contains(filePath))
                {
                    RecentlyOpenedFiles.Remove(filePath);
                }

                // With MaxItems 5 and the list a,b,c,d,e, inserting c first removes it, leaving 4
                // entries, so c just moves to the front. Inserting f drops e. Trimming happens
                // only when the count is exactly MaxItems.
                if (RecentlyOpenedFiles.Count == MaxItems)
                {
                    RecentlyOpenedFiles.RemoveLast();
                }

                RecentlyOpenedFiles.Insert(0, filePath);
                var appsetsingsConfig = DependencyManager.Find<MpAppSettingsConfig>();
                appsetsingsConfig.Save(true);
            }
        }

        public System.Collections.Generic.List<string> RecentlyOpenedFiles => DependencyManager.Find<MpAppSettingsConfig>().RecentlyOpenedFiles;

        public int MaxItems { get; set; } = DefaultMaxItems;
    }
}
