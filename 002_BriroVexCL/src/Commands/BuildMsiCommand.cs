using System;
using System.Collections.Generic;
using System.IO;
using BriroVex.Builders;
using BriroVex.Exclusions;
using BriroVex.Snapshots;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Licensing;
using SelraTix.Services;

namespace BriroVexCL.Commands
{
    /// <summary>
    /// buildMsi -before &lt;snapshot&gt; -after &lt;snapshot&gt; -output &lt;msi&gt; [options]: builds an MSI from the
    /// differences between two snapshots (new and changed files, new folders, new and changed registry values,
    /// less the exclusions) with BriroVex's MsiBuilder, starting from the Default.msi template beside the program.
    /// Needs a Pro licence.
    /// </summary>
    public class BuildMsiCommand : CLCommand
    {
        private const string TemplateFileName = "Default.msi";
        private const string CabName = "data.cab";

        private static readonly CommandLineArg BeforeParam = new CommandLineArg("-before");
        private static readonly CommandLineArg AfterParam = new CommandLineArg("-after");
        private static readonly CommandLineArg OutputParam = new CommandLineArg("-output");
        private static readonly CommandLineArg ProductNameParam = new CommandLineArg("-productName", () => "<Product Name>");
        private static readonly CommandLineArg ProductVersionParam = new CommandLineArg("-productVersion", () => "1.0.0");
        private static readonly CommandLineArg ManufacturerParam = new CommandLineArg("-manufacturer", () => "<Manufacturer>");
        private static readonly CommandLineArg PlatformParam = new CommandLineArg("-platform", () => Environment.Is64BitOperatingSystem ? "x64" : "x86");
        private static readonly CommandLineArg CabParam = new CommandLineArg("-cab", () => "internal");
        private static readonly CommandLineArg CompressionParam = new CommandLineArg("-compression", () => nameof(CompressionLevel.Normal));
        private static readonly CommandLineArg NoCabParam = new CommandLineArg("-noCab");

        /// <summary>
        /// The summary information's platform names.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, string> Platforms = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["x86"] = "Intel",
            ["x64"] = "x64"
        };

        /// <summary>
        /// "#" marks a cabinet embedded in the MSI; a name without it is a cabinet beside the MSI.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, string> CabNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["internal"] = "#" + CabName,
            ["external"] = CabName
        };

        public override string CommandName => "buildMsi";

        public override void Execute(string[] args)
        {
            // As in the repackager's Build MSI step, building needs a Pro licence.
            if (!DependencyManager.Find<LicenseManager>().IsProLicense)
            {
                throw new ExceptionWithReadKey("Building an MSI needs a Pro license.");
            }

            var before = LoadSnapshot(GetParamValue(args, BeforeParam));
            var after = LoadSnapshot(GetParamValue(args, AfterParam));
            var outputPath = Path.GetFullPath(GetParamValue(args, OutputParam));

            if (!Platforms.TryGetValue(GetParamValue(args, PlatformParam), out var platform))
            {
                throw new UnsupportedCommandLineArgException($"{PlatformParam.ArgName} must be x86 or x64");
            }

            if (!CabNames.TryGetValue(GetParamValue(args, CabParam), out var cabName))
            {
                throw new UnsupportedCommandLineArgException($"{CabParam.ArgName} must be internal or external");
            }

            if (!Enum.TryParse<CompressionLevel>(GetParamValue(args, CompressionParam), true, out var compressionLevel))
            {
                throw new UnsupportedCommandLineArgException($"{CompressionParam.ArgName} must be None, Min, Normal or Max");
            }

            var differences = new SnapshotService(new FileSystemExclusionConfig(), new RegistryExclusionConfig()).Compare(before, after);

            Directory.CreateDirectory(Path.GetDirectoryName(outputPath));
            File.Copy(Path.Combine(AppContext.BaseDirectory, TemplateFileName), outputPath, true);

            var request = new BuildRequest
            {
                Files = differences.Files,
                Registries = differences.Registries,
                DatabasePath = outputPath,
                CabName = cabName,
                CompressionLevel = compressionLevel,
                Platform = platform,
                NoCabBuild = ContainsParam(args, NoCabParam),
                ProductName = GetParamValue(args, ProductNameParam),
                ProductVersion = GetParamValue(args, ProductVersionParam),
                Vendor = GetParamValue(args, ManufacturerParam)
            };

            BuildResult result;
            try
            {
                result = new MsiBuilder().Build(request, PrintImportErrors, ConsoleProgress.Create());
            }
            catch
            {
                // A failed build leaves no MSI behind that could pass for a built one.
                File.Delete(outputPath);
                throw;
            }

            switch (result)
            {
                case BuildResult.Successful:
                    Console.WriteLine($"MSI built: \"{outputPath}\"");
                    break;
                case BuildResult.NoFilesAdded:
                    Console.WriteLine($"MSI built: \"{outputPath}\". No new files were added to the database, so no CAB was built.");
                    break;
                case BuildResult.Skipped:
                    Console.WriteLine($"MSI saved without building the CAB: \"{outputPath}\"");
                    break;
                default:
                    throw new ExceptionWithReadKey("MSI build was cancelled");
            }
        }

        private static Snapshot LoadSnapshot(string path)
        {
            if (!File.Exists(path))
            {
                throw new ExceptionWithReadKey($"Snapshot file does not exist: \"{path}\"");
            }

            return Snapshot.Load(path);
        }

        /// <summary>
        /// Files that could not be read are listed and the build goes on without them.
        /// </summary>
        private static bool PrintImportErrors(IReadOnlyCollection<FileImportError> errors)
        {
            foreach (var error in errors)
            {
                Console.WriteLine($"Not imported \"{error.Path}\": {error.Error}");
            }

            return true;
        }
    }
}
