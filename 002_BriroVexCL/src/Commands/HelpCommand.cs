using System;

namespace BriroVexCL.Commands
{
    /// <summary>
    /// help: prints the commands and their arguments.
    /// </summary>
    public class HelpCommand : CLCommand
    {
        public override string CommandName => "help";

        public override void Execute(string[] args)
        {
            Console.WriteLine("Usage: mrp.exe <command> [arguments]");
            Console.WriteLine();
            Console.WriteLine("Commands:");
            Console.WriteLine("  captureSnapshots -output <snapshot file> [-path <folder>] [-registry <key>]");
            Console.WriteLine("      Captures the file system under the folder (default: the system drive) and the registry under");
            Console.WriteLine("      the key (default: HKEY_LOCAL_MACHINE and HKEY_CURRENT_USER, Windows only) into a snapshot file.");
            Console.WriteLine("  buildMsi -before <snapshot file> -after <snapshot file> -output <msi> [-productName <name>]");
            Console.WriteLine("           [-productVersion <version>] [-manufacturer <name>] [-platform x86|x64]");
            Console.WriteLine("           [-cab internal|external] [-compression None|Min|Normal|Max] [-noCab]");
            Console.WriteLine("      Builds an MSI from the files, folders and registry values that are new or changed in the");
            Console.WriteLine("      second snapshot. Needs a Pro license.");
            Console.WriteLine("  applyTemplate -msi <msi> -template <name>");
            Console.WriteLine("      Applies a template from %AppData%\\SelraTix\\Templates to the MSI.");
            Console.WriteLine("  activateLicense -key <license key> -email <email>");
            Console.WriteLine("      Activates a license.");
            Console.WriteLine("  msixValidate -path <msix>");
            Console.WriteLine("      Validates an MSIX package and lists what is wrong with it.");
            Console.WriteLine("  disableUpdates true|false");
            Console.WriteLine("      Turns the update check off (true) or on (false).");
            Console.WriteLine("  PSADTtoIntunewin -Path <Deploy-Application.ps1>");
            Console.WriteLine("      Converts a PSADT package to an .intunewin file with the Microsoft Win32 Content Prep Tool.");
            Console.WriteLine("  help");
            Console.WriteLine("      Shows this text.");
        }
    }
}
