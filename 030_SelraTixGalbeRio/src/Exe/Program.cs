/*
 * Runs the tool's entry point. It sets invariant culture, then chooses message format and
 * verbosity from the arguments. It builds a LicenseManager from license file paths and an embedded
 * certificate. Commands and services go into a DI container, and CommandLineExecutor receives the
 * arguments. Exceptions become an error message and exit code 1; normal completion returns 0.
 */
using SelraTix.CLBase;
using SelraTix.Commons;
using SelraTix.GalbeRio.Licensing;
using SelraTix.Package.Builder;
using SelraTix.Telemetry;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace SelraTix.GalbeRio.Exe
{
    public class Program
    {
        public static readonly CommandLineArg UseMsBuildMessageFormat = new CommandLineArg("--use-msbuild-message-format", () => "true");
        public static readonly CommandLineArg VerboseOption = new CommandLineArg("--verbose");

        public static int Main(string[] args)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            CultureInfoExtensions.ConfigureAsInvariant();

            // An explicit flag decides alone: only a value that parses as true turns the format
            // on. "false" or an unparsable value leaves it off and skips the default below.
            // Without the flag, a first argument of "activate" or "build", in any case, turns it
            // on.
            if (CLCommand.ContainsParam(args, UseMsBuildMessageFormat))
            {
                if (bool.TryParse(CLCommand.GetParamValue(args, UseMsBuildMessageFormat), out bool isMsBuild))
                    if (isMsBuild)
                        GalbeRioConsole.UseMsBuildMessageFormat();
            }
            else if ("activate".Equals(args.FirstOrDefault(), StringComparison.OrdinalIgnoreCase) || "build".Equals(args.FirstOrDefault(), StringComparison.OrdinalIgnoreCase))
                GalbeRioConsole.UseMsBuildMessageFormat();

            try
            {
                // Verbosity is set before any later step can fail, so WriteError in the catch
                // blocks already honors it.
                GalbeRioConsole.UseVerbose(CLCommand.ContainsParam(args, VerboseOption));

                var ad = Assembly.GetEntryAssembly();

                // Two candidate license paths: one under the user's AppData folder, one beside the
                // executable.
                var licenseFilePath = Environment.ExpandEnvironmentVariables("%AppData%\\SelraTix Dev\\license.txt");
                var licenseFileDefaultPath = Path.Combine(Path.GetDirectoryName(ad.Location), "license.txt");
                var baseSecHeader = GalbeRioResources.SecurityHeader;

                // "using var" disposes the certificate when the try block ends, after Execute has
                // returned.
                using var publicKey = X509CertificateLoader.LoadCertificate(GalbeRioResources.SelraTixCert);
                var key = new X509SecurityKey(publicKey);
                var licenseManager = new LicenseManager(licenseFilePath, licenseFileDefaultPath, baseSecHeader, key);

                // All four commands are registered under ICLCommand. The stopwatch started at the
                // top of Main is registered as a singleton, so resolved services share that same
                // instance.
                new ServiceCollection()
                    .AddSingleton<ICLCommand, BuildCommand>()
                    .AddSingleton<ICLCommand, ActivateCommand>()
                    .AddSingleton<ICLCommand, HelpCommand>()
                    .AddSingleton<ICLCommand, VersionCommand>()
                    .AddSingleton<CommandLineExecutor>()
                    .AddSingleton(licenseManager)
                    .AddSingleton(sw)
                    .AddMpPackageBuilder()
                    .AddTelemetry(
                        GalbeRioResources.AppInsightsConnectionString,
                        GalbeRioResources.TelementryControlUrl,
                        GalbeRioResources.SubscriptionKey
                        )
                    .BuildServiceProvider()
                    .GetService<CommandLineExecutor>()
                    .Execute(args);
            }
            catch (CommandExecutionException cex)
            {
                // When RequiresLogging is false, the command fails silently with exit code 1.
                if (cex.RequiresLogging)
                    GalbeRioConsole.WriteError(cex);
                return 1;
            }
            catch (UnsupportedCLArgException ex)
            {
                // The error message gets a pointer to the help command appended.
                GalbeRioConsole.WriteError(ex.Message + " See \"galberio help\".");
                return 1;
            }
            catch (Exception ex)
            {
                GalbeRioConsole.WriteError(ex);
                return 1;
            }

            // The stopwatch is stopped only on the success path; every failure returns before this
            // line.
            sw.Stop();
            return 0;
        }
    }
}
