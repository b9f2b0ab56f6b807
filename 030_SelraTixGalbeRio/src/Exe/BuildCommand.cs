using SelraTix.CLBase;
using SelraTix.Commons;
using SelraTix.GalbeRio.Licensing;
using SelraTix.Package.Builder;
using SelraTix.Package.Serialization;
using SelraTix.Telemetry;
using System.Diagnostics;

namespace SelraTix.GalbeRio.Exe
{
    /// <summary>
    /// galberio build [path-to-package-json] [--working-dir WORKING_DIR] [--properties $.name=value ...]:
    /// builds the packages the file asks for and reports through the console. Without a valid
    /// license the build runs as the free edition.
    /// </summary>
    internal class BuildCommand : CLCommand
    {
        public static readonly CommandLineArg WorkingDirOption = new CommandLineArg("--working-dir");
        public static readonly CommandLineArg PropertiesOption = new CommandLineArg("--properties");

        private readonly IPackageBuilder _packageBuilder;
        private readonly IPackageSerializer _packageSerializer;
        private readonly LicenseManager _licenseManager;
        private readonly ITelemetryProvider _telemetryProvider;
        private readonly Stopwatch _stopwatch;

        public BuildCommand(IPackageBuilder packageBuilder, IPackageSerializer packageSerializer, LicenseManager licenseManager, ITelemetryProvider telemetryProvider, Stopwatch stopwatch)
        {
            _packageBuilder = packageBuilder;
            _packageSerializer = packageSerializer;
            _licenseManager = licenseManager;
            _telemetryProvider = telemetryProvider;
            _stopwatch = stopwatch;
        }

        public override string[] Commands => ["build"];

        public override void Execute(string[] args)
        {
            if (args.Length < 2 || args[1].StartsWith("-"))
                throw new UnsupportedCLArgException("path-to-package-json argument is missing.");

            // The package path is taken from where galberio was started; the working directory
            // then decides where the relative paths inside the package lead.
            string packagePath = Path.GetFullPath(args[1]);
            IDictionary<string, string> buildProps = ReadProperties(args);
            if (ContainsParam(args, WorkingDirOption))
                Directory.SetCurrentDirectory(GetParamValue(args, WorkingDirOption));

            LicenseValidationResult licenseValidation = _licenseManager.Validate();
            License license = licenseValidation.Status == LicenseStatus.VALID ? licenseValidation.License : null;
            GalbeRioConsole.WriteLine(licenseValidation.ValidationMsg, ProgressCallback.MessageSeverity.Debug);

            bool hasErrors = false;
            bool hasWarnings = false;
            string lastMessage = null;
            var progressCallback = new ProgressCallback(callback =>
            {
                // The callback also runs for every progress count; a message is written once, when
                // it is set.
                if (ReferenceEquals(callback.Message, lastMessage))
                    return;

                lastMessage = callback.Message;
                hasErrors |= callback.Severity == ProgressCallback.MessageSeverity.Error;
                hasWarnings |= callback.Severity == ProgressCallback.MessageSeverity.Warning;
                GalbeRioConsole.WriteLine(callback.Message, callback.Severity);
            });

            GalbeRioConsole.WriteSeparatorLine("build");
            _packageBuilder.Build(packagePath, buildProps, progressCallback);
            if (!hasErrors)
                SendBuildTelemetry(packagePath, license);

            GalbeRioConsole.WriteSeparatorLine();
            GalbeRioConsole.WriteExecutionStatus(hasErrors, hasWarnings);
            GalbeRioConsole.WriteLine($"Time elapsed: {_stopwatch.Elapsed:hh\\:mm\\:ss\\.ff}");

            // The errors are already written, so the exit code is all that is left to give.
            if (hasErrors)
                throw new CommandExecutionException("Build failed.") { RequiresLogging = false };
        }

        /// <summary>
        /// Each value of --properties is "$.name=value"; the value may hold "=" and spaces.
        /// </summary>
        private static IDictionary<string, string> ReadProperties(string[] args)
        {
            var properties = new Dictionary<string, string>();
            if (!ContainsParam(args, PropertiesOption))
                return properties;

            foreach (string property in GetParamValues(args, PropertiesOption))
            {
                int separator = property.IndexOf('=');
                if (!property.StartsWith("$.") || separator < 0)
                    throw new UnsupportedCLArgException($"Invalid property \"{property}\". Properties must start with \"$.\" and be given as key=value.");

                properties[property[..separator]] = property[(separator + 1)..];
            }

            return properties;
        }

        /// <summary>
        /// Sent only when the telemetry service answers as online.
        /// </summary>
        private void SendBuildTelemetry(string packagePath, License license)
        {
            if (_telemetryProvider.TestConnections().GetAwaiter().GetResult() != TelemetryServerStatus.ONLINE)
                return;

            var package = _packageSerializer.Deserialize<Package.Package>(File.ReadAllText(packagePath));
            _telemetryProvider.SendEvent(new GalbeRioBuildTelemetryEvent(package, license)).GetAwaiter().GetResult();
        }
    }
}
