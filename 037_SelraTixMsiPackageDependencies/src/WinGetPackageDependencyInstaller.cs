/*
 * Installs a dependency by running winget.exe with the arguments that follow the script's leading
 * word, and forwards each non-empty output and error line to the session log. Exit codes 0 and
 * 3010 count as success. Any other code is turned into a message through a table of known winget
 * result codes, and any exception, such as winget.exe not being found, becomes the message as
 * well. Install returns true exactly when no message was set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Deployment.WindowsInstaller;

namespace SelraTix.Msi.PackageDependencies
{
    /// <summary>
    /// Internal; it is reached through PackageDependencyInstaller, which creates it and passes only
    /// scripts that begin with winget.
    /// </summary>
    internal class WinGetPackageDependencyInstaller : IPackageDependencyInstaller
    {
        /// <summary>
        /// Maps winget result codes to readable text. The codes are written as unsigned hex and
        /// cast unchecked to int because Process.ExitCode is an int and these values exceed
        /// int.MaxValue, so they arrive as negative numbers; without unchecked, the constant
        /// conversion would not compile. Keys must stay unique: the initializer calls Add, so a
        /// duplicate would throw while the class is first initialized and make every use fail.
        /// GetDescription adds a final period to texts that lack one.
        /// </summary>
        private static readonly IDictionary<int, string> ExitCodeDescriptions = new Dictionary<int, string>
        {
            { unchecked((int)0x8A150001), "Internal Error" },
            { unchecked((int)0x8A150002), "Invalid command line arguments" },
            { unchecked((int)0x8A150003), "Executing command failed" },
            { unchecked((int)0x8A150004), "Opening manifest failed" },
            { unchecked((int)0x8A150005), "Cancellation signal received" },
            { unchecked((int)0x8A150006), "Running ShellExecute failed" },
            { unchecked((int)0x8A150007), "Cannot process manifest. The manifest version is higher than supported. Please update the client." },
            { unchecked((int)0x8A150008), "Downloading installer failed" },
            { unchecked((int)0x8A150009), "Cannot write to index; it is a higher schema version" },
            { unchecked((int)0x8A15000A), "The index is corrupt" },
            { unchecked((int)0x8A15000B), "The configured source information is corrupt" },
            { unchecked((int)0x8A15000C), "The source name is already configured" },
            { unchecked((int)0x8A15000D), "The source type is invalid" },
            { unchecked((int)0x8A15000E), "The MSIX file is a bundle, not a package" },
            { unchecked((int)0x8A15000F), "Data required by the source is missing" },
            { unchecked((int)0x8A150010), "None of the installers are applicable for the current system" },
            { unchecked((int)0x8A150011), "The installer file's hash does not match the manifest" },
            { unchecked((int)0x8A150012), "The source name does not exist" },
            { unchecked((int)0x8A150013), "The source location is already configured under another name" },
            { unchecked((int)0x8A150014), "No packages found" },
            { unchecked((int)0x8A150015), "No sources are configured" },
            { unchecked((int)0x8A150016), "Multiple packages found matching the criteria" },
            { unchecked((int)0x8A150017), "No manifest found matching the criteria" },
            { unchecked((int)0x8A150018), "Failed to get Public folder from source package" },
            { unchecked((int)0x8A150019), "Command requires administrator privileges to run" },
            { unchecked((int)0x8A15001A), "The source location is not secure" },
            { unchecked((int)0x8A15001B), "The Microsoft Store client is blocked by policy" },
            { unchecked((int)0x8A15001C), "The Microsoft Store app is blocked by policy" },
            { unchecked((int)0x8A15001D), "The feature is currently under development. It can be enabled using winget settings." },
            { unchecked((int)0x8A15001E), "Failed to install the Microsoft Store app" },
            { unchecked((int)0x8A15001F), "Failed to perform auto complete" },
            { unchecked((int)0x8A150020), "Failed to initialize YAML parser" },
            { unchecked((int)0x8A150021), "Encountered an invalid YAML key" },
            { unchecked((int)0x8A150022), "Encountered a duplicate YAML key" },
            { unchecked((int)0x8A150023), "Invalid YAML operation" },
            { unchecked((int)0x8A150024), "Failed to build YAML doc" },
            { unchecked((int)0x8A150025), "Invalid YAML emitter state" },
            { unchecked((int)0x8A150026), "Invalid YAML data" },
            { unchecked((int)0x8A150027), "LibYAML error" },
            { unchecked((int)0x8A150028), "Manifest validation succeeded with warning" },
            { unchecked((int)0x8A150029), "Manifest validation failed" },
            { unchecked((int)0x8A15002A), "Manifest is invalid" },
            { unchecked((int)0x8A15002B), "No applicable update found" },
            { unchecked((int)0x8A15002C), "winget upgrade --all completed with failures" },
            { unchecked((int)0x8A15002D), "Installer failed security check" },
            { unchecked((int)0x8A15002E), "Download size does not match expected content length" },
            { unchecked((int)0x8A15002F), "Uninstall command not found" },
            { unchecked((int)0x8A150030), "Running uninstall command failed" },
            { unchecked((int)0x8A150031), "ICU break iterator error" },
            { unchecked((int)0x8A150032), "ICU casemap error" },
            { unchecked((int)0x8A150033), "ICU regex error" },
            { unchecked((int)0x8A150034), "Failed to install one or more imported packages" },
            { unchecked((int)0x8A150035), "Could not find one or more requested packages" },
            { unchecked((int)0x8A150036), "Json file is invalid" },
            { unchecked((int)0x8A150037), "The source location is not remote" },
            { unchecked((int)0x8A150038), "The configured rest source is not supported" },
            { unchecked((int)0x8A150039), "Invalid data returned by rest source" },
            { unchecked((int)0x8A15003A), "Operation is blocked by Group Policy" },
            { unchecked((int)0x8A15003B), "Rest source internal error" },
            { unchecked((int)0x8A15003C), "Invalid rest source url" },
            { unchecked((int)0x8A15003D), "Unsupported MIME type returned by rest source" },
            { unchecked((int)0x8A15003E), "Invalid rest source contract version" },
            { unchecked((int)0x8A15003F), "The source data is corrupted or tampered" },
            { unchecked((int)0x8A150040), "Error reading from the stream" },
            { unchecked((int)0x8A150041), "Package agreements were not agreed to" },
            { unchecked((int)0x8A150042), "Error reading input in prompt" },
            { unchecked((int)0x8A150043), "The search request is not supported by one or more sources" },
            { unchecked((int)0x8A150044), "The rest source endpoint is not found." },
            { unchecked((int)0x8A150045), "Failed to open the source." },
            { unchecked((int)0x8A150046), "Source agreements were not agreed to" },
            { unchecked((int)0x8A150047), "Header size exceeds the allowable limit of 1024 characters. Please reduce the size and try again." },
            { unchecked((int)0x8A150048), "Missing resource file" },
            { unchecked((int)0x8A150049), "Running MSI install failed" },
            { unchecked((int)0x8A15004A), "Arguments for msiexec are invalid" },
            { unchecked((int)0x8A15004B), "Failed to open one or more sources" },
            { unchecked((int)0x8A15004C), "Failed to validate dependencies" },
            { unchecked((int)0x8A15004D), "One or more package is missing" },
            { unchecked((int)0x8A15004E), "Invalid table column" },
            { unchecked((int)0x8A15004F), "The upgrade version is not newer than the installed version" },
            { unchecked((int)0x8A150050), "Upgrade version is unknown and override is not specified" },
            { unchecked((int)0x8A150051), "ICU conversion error" },
            { unchecked((int)0x8A150052), "Failed to install portable package" },
            { unchecked((int)0x8A150053), "Volume does not support reparse points." },
            { unchecked((int)0x8A150054), "Portable package from a different source already exists." },
            { unchecked((int)0x8A150055), "Unable to create symlink, path points to a directory." },
            { unchecked((int)0x8A150056), "The installer cannot be run from an administrator context." },
            { unchecked((int)0x8A150057), "Failed to uninstall portable package" },
            { unchecked((int)0x8A150058), "Failed to validate DisplayVersion values against index." },
            { unchecked((int)0x8A150059), "One or more arguments are not supported." },
            { unchecked((int)0x8A15005A), "Embedded null characters are disallowed for SQLite" },
            { unchecked((int)0x8A15005B), "Failed to find the nested installer in the archive." },
            { unchecked((int)0x8A15005C), "Failed to extract archive." },
            { unchecked((int)0x8A15005D), "Invalid relative file path to nested installer provided." },
            { unchecked((int)0x8A15005E), "The server certificate did not match any of the expected values." },
            { unchecked((int)0x8A15005F), "Install location must be provided." },
            { unchecked((int)0x8A150060), "Archive malware scan failed." },
            { unchecked((int)0x8A150061), "Found at least one version of the package installed." },
            { unchecked((int)0x8A150062), "A pin already exists for the package." },
            { unchecked((int)0x8A150063), "There is no pin for the package." },
            { unchecked((int)0x8A150064), "Unable to open the pin database." },
            { unchecked((int)0x8A150065), "One or more applications failed to install" },
            { unchecked((int)0x8A150066), "One or more applications failed to uninstall" },
            { unchecked((int)0x8A150067), "One or more queries did not return exactly one match" },
            { unchecked((int)0x8A150068), "The package has a pin that prevents upgrade." },
            { unchecked((int)0x8A150069), "The package currently installed is the stub package" },
            { unchecked((int)0x8A15006A), "  Application shutdown signal received" },
            { unchecked((int)0x8A15006B), "Failed to download package dependencies." },
            { unchecked((int)0x8A15006C), "Failed to download package. Download for offline installation is prohibited." },
            { unchecked((int)0x8A15006D), "A required service is busy or unavailable. Try again later." },
            { unchecked((int)0x8A150101), "Application is currently running. Exit the application then try again." },
            { unchecked((int)0x8A150102), "Another installation is already in progress. Try again later." },
            { unchecked((int)0x8A150103), "One or more file is being used. Exit the application then try again." },
            { unchecked((int)0x8A150104), "This package has a dependency missing from your system." },
            { unchecked((int)0x8A150105), "There's no more space on your PC. Make space, then try again." },
            { unchecked((int)0x8A150106), "There's not enough memory available to install. Close other applications then try again." },
            { unchecked((int)0x8A150107), "This application requires internet connectivity. Connect to a network then try again." },
            { unchecked((int)0x8A150108), "This application encountered an error during installation. Contact support." },
            { unchecked((int)0x8A150109), "Restart your PC to finish installation." },
            { unchecked((int)0x8A15010A), "Unknown" },
            { unchecked((int)0x8A15010B), "Your PC will restart to finish installation." },
            { unchecked((int)0x8A15010C), "You cancelled the installation." },
            { unchecked((int)0x8A15010D), "Another version of this application is already installed." },
            { unchecked((int)0x8A15010E), "A higher version of this application is already installed." },
            { unchecked((int)0x8A15010F), "Organization policies are preventing installation. Contact your admin." },
            { unchecked((int)0x8A150110), "Failed to install package dependencies." },
            { unchecked((int)0x8A150111), "Application is currently in use by another application." },
            { unchecked((int)0x8A150112), "Invalid parameter." },
            { unchecked((int)0x8A150113), "Package not supported by the system." },
            { unchecked((int)0x8A150114), "The installer does not support upgrading an existing package." },
            { unchecked((int)0x8A150201), "The Apps and Features Entry for the package could not be found." },
            { unchecked((int)0x8A150202), "The install location is not applicable." },
            { unchecked((int)0x8A150203), "The install location could not be found." },
            { unchecked((int)0x8A150204), "The hash of the existing file did not match." },
            { unchecked((int)0x8A150205), "File not found." },
            { unchecked((int)0x8A150206), "The file was found but the hash was not checked." },
            { unchecked((int)0x8A150207), "The file could not be accessed." },
            { unchecked((int)0x8A15C001), "The configuration file is invalid." },
            { unchecked((int)0x8A15C002), "The YAML syntax is invalid." },
            { unchecked((int)0x8A15C003), "A configuration field has an invalid type." },
            { unchecked((int)0x8A15C004), "The configuration has an unknown version." },
            { unchecked((int)0x8A15C005), "An error occurred while applying the configuration." },
            { unchecked((int)0x8A15C006), "The configuration contains a duplicate identifier." },
            { unchecked((int)0x8A15C007), "The configuration is missing a dependency." },
            { unchecked((int)0x8A15C008), "The configuration has an unsatisfied dependency." },
            { unchecked((int)0x8A15C009), "An assertion for the configuration unit failed." },
            { unchecked((int)0x8A15C00A), "The configuration was manually skipped." },
            { unchecked((int)0x8A15C00B), "A warning was thrown and the user declined to continue execution." },
            { unchecked((int)0x8A15C00C), "The dependency graph contains a cycle which cannot be resolved." },
            { unchecked((int)0x8A15C00D), "The configuration has an invalid field value." },
            { unchecked((int)0x8A15C00E), "The configuration is missing a field." },
            { unchecked((int)0x8A15C101), "The configuration unit was not installed." },
            { unchecked((int)0x8A15C102), "The configuration unit could not be found." },
            { unchecked((int)0x8A15C103), "Multiple matches were found for the configuration unit specify the module to select the correct one." },
            { unchecked((int)0x8A15C104), "The configuration unit failed while attempting to get the current system state." },
            { unchecked((int)0x8A15C105), "The configuration unit failed while attempting to test the current system state." },
            { unchecked((int)0x8A15C106), "The configuration unit failed while attempting to apply the desired state." },
            { unchecked((int)0x8A15C107), "The module for the configuration unit is available in multiple locations with the same version." },
            { unchecked((int)0x8A15C108), "Loading the module for the configuration unit failed." },
            { unchecked((int)0x8A15C109), "The configuration unit returned an unexpected result during execution." },
            { unchecked((int)0x8A15C10A), "A unit contains a setting that requires the config root." },
            { unchecked((int)0x8A15C10B), "Loading the module for the configuration unit failed because it requires administrator privileges to run." }
        };

        /// <summary>
        /// Runs winget synchronously and reports the result. errorMessage is null on success; on
        /// failure it always holds text, because every failure path puts the display name into the
        /// message.
        /// </summary>
        public bool Install(Session session, string installScript, string displayName, out string errorMessage)
        {
            // Starting from null lets the final check treat a message that was never set as
            // success; the exit-code branch and the catch both overwrite it.
            errorMessage = null;
            try
            {
                using (Process process = new Process())
                {
                    // Found through the normal executable search; when it cannot be found, Start
                    // throws and the catch turns the exception into the message.
                    process.StartInfo.FileName = "winget.exe";
                    // TrimStart with a char array strips leading characters from the set w, i, n,
                    // g, e, t rather than the word as a unit, and the second TrimStart removes the
                    // spaces after it. Example: winget install --id Git.Git -e becomes install
                    // --id Git.Git -e, which is passed on as written with no added quoting.
                    process.StartInfo.Arguments = installScript.TrimStart("winget".ToCharArray()).TrimStart();
                    // Output can only be redirected when the process is created directly, and
                    // CreateNoWindow keeps a console window from appearing during the install.
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.EnableRaisingEvents = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;
                    // Handlers run on background threads as lines arrive. Standard output and
                    // standard error lines both go to the session log, so winget's progress and
                    // its errors appear together in the installer log.
                    process.OutputDataReceived += (sender, evt) =>
                    {
                        if (!string.IsNullOrEmpty(evt.Data))
                            PackageDependenciesLogger.Log(session, evt.Data);
                    };
                    process.ErrorDataReceived += (sender, evt) =>
                    {
                        if (!string.IsNullOrEmpty(evt.Data))
                            PackageDependenciesLogger.Log(session, evt.Data);
                    };
                    process.Start();
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();

                    // Blocks with no timeout until winget exits. The parameterless overload also
                    // waits until the redirected streams have been read to the end, so no log line
                    // arrives after the exit code is checked.
                    process.WaitForExit();
                    process.CancelOutputRead();
                    process.CancelErrorRead();

                    // Only 0 and 3010 are accepted; any other code, including the negative winget
                    // result codes, becomes a message. Example: exit code 0x8A150014 read as an
                    // int is found in the table and gives Installation of "Git" failed with error:
                    // No packages found.
                    if (process.ExitCode != 0 && process.ExitCode != 3010)
                        errorMessage = $"Installation of \"{displayName}\" failed with error: {GetDescription(process.ExitCode)}";
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as one from Start when the executable is missing, is
                // reported through errorMessage instead of escaping into the installer session.
                errorMessage = $"Installation of \"{displayName}\" failed with error: {ex.Message}";
            }

            // True only when no message was set, which means exit code 0 or 3010 and no exception.
            return string.IsNullOrEmpty(errorMessage);
        }

        /// <summary>
        /// Looks up the text for an exit code and makes it end with a period; a code not in the
        /// table, such as 1, gives Unknown error.
        /// </summary>
        private string GetDescription(int exitCode)
        {
            if (!ExitCodeDescriptions.TryGetValue(exitCode, out var message))
                return "Unknown error.";

            // Example: No packages found becomes No packages found., while a text that already
            // ends in a period is returned unchanged.
            if (!message.EndsWith("."))
                message += ".";

            return message;
        }
    }
}
