/*
 * Pairs a path string with an integer location, both read-only after construction.
 */
namespace SelraTix.Msix.Builder
{
    class IconTarget
    {
        /// <summary>
        /// Stores both arguments as given, without checking them.
        /// </summary>
        public IconTarget(string path, int location)
        {
            Path = path;
            Location = location;
        }

        public string Path { get; }
        public int Location { get; }
    }
}
