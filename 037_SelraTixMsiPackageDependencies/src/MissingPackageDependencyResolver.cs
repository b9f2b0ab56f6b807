/*
 * Works out which package dependencies an installer session still lacks. The dependencies come
 * either from the MP_PackageDependencies table of the session database or from one entry the
 * caller supplies, and they are checked in ascending Ordering. A dependency with a detection
 * script is found by running that script in PowerShell, and only a last output line that parses as
 * true counts. A dependency without one is found by matching its name pattern and minimum version
 * against display names and versions under the machine's Uninstall registry keys. The registry is
 * read at most once per check and shared by all name-pattern dependencies, and every dependency
 * not found is logged and returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;

namespace SelraTix.Msi.PackageDependencies
{
    public class MissingPackageDependencyResolver
    {
        /// <summary>
        /// Read under the local machine hive in both the 32-bit and 64-bit registry views; entries
        /// under the current-user hive are not looked at.
        /// </summary>
        private const string InstalledAppRegistrySubKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Checks a single dependency without reading the session table; the result holds that
        /// dependency when it is not found and is empty otherwise.
        /// </summary>
        public static List<PackageDependency> FindMissingDependency(Session session, PackageDependency packageDependency)
        {
            var packageDependencies = new List<PackageDependency>(capacity: 1)
            {
                packageDependency
            };
            return FindMissingDependencies(session, packageDependencies);
        }

        /// <summary>
        /// Checks every row of MP_PackageDependencies; when the table is absent, the input list is
        /// empty and so is the result.
        /// </summary>
        public static List<PackageDependency> FindMissingDependencies(Session session)
        {
            List<PackageDependency> packageDependencies = ReadPackageDependencies(session);
            return FindMissingDependencies(session, packageDependencies);
        }

        /// <summary>
        /// The result keeps the Ordering sequence. OrderBy is stable, so rows with equal Ordering,
        /// including unparsable values that became 0, stay in table order.
        /// </summary>
        private static List<PackageDependency> FindMissingDependencies(Session session, List<PackageDependency> packageDependencies)
        {
            List<PackageDependency> missingPackageDependencies = new List<PackageDependency>();
            // Filled lazily on the first dependency that has no detection script and then reused,
            // so the registry is scanned at most once, and not at all when every dependency has a
            // script.
            List<InstalledApp> installedApps = null;
            foreach (PackageDependency packageDependency in packageDependencies.OrderBy(p => p.Ordering))
            {
                // Detect missing dependency
                if (string.IsNullOrEmpty(packageDependency.DetectionScript))
                {
                    // Use name pattern for detection
                    if (installedApps == null) installedApps = GatherInstalledApps();
                    if (!MatchByNamePattern(packageDependency, installedApps))
                    {
                        // The log names the minimum version only when one was set, because an
                        // empty MinVersion accepts any installed version.
                        if (!string.IsNullOrEmpty(packageDependency.MinVersion))
                            PackageDependenciesLogger.Log(session, $"Package dependency not found: {packageDependency.DisplayName} with minimum version {packageDependency.MinVersion}.");
                        else
                            PackageDependenciesLogger.Log(session, $"Package dependency not found: {packageDependency.DisplayName}.");
                        missingPackageDependencies.Add(packageDependency);
                    }
                }
                else
                {
                    // Use detection script for detection
                    if (!MatchByDetectionScript(session, packageDependency))
                    {
                        PackageDependenciesLogger.Log(session, $"Package dependency not found: {packageDependency.DisplayName}.");
                        missingPackageDependencies.Add(packageDependency);
                    }
                }
            }
            return missingPackageDependencies;
        }

        /// <summary>
        /// Returns true at the first registry entry whose name and version both match. An empty
        /// NamePattern never matches, so such a dependency is always reported missing on this path.
        /// </summary>
        private static bool MatchByNamePattern(PackageDependency packageDependency, IEnumerable<InstalledApp> installedApps)
        {
            bool match = false;

            foreach (InstalledApp installedApp in installedApps)
            {
                if (IsNameMatch(installedApp.DisplayName, packageDependency.NamePattern) &&
                    IsVersionMatch(installedApp.DisplayVersion, packageDependency.MinVersion))
                {
                    match = true;
                    break;
                }
            }

            return match;
        }

        /// <summary>
        /// Runs the dependency's script with $name, $displayName and $minVersion set from the
        /// dependency. It reports installed only when the last non-empty line on standard output
        /// parses as true; the exit code and anything on standard error do not change the result.
        /// </summary>
        private static bool MatchByDetectionScript(Session session, PackageDependency packageDependency)
        {
            // Prepare detection script
            var script = packageDependency.DetectionScript;
            // Each call either rewrites an existing single-quoted assignment or prepends a new
            // line. When none of the three were present, the script then starts with $minVersion,
            // $displayName and $name in that order, because each addition goes in front of the
            // previous one.
            script = AddParamToScript(script, "$name", packageDependency.NamePattern);
            script = AddParamToScript(script, "$displayName", packageDependency.DisplayName);
            script = AddParamToScript(script, "$minVersion", packageDependency.MinVersion);

            // Serialize and encode script as Base64 encoded string so we can pass it to PowerShell via the command line 
            var bytes = Encoding.Unicode.GetBytes(script);
            // -EncodedCommand expects Base64 of UTF-16LE text, which is what Encoding.Unicode
            // produces, and the script then needs no quoting on the command line.
            var encodedScript = Convert.ToBase64String(bytes);

            using (Process process = new Process())
            {
                // Start a PowerShell process
                var path = Environment.ExpandEnvironmentVariables(@"%SystemRoot%\sysnative\WindowsPowerShell\v1.0\powershell.exe");
                // The sysnative alias exists only for a 32-bit process on 64-bit Windows; in every
                // other case the bare name is resolved through the normal executable search.
                process.StartInfo.FileName = File.Exists(path) ? path : "powershell.exe"; // sysnative (64-bit), otherwise 32-bit system
                process.StartInfo.Arguments = $"-NoProfile -WindowStyle Hidden -ExecutionPolicy ByPass -EncodedCommand {encodedScript}";
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.EnableRaisingEvents = true;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;

                // Shared with the output handler below, which overwrites it on every non-empty
                // line, so only the final line decides the result.
                string lastOutput = String.Empty;
                // The last output from PowerShell is expected to be boolean or convertible to boolean

                process.OutputDataReceived += (NotUsed, evt) =>
                {
                    // Null marks the end of the stream and empty lines are skipped, so a trailing
                    // blank line cannot replace the result.
                    if (evt.Data != null && evt.Data.Length > 0)
                    {
                        lastOutput = evt.Data;
                        PackageDependenciesLogger.Log(session, evt.Data);
                    }
                };
                // Error lines are only logged and never touch lastOutput, so a script that writes
                // errors and then prints True still counts as installed.
                process.ErrorDataReceived += (NotUsed, evt) =>
                {
                    if (evt.Data != null && evt.Data.Length > 0)
                    {
                        PackageDependenciesLogger.Log(session, evt.Data);
                    }
                };

                // Run detection script and wait until it finishes
                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // The parameterless WaitForExit also waits for the asynchronous output handlers to
                // reach the end of the streams, so lastOutput holds the final line once it
                // returns. No timeout is set, so this waits as long as the script runs.
                process.WaitForExit();
                process.CancelOutputRead();
                process.CancelErrorRead();

                // Parse the result from the last output
                // Only text that bool.TryParse accepts counts, such as "True" or "false" in any
                // letter case. Any other last line, or no output at all, means not installed.
                return bool.TryParse(lastOutput, out var result) && result;
            }
        }

        /// <summary>
        /// Collects each Uninstall subkey that has a non-empty DisplayName, from both registry
        /// views; DisplayVersion may be null. The same product can be listed more than once, which
        /// does not change the outcome because matching stops at the first hit.
        /// </summary>
        private static List<InstalledApp> GatherInstalledApps()
        {
            List<InstalledApp> installedApps = new List<InstalledApp>();

            RegistryView[] registryViews = { RegistryView.Registry32, RegistryView.Registry64 };
            foreach (RegistryView registryView in registryViews)
            {
                using (RegistryKey localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                using (RegistryKey installedAppKey = localMachine.OpenSubKey(InstalledAppRegistrySubKey))
                {
                    foreach (var subKeyName in installedAppKey.GetSubKeyNames())
                    {
                        using (RegistryKey subKey = installedAppKey.OpenSubKey(subKeyName))
                        {
                            // OpenSubKey returns null when a listed subkey no longer exists, for
                            // example when it was removed between listing and opening, so such
                            // entries are skipped.
                            if (subKey == null)
                                continue;

                            string displayName = subKey.GetValue("DisplayName")?.ToString();
                            // Entries without a DisplayName cannot be matched by name, so they are
                            // left out of the list.
                            if (string.IsNullOrEmpty(displayName))
                                continue;

                            string displayVersion = subKey.GetValue("DisplayVersion")?.ToString();
                            installedApps.Add(new InstalledApp
                            {
                                DisplayName = displayName,
                                DisplayVersion = displayVersion
                            });
                        }
                    }
                }
            }

            return installedApps;
        }

        /// <summary>
        /// Holds only the two registry values that the name and version checks read.
        /// </summary>
        private class InstalledApp
        {
            public string DisplayName { get; set; }

            public string DisplayVersion { get; set; }
        }

        // Add value to a script. When the parameter is already defined it is replaced by the value.
        private static string AddParamToScript(string script, string paramName, string paramValue)
        {
            // Single quotes are doubled, which is how PowerShell escapes them inside a
            // single-quoted string. A null value interpolates as an empty string, so
            // $minVersion='' is written when no minimum version is set.
            string escapedValue = paramValue?.Replace("'", "''");
            // The leading backslash escapes the $ of the name inside the pattern, which finds name
            // = '...' with optional spaces and takes the text up to the first closing quote. The
            // replacement uses a match evaluator, so the value is inserted literally and a $
            // inside it is not read as a substitution. Every matching assignment is rewritten: for
            // example, $name = 'x' becomes $name='Git'.
            if (Regex.IsMatch(script, @"(\" + paramName + @"\s*=\s*'\s*)(.*?)(')"))
            {
                // Replace
                script = Regex.Replace(script, @"(\" + paramName + @"\s*=\s*'\s*)(.*?)(')", match => $"{paramName}='{escapedValue}'");
            }
            else
            {
                // Add
                script = $"{paramName}='{escapedValue}'" + Environment.NewLine + script;
            }

            return script;
        }

        /// <summary>
        /// First tries exact equality ignoring case, then the pattern as an unanchored regex
        /// ignoring case, so Git also matches GitHub Desktop. An invalid pattern throws inside
        /// Regex.IsMatch, and that is treated as no match.
        /// </summary>
        private static bool IsNameMatch(string nameFromRegistry, string nameFromArgs)
        {
            if (string.IsNullOrEmpty(nameFromArgs))
                return false;

            if (string.IsNullOrEmpty(nameFromRegistry))
                return false;

            if (nameFromRegistry.Equals(nameFromArgs, StringComparison.OrdinalIgnoreCase))
                return true;

            try
            {
                return Regex.IsMatch(nameFromRegistry, nameFromArgs, RegexOptions.IgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A missing minimum version accepts any entry, even one with no version. Otherwise both
        /// strings must parse as System.Version with two to four numeric parts, or the match fails;
        /// a registry version of null, 8 or 2.40 (x64) fails. Comparison goes part by part and an
        /// unset part counts lowest: 2.40.1 against 2.39 is true, but 1.2 against 1.2.0 is false.
        /// </summary>
        private static bool IsVersionMatch(string versionFromRegistry, string versionFromArgs)
        {
            if (string.IsNullOrEmpty(versionFromArgs))
                return true;

            try
            {
                var version = new Version(versionFromRegistry);
                var expectedVersion = new Version(versionFromArgs);

                return version >= expectedVersion;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Turns every row of MP_PackageDependencies into a PackageDependency, reading columns by
        /// name; a null cell becomes a null string.
        /// </summary>
        private static List<PackageDependency> ReadPackageDependencies(Session session)
        {
            var packageDependencies = new List<PackageDependency>();

            if (session.Database.Tables["MP_PackageDependencies"] == null)
                return packageDependencies; // Missing table, package doesn't specify dependencies

            PackageDependenciesLogger.Log(session, "Reading dependencies from MP_PackageDependencies table.");
            using (View view = session.Database.OpenView("SELECT * FROM `MP_PackageDependencies`"))
            {
                view.Execute();
                Record record = view.Fetch();
                // Fetch returns null after the last row. Each record is disposed before the next
                // one is fetched.
                while (record != null)
                {
                    using (record)
                    {
                        var packageDependency = new PackageDependency(
                            namePattern: record["NamePattern"]?.ToString(),
                            displayName: record["DisplayName"]?.ToString(),
                            minVersion: record["MinVersion"]?.ToString(),
                            detectionScript: record["DetectionScript"]?.ToString(),
                            installScript: record["InstallScript"]?.ToString(),
                            ordering: record["Ordering"]?.ToString()
                        );

                        packageDependencies.Add(packageDependency);
                    }
                    record = view.Fetch();
                }
            }

            return packageDependencies;
        }
    }
}
