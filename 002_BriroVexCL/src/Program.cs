using System;
using System.Reflection;
using BriroVex;
using SelraTix.CLBase;
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.Services;
using SelraTix.Templates;
using SelraTix.Updates;

namespace BriroVexCL
{
    /// <summary>
    /// The start of mrp. A failure prints its message; the ones that ask for it
    /// (ExceptionWithReadKey, a CommandExecutionException with WaitOnError) then wait for a key, so the message
    /// stays readable in a console window that closes on exit.
    /// </summary>
    public static class Program
    {
        private static bool _initialized;

        public static int Main(string[] args)
        {
            try
            {
                Init();
                new CommandLineExecutor().Execute(args);
                return 0;
            }
            catch (ExceptionWithReadKey e)
            {
                Console.Error.WriteLine(e.Message);
                WaitForKey();
            }
            catch (CommandExecutionException e)
            {
                Console.Error.WriteLine(e.Message);
                if (e.WaitOnError)
                {
                    WaitForKey();
                }
            }
            catch (Exception e)
            {
                SelraTix.Logging.Logger.Error("mrp failed", e);
                Console.Error.WriteLine(e.Message);
            }

            return 1;
        }

        /// <summary>
        /// Registers what the commands and the services under them find through DependencyManager; runs once per
        /// process.
        /// </summary>
        public static void Init()
        {
            if (_initialized)
            {
                return;
            }

            var version = Assembly.GetExecutingAssembly().GetName().Version;
            SelraTix.Logging.Logger.Configure("mrp", version);

            DependencyManager.Register(new MrpFilesAndDirectories());
            DependencyManager.Register(new UpdatesSettings());
            DependencyManager.Register(typeof(IFileImportService), new FileImportService());
            DependencyManager.Register(new RegistryImportService());
            DependencyManager.Register(new PathToKeySearchService());
            DependencyManager.Register(new CustomActionService());
            DependencyManager.Register(new TemplateService());
            DependencyManager.Register(new LicenseManager("BriroVex", version, "SelraTix.Resources.SelraTix.cer"));
            ValidateLicense();
            _initialized = true;
        }

        /// <summary>
        /// Validates the user's licence file (the one activateLicense writes) with the registered licence manager, as
        /// the apps do at start; without a valid file mrp runs with no licence.
        /// </summary>
        public static void ValidateLicense()
        {
            DependencyManager.Find<LicenseManager>().ValidateFromFile(DependencyManager.Find<MrpFilesAndDirectories>().LicenseFilePath);
        }

        /// <summary>
        /// Only an interactive console can wait; with redirected input there is no key to read.
        /// </summary>
        private static void WaitForKey()
        {
            if (!Console.IsInputRedirected)
            {
                Console.Error.WriteLine("Press any key to exit...");
                Console.ReadKey(true);
            }
        }
    }
}
