/*
 * Copies an Exclusion's three attributes into a new object and adds ExpandedPath, the Path after
 * ExpandEnvVars, worked out once at construction.
 */
namespace BriroVex.Exclusions
{
    using SelraTix.Commons;

    public class ExpandedExclusion : Exclusion
    {
        public ExpandedExclusion(Exclusion exclusion)
        {
            Path = exclusion.Path;
            IsRegex = exclusion.IsRegex;
            ExcludeAtCapture = exclusion.ExcludeAtCapture;

            ExpandedPath = Path.ExpandEnvVars();
        }

        public string ExpandedPath { get; set; }
    }
}
