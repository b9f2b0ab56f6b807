/*
 * Reads the [Scheduling] section afresh on every access, with no caching. Enabled can be written
 * back, and each integer setting is null when missing or not a number.
 */
namespace SelraTix.Updater.Api.Config
{
    public class Scheduling : IniFileSection
    {
        public Scheduling(string filePath) : base(filePath)
        {
        }

        public bool Enabled
        {
            get { return ReadAsBool("Enabled"); }
            set { WriteAsBool("Enabled", value); }
        }

        public int? InitialDelay
        {
            get { return ReadAsInt("InitialDelay"); }
        }

        public int? Interval
        {
            get { return ReadAsInt("Interval"); }
        }

        public int? RetryInterval
        {
            get { return ReadAsInt("RetryInterval"); }
        }
    }
}
