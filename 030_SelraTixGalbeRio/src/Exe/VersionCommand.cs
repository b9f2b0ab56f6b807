using SelraTix.CLBase;
using SelraTix.Commons;
using System.Diagnostics;
using System.Reflection;

namespace SelraTix.GalbeRio.Exe
{
    internal class VersionCommand : CLCommand
    {
        public override string[] Commands => ["--version", "version"];

        public override void Execute(string[] args)
        {
            GalbeRioConsole.WriteLine(GetVersion(), severity: ProgressCallback.MessageSeverity.Info);
        }

        /// <summary>
        /// Reads the file version of galberio's own assembly (the executable), not the assembly version used in
        /// telemetry events.
        /// </summary>
        private static string GetVersion()
        {
            return FileVersionInfo.GetVersionInfo(typeof(VersionCommand).Assembly.Location).FileVersion;
        }
    }
}
