/*
 * Holds one dependency as read-only values. Ordering is parsed from text and falls back to 0 when
 * it is null, empty or not a whole number, so such rows sort together with explicit 0 entries.
 */
namespace SelraTix.Msi.PackageDependencies
{
    public class PackageDependency
    {
        public PackageDependency(string namePattern, string displayName, string minVersion, string detectionScript, string installScript, string ordering)
        {
            NamePattern = namePattern;
            DisplayName = displayName;
            MinVersion = minVersion;
            DetectionScript = detectionScript;
            InstallScript = installScript;
            Ordering = int.TryParse(ordering, out int v) ? v : 0;
        }

        public string NamePattern { get; }

        public string DisplayName { get; }

        public string MinVersion { get; }

        public string DetectionScript { get; }

        public string InstallScript { get; }

        public int Ordering { get; }
    }
}
