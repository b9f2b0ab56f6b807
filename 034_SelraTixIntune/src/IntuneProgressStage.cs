/*
 * Holds a stage name and its weight, a percentage of the whole operation that
 * IntuneProgressCallback adds up; the constants supply stage names.
 */
namespace SelraTix.Intune
{
    public class IntuneProgressStage
    {
        public const string Decoding = "Decoding";
        public const string Extracting = "Extracting";
        public const string CreatingMobileApp = "CreatingMobileApp";
        public const string Uploading = "Uploading";
        public const string Committing = "Committing";

        internal IntuneProgressStage(string name, int weight)
        {
            Name = name;
            Weight = weight;
        }

        public string Name { get; }
        public int Weight { get; }
    }
}
