/*
 * Immutable result of a path lookup: the key found, its path, and whether that path is a directory
 * or a short path.
 */
namespace SelraTix.Msi.Builder
{
    public class PathToKeySearchResult
    {
        public PathToKeySearchResult(string key, string path, bool isDirectory = false, bool isShortPath = false)
        {
            Key = key;
            Path = path;
            IsDirectory = isDirectory;
            IsShortPath = isShortPath;
        }

        public string Key { get; }
        public string Path { get; }
        public bool IsDirectory { get; }
        public bool IsShortPath { get; }
    }
}
