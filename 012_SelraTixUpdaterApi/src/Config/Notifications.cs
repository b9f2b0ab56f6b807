/*
 * Reads and writes the [Notifications] section on every access, without caching, so a set Enabled
 * is seen by the next get.
 */
using System;

namespace SelraTix.Updater.Api.Config
{
    public class Notifications : IniFileSection
    {
        public Notifications(string filePath) : base(filePath)
        {
        }

        public bool Enabled
        {
            get { return ReadAsBool("Enabled"); }
            set { WriteAsBool("Enabled", value); }
        }

        public string[] Triggers
        {
            // An empty value splits into one empty entry.
            get { return ReadAsString("Triggers").Split(new[] { '|' }); }
        }
    }
}
