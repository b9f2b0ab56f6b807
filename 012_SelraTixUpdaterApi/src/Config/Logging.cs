/*
 * Reads InstallerLogsRetentionDays from [Logging] on every access; the result is null when the
 * value is missing or not an integer.
 */
namespace SelraTix.Updater.Api.Config
{
    public class Logging : IniFileSection
    {
        public Logging(string filePath) : base(filePath)
        {
        }

        public int? InstallerLogsRetentionDays
        {
            get { return ReadAsInt("InstallerLogsRetentionDays"); }
        }
    }
}
