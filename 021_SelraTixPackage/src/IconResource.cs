/*
 * Pairs a source path with an index; JSON conversion keeps only the path.
 */
namespace SelraTix.Package
{
    public class IconResource
    {
        public string SourcePath { get; set; }

        public int Index { get; set; }
    }
}
