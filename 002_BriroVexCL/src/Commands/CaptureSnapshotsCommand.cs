using System;
using System.Collections.Generic;
using System.IO;
using BriroVex.Exclusions;
using BriroVex.Snapshots;
using SelraTix.Commons;

namespace BriroVexCL.Commands
{
    /// <summary>
    /// captureSnapshots -output &lt;file&gt; [-path &lt;folder&gt;] [-registry &lt;key&gt;]: captures the file system under
    /// the folder (by default the system drive) and the registry under the key (by default HKEY_LOCAL_MACHINE and
    /// HKEY_CURRENT_USER; the registry exists only on Windows, so elsewhere none unless asked for) into a snapshot
    /// file. Exclusions marked ExcludeAtCapture are left out.
    /// </summary>
    public class CaptureSnapshotsCommand : CLCommand
    {
        private static readonly CommandLineArg OutputParam = new CommandLineArg("-output");
        private static readonly CommandLineArg PathParam = new CommandLineArg("-path", () => Path.GetPathRoot(OperatingSystem.IsWindows() ? Environment.SystemDirectory : "/"));
        private static readonly CommandLineArg RegistryParam = new CommandLineArg("-registry");

        private static readonly string[] DefaultRegistryRoots = { "HKEY_LOCAL_MACHINE", "HKEY_CURRENT_USER" };

        public override string CommandName => "captureSnapshots";

        public override void Execute(string[] args)
        {
            var outputPath = GetParamValue(args, OutputParam);
            var folder = GetParamValue(args, PathParam);
            if (!Directory.Exists(folder))
            {
                throw new ExceptionWithReadKey($"Folder does not exist: \"{folder}\"");
            }

            var registryRoots = ContainsParam(args, RegistryParam)
                ? new[] { GetParamValue(args, RegistryParam) }
                : OperatingSystem.IsWindows() ? DefaultRegistryRoots : Array.Empty<string>();

            var service = new SnapshotService(new FileSystemExclusionConfig(), new RegistryExclusionConfig());
            var snapshot = service.Capture(new List<string> { folder }, registryRoots, ConsoleProgress.Create());
            snapshot.Save(outputPath);

            Console.WriteLine($"Snapshot saved to \"{outputPath}\": {snapshot.Files.Count} file system entries, {snapshot.RegistryKeys.Count} registry keys.");
        }
    }
}
