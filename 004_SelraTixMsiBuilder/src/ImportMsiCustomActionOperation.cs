/*
 * Turns a package's custom action settings into rows of the MSI CustomAction, Binary,
 * InstallExecuteSequence and MPPackageDependencies tables held by the BuilderContext. Build checks
 * each category in a fixed order and hands it to a dedicated method. Most categories are rewritten
 * as MsiCustomActionDll descriptions that point at a helper DLL in the entry assembly's "Custom
 * Actions" folder, and these then go through CreateCustomActionRowsForDll. Each action reaches
 * InstallExecuteSequence through CreateCustomActionSequenceRow, which resolves start, end or
 * explicit positions. GetSequenceBeforeAction finds the next slot below a named standard action.
 * Because positions are computed from rows already in the table, the order of calls in Build
 * shapes how actions placed before the same standard action are laid out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
    /// <summary>
    /// Apart from a CustomActionService it holds no state; every helper is static and writes only
    /// through the BuilderContext passed to Build.
    /// </summary>
    internal class ImportMsiCustomActionOperation : IMsiBuildOperation
    {
        // Custom action type values written to the CustomAction table
        private const int DllType = 1;
        /// <summary>
        /// Type 51 sets the property named in Source to the formatted text in Target; every
        /// set-property row written here uses it.
        /// </summary>
        private const int SetPropertyType = 51;
        /// <summary>
        /// Base type for EXE actions. GetExeType ORs flags onto it: 3090 | 64 = 3154 with
        /// ContinueOnError, and 3154 | 4096 = 7250 when the file also sits under a 64-bit folder.
        /// </summary>
        private const int DeferredExeType = 3090;
        /// <summary>
        /// Base type for every action routed through CreateCustomActionRowsForDll; with
        /// ContinueOnError it becomes 3073 | 64 = 3137.
        /// </summary>
        private const int DeferredDllType = 3073;
        /// <summary>
        /// Neither flag bit is set in the base types, so OR-ing a flag adds exactly its value.
        /// </summary>
        private const int ContinueOnErrorFlag = 64;
        private const int SixtyFourBitFlag = 4096;

        /// <summary>
        /// Used only for the PUBLIC folder action, which Build adds before any action defined by
        /// the package.
        /// </summary>
        private readonly CustomActionService _customActionService = new CustomActionService();

        public void Build(BuilderContext context)
        {
            // Runs ahead of all package-defined custom actions, and only when the context reports
            // that the PUBLIC folder was modified.
            if (context.IsPublicFolderModified)
            {
                context.ProgressCallback.SetMessage("Adding custom action to handle PUBLIC folder modification...");
                _customActionService.AddPublicFolderCustomAction(context.CustomActionTable, context.InstallExecuteSequenceTable);
            }

            // May be null. The null-conditional checks below then skip all six CustomActions
            // categories, while process detection, dependencies, firewall and prompt-apps are read
            // directly from Package.
            var customActions = context.Package.CustomActions;

            if (customActions?.Exe != null &&
                customActions.Exe.IsNotEmpty())
            {
                context.ProgressCallback.SetMessage("Adding EXE custom action(s)...");
                // Each EXE action gets its own rows; its Name is written as given and is not
                // passed through the unique-name generator.
                foreach (var ca in customActions.Exe)
                {
                    CreateCustomActionRowForExe(context,ca);
                }
            }

            if (customActions?.Dll != null &&
                customActions.Dll.IsNotEmpty())
            {
                context.ProgressCallback.SetMessage("Adding DLL custom action(s)...");
                // The whole list is passed at once so that actions sharing a file path also share
                // one Binary row.
                CreateCustomActionRowsForDll(context,customActions.Dll);
            }

            if (customActions?.Powershell != null && 
                customActions.Powershell.IsNotEmpty())
            {
                context.ProgressCallback.SetMessage("Adding custom action(s) to execute PowerShell scripts...");
                CreateCustomActionRowsForPowershell(context,customActions.Powershell);
            }

            if (customActions?.RegisterDll != null &&
                customActions.RegisterDll.IsNotEmpty())
            {
                context.ProgressCallback.SetMessage("Adding custom action(s) to register DLLs...");
                CreateCustomActionRowsForRegisterDll(context, customActions.RegisterDll);
            }

            if (customActions?.InstallDriver != null &&
                customActions.InstallDriver.IsNotEmpty())
            {
                context.ProgressCallback.SetMessage("Adding custom action(s) to install drivers...");
                CreateCustomActionRowsForInstallDriver(context, customActions.InstallDriver);
            }
            
            if (customActions?.SetProperty != null &&
                customActions.SetProperty.IsNotEmpty())
            {
                context.ProgressCallback.SetMessage("Adding custom action(s) to set properties...");
                CreateCustomActionForSetProperty(context, customActions.SetProperty);
            }

            // Detection, dependency checks and prompt-apps all go just before InstallValidate.
            // Each computes its slot from the rows already in the sequence table, including those
            // added by earlier calls here.
            if (context.Package.DetectRunningProcesses.IsNotEmpty())
            {
                context.ProgressCallback.SetMessage("Adding custom action(s) to detect running processes...");
                CreateCustomActionRowsForDetectProcesses(context);
            }

            if (context.Package.PackageDependencies.IsNotEmpty())
            {
                context.ProgressCallback.SetMessage("Adding custom action(s) to detect package dependencies...");
                CreateCustomActionRowsForDetectDependencies(context);
            }

            if (context.Package.FirewallExceptions.IsNotEmpty())
            {
                context.ProgressCallback.SetMessage("Adding custom action(s) to configure firewall exceptions...");
                CreateCustomActionRowsForFirewallExceptions(context, context.Package.FirewallExceptions);
            }

            // Null-conditional, so a package without an install dialog skips this step.
            if (context.Package.InstallDialog?.PromptAppsAfterInstall != null &&
                context.Package.InstallDialog.PromptAppsAfterInstall.IsNotEmpty())
            {
                context.ProgressCallback.SetMessage("Adding custom action(s) to prompt apps after install...");
                CreateCustomActionForPromptAppsAfterInstall(context);
            }
        }

        /// <summary>
        /// Adds two mutually exclusive pairs of immediate actions from the bundled process DLL. One
        /// pair detects running processes when neither MP_DISABLEPROCESSCHECK nor
        /// MP_FORCESTOPPROCESS is set; the other stops them when MP_FORCESTOPPROCESS is set. Each
        /// pair is a DLL action plus a type-51 action that stores the process list in a property
        /// named after the DLL action. Both members of a pair request the same sequence before
        /// InstallValidate.
        /// </summary>
        private static void CreateCustomActionRowsForDetectProcesses(BuilderContext context)
        {
            var cwd = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            var fileName = "MP_DetectRunningProcesses.dll";
            // The path is built from the entry assembly's directory plus a "Custom Actions"
            // subfolder. The Binary row stores it in Data under the plain file name, which both
            // DLL actions below use as Source.
            var filePath = Path.Combine(cwd, "Custom Actions", "MP_DetectRunningProcesses.dll");
            var row = context.BinaryTable.CreateRow();
            row["Name"].Value = fileName;
            row["Data"].Value = filePath;
            context.BinaryTable.AddRow(row);

            // Add row to find running processes
            row = context.CustomActionTable.CreateRow();
            // The set row below must use this generated name as Source, not the base string.
            var name = context.CustomActionTableUCVG.GenerateUniqueFor("MP_DetectRunningProcesses");
            row["Action"].Value = name;
            row["Type"].Value = DllType;
            row["Source"].Value = fileName;
            row["Target"].Value = "DetectRunningProcesses";
            context.CustomActionTable.AddRow(row);

            // Add row to set running processes
            var setRow = context.CustomActionTable.CreateRow();
            var setName = "MP_SetDetectRunningProcesses";
            setRow["Action"].Value = "MP_SetDetectRunningProcesses";
            setRow["Type"].Value = SetPropertyType;
            setRow["Source"].Value = name;
            // Each process entry is passed through ConvertToFormatted, and the results are joined
            // with '|'; two entries give "a|b".
            var formattedValues = context.Package.DetectRunningProcesses.Select(context.ConvertToFormatted);
            setRow["Target"].Value = string.Join("|",formattedValues);
            context.CustomActionTable.AddRow(setRow);

            // Add to the sequence table
            var sequence = GetSequenceBeforeAction(context,"InstallValidate");
            var customActionSequence = new MsiCustomActionSequence(sequence.ToString());
            CreateCustomActionSequenceRow(context, name, "NOT MP_DISABLEPROCESSCHECK AND NOT MP_FORCESTOPPROCESS", customActionSequence);
            CreateCustomActionSequenceRow(context, setName, "NOT MP_DISABLEPROCESSCHECK AND NOT MP_FORCESTOPPROCESS", customActionSequence);

            // Add row to stop running processes
            row = context.CustomActionTable.CreateRow();
            name = context.CustomActionTableUCVG.GenerateUniqueFor("MP_StopRunningProcesses");
            row["Action"].Value = name;
            row["Type"].Value = DllType;
            row["Source"].Value = fileName;
            row["Target"].Value = "StopRunningProcesses";
            context.CustomActionTable.AddRow(row);

            // Add row to set running processes to stop
            setRow = context.CustomActionTable.CreateRow();
            setName = "MP_SetStopRunningProcesses";
            setRow["Action"].Value = "MP_SetStopRunningProcesses";
            setRow["Type"].Value = SetPropertyType;
            setRow["Source"].Value = name;
            // The same process list, joined with '|'.
            setRow["Target"].Value = string.Join("|", context.Package.DetectRunningProcesses);
            context.CustomActionTable.AddRow(setRow);

            // Add to the sequence table
            sequence = GetSequenceBeforeAction(context, "InstallValidate");
            customActionSequence = new MsiCustomActionSequence(sequence.ToString());
            CreateCustomActionSequenceRow(context, name, "MP_FORCESTOPPROCESS", customActionSequence);
            CreateCustomActionSequenceRow(context, setName, "MP_FORCESTOPPROCESS", customActionSequence);
        }

        /// <summary>
        /// Adds one immediate DLL action, sequenced before InstallValidate, that runs on first
        /// install unless MP_SKIPDEPCHECK is set. It also writes each declared dependency as a row
        /// of the MPPackageDependencies table.
        /// </summary>
        private static void CreateCustomActionRowsForDetectDependencies(BuilderContext context)
        {
            var cwd = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            var fileName = "MP_DetectPackageDependencies.dll";
            var filePath = Path.Combine(cwd, "Custom Actions", "MP_DetectPackageDependencies.dll");
            var row = context.BinaryTable.CreateRow();
            row["Name"].Value = fileName;
            row["Data"].Value = filePath;
            context.BinaryTable.AddRow(row);

            // Add row to detect package dependencies
            row = context.CustomActionTable.CreateRow();
            var name = context.CustomActionTableUCVG.GenerateUniqueFor("MP_DetectPackageDependencies");
            row["Action"].Value = name;
            row["Type"].Value = DllType;
            row["Source"].Value = fileName;
            row["Target"].Value = "DetectPackageDependencies";
            context.CustomActionTable.AddRow(row);

            // Add rows in MPPackageDependencies
            for (var i = 0; i < context.Package.PackageDependencies.Count; i++)
            {
                var packageDependency = context.Package.PackageDependencies[i];
                var dependenciesRow = context.MPPackageDependenciesTable.CreateRow();
                // Ordering stores the list index, 0 for the first dependency, which keeps the
                // declared order.
                dependenciesRow["Ordering"].Value = i;
                dependenciesRow["DisplayName"].Value = packageDependency.DisplayName;
                dependenciesRow["NamePattern"].Value = packageDependency.NamePattern;
                dependenciesRow["MinVersion"].Value = packageDependency.MinVersion;

                if (packageDependency.DetectionScript.IsNotEmpty())
                {
                    // The table stores the script's text, not its path. The file is read at build
                    // time, so a missing file throws here.
                    dependenciesRow["DetectionScript"].Value = File.ReadAllText(packageDependency.DetectionScript);
                }

                if (packageDependency.Install?.WinGet != null)
                {
                    // TrimEnd removes the trailing space when Arguments is null or empty; Id
                    // "Example.App" with no arguments yields "winget install Example.App".
                    var script = $"winget install {packageDependency.Install.WinGet.Id} {packageDependency.Install.WinGet.Arguments}".TrimEnd();
                    dependenciesRow["InstallScript"].Value = script;
                }

                context.MPPackageDependenciesTable.AddRow(dependenciesRow);
            }

            // Add to the sequence table
            var sequence = GetSequenceBeforeAction(context,"InstallValidate");
            var customActionSequence = new MsiCustomActionSequence(sequence.ToString());
            // NOT Installed limits the check to first-time installs; setting MP_SKIPDEPCHECK
            // bypasses it.
            CreateCustomActionSequenceRow(context, name, "NOT Installed AND NOT MP_SKIPDEPCHECK", customActionSequence);
        }


        /// <summary>
        /// Writes one CustomAction row for a packaged EXE plus its sequence row. Source is the File
        /// table key that FindFileKey returns for the action's path, and Target carries the
        /// command-line arguments.
        /// </summary>
        private static void CreateCustomActionRowForExe(BuilderContext context, MsiCustomActionExe customAction)
        {
            //Add to the CustomAction table
            var customActionRow = context.CustomActionTable.CreateRow();
            customActionRow["Action"].Value = customAction.Name;
            customActionRow["Type"].Value = GetExeType(customAction, context);
            customActionRow["Source"].Value = context.FindFileKey(customAction.FilePath);
            customActionRow["Target"].Value = customAction.Arguments;
            context.CustomActionTable.AddRow(customActionRow);

            //Add to the sequence table
            CreateCustomActionSequenceRow(context,customAction.Name, customAction.Condition, customAction.Sequence);
        }

        /// <summary>
        /// Starts from DeferredExeType and adds ContinueOnErrorFlag when requested. It adds
        /// SixtyFourBitFlag when the EXE path begins with a resolved path of any directory listed
        /// in MsiDatabaseConstants.X64Folders.
        /// </summary>
        private static int GetExeType(MsiCustomActionExe customAction, BuilderContext context)
        {
            var type = DeferredExeType;

            if (customAction.ContinueOnError)
            {
                type |= ContinueOnErrorFlag;
            }

            // Is this exe 64-bit
            foreach (var folder in MsiDatabaseConstants.X64Folders)
            {
                // Folders that are not in this package's Directory table are skipped.
                var directoryRow = context.DirectoryTable.FindRows().Where("Directory", folder)
                    .GetSingleResult();
                if (directoryRow != null)
                {
                    // A directory can resolve to several paths; a prefix match against any one of
                    // them counts.
                    var folderPaths = context.GetDirectoryPath(directoryRow);
                    var is64 = false;
                    foreach (var folderPath in folderPaths)
                    {
                        if (customAction.FilePath.StartsWith(folderPath))
                        {
                            is64 = true;
                            break;
                        }
                    }

                    if (is64)
                    {
                        type |= SixtyFourBitFlag;
                        // The first matching folder sets the flag and ends the search, so the flag
                        // is added at most once.
                        break;
                    }
                }
            }
            
            return type;
        }

        /// <summary>
        /// Shared writer for the DLL, PowerShell, register-DLL, driver and firewall paths. Actions
        /// are grouped by FilePath so that each distinct DLL gets a single Binary row. For example,
        /// three firewall actions that point at one helper DLL produce one Binary row and three
        /// CustomAction rows, all naming it as Source.
        /// </summary>
        private static void CreateCustomActionRowsForDll(BuilderContext context, IList<MsiCustomActionDll> customActions)
        {
            // Consolidate custom actions that use the same DLL
            foreach (var group in customActions.GroupBy(x => x.FilePath))
            {
                // Add the row to the Binary table
                var binaryName = context.BinaryTableDllUCVG.GenerateUniqueFor(Path.GetFileNameWithoutExtension(group.Key));
                var binaryTableFileRow = context.BinaryTable.CreateRow();
                binaryTableFileRow["Name"].Value = binaryName;
                binaryTableFileRow["Data"].Value = group.Key;
                context.BinaryTable.AddRow(binaryTableFileRow);

                foreach (var customAction in group)
                {
                    // Add row to make deferred action
                    var row = context.CustomActionTable.CreateRow();
                    row["Action"].Value = customAction.Name;
                    // Every row written here uses the deferred type, and a deferred action cannot
                    // read ordinary properties when it runs, so its arguments travel through the
                    // set-property row below.
                    row["Type"].Value = GetDllType(customAction);
                    row["Source"].Value = binaryName;
                    row["Target"].Value = customAction.EntryPoint;
                    context.CustomActionTable.AddRow(row);

                    CreateCustomActionSequenceRow(context,customAction.Name, customAction.Condition, customAction.Sequence);

                    // If arguments exist, need to set them with a property
                    if (customAction.Arguments.IsNotEmpty())
                    {
                        // "MP_RunPowerShellScript" becomes "MP_SetRunPowerShellScript", and
                        // "MyAction" becomes "SetMyAction".
                        var setPropertyName = customAction.Name.StartsWith("MP_") ? $"MP_Set{customAction.Name.TrimStart("MP_".ToCharArray())}" : $"Set{customAction.Name}";
                        var setPropertyRow = context.CustomActionTable.CreateRow();
                        setPropertyRow["Action"].Value = setPropertyName;
                        setPropertyRow["Type"].Value = SetPropertyType;
                        // A type-51 row whose Source is the deferred action's name fills the
                        // property that Windows Installer passes to that action as
                        // CustomActionData. The arguments go through ConvertToFormatted first, and
                        // the row uses the same condition as the action it feeds.
                        setPropertyRow["Source"].Value = customAction.Name;
                        setPropertyRow["Target"].Value = context.ConvertToFormatted(customAction.Arguments);
                        context.CustomActionTable.AddRow(setPropertyRow);

                        // The Set property should always be set at the beginning of the deferred action so that it is 
                        // in place when the custom action runs
                        CreateCustomActionSequenceRow(context, setPropertyName, customAction.Condition, MsiCustomActionSequence.StartOfExecution);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the deferred DLL type, plus ContinueOnErrorFlag when requested: 3073 or 3137.
        /// </summary>
        private static int GetDllType(MsiCustomActionDll customAction)
        {
            var type = DeferredDllType;
            if (customAction.ContinueOnError)
            {
                type |= ContinueOnErrorFlag;
            }
            return type;
        }

        /// <summary>
        /// Wraps each PowerShell script as a DLL action on the bundled PowerShell runner. The
        /// script's full text is read at build time and becomes the arguments, so
        /// CreateCustomActionRowsForDll delivers it through a set-property row. Sequence, condition
        /// and ContinueOnError are copied from the script entry; all entries share one DLL path and
        /// therefore one Binary row.
        /// </summary>
        private static void CreateCustomActionRowsForPowershell(BuilderContext context, IList<MsiCustomActionPowershell> customActions)
        {
            var customActionDlls = new List<MsiCustomActionDll>();
            foreach (var customAction in customActions)
            {
                var powershellFile = File.ReadAllText(customAction.FilePath);
                var cwd = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                var filePath = Path.Combine(cwd, "Custom Actions", "MP_RunPowerShellScript.dll");
                var customActionDll = new MsiCustomActionDll
                {
                    Name = context.CustomActionTableUCVG.GenerateUniqueFor("MP_RunPowerShellScript"),
                    FilePath = filePath,
                    EntryPoint = "ExecutePowerShell",
                    Arguments = powershellFile,
                    Sequence = customAction.Sequence,
                    Condition = customAction.Condition,
                    ContinueOnError = customAction.ContinueOnError
                };
                customActionDlls.Add(customActionDll);
            }

            CreateCustomActionRowsForDll(context,customActionDlls);
        }

        /// <summary>
        /// Registers every listed DLL in a single deferred action near the end of execution
        /// whenever REMOVE is not set. When at least one entry has UnregisterOnUninstall, it also
        /// adds a single unregister action at the start of execution for full removals. Entries A
        /// (unregister) and B give register arguments "A|B" and unregister arguments "A".
        /// </summary>
        private static void CreateCustomActionRowsForRegisterDll(BuilderContext context, IList<MsiCustomActionRegisterDll> customActions)
        {
            var arguments = string.Join("|", customActions.Select(ca => ca.FilePath));
            var cwd = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            var filePath = Path.Combine(cwd, "Custom Actions", "MP_RegisterDll.dll");
            var customActionDlls = new List<MsiCustomActionDll>();
            var registerCustomAction = new MsiCustomActionDll
            {
                Name = context.CustomActionTableUCVG.GenerateUniqueFor("MP_RegisterDll"),
                FilePath = filePath,
                EntryPoint = "RegisterDll",
                Arguments = arguments,
                Sequence = MsiCustomActionSequence.EndOfExecution,
                Condition = "NOT REMOVE"
            };
            customActionDlls.Add(registerCustomAction);

            // Add DLL entry to unregister depending on the 'UnregisterOnUninstall' property
            var dllsToUnregister = string.Join("|",customActions.Where(ca => ca.UnregisterOnUninstall == true).Select(ca => ca.FilePath));
            // The string is empty when no entry opted in, and then no unregister action is
            // created.
            if (!string.IsNullOrEmpty(dllsToUnregister))
            {
                // REMOVE~="ALL" compares without regard to case, so this runs only when the whole
                // product is removed, not on a partial feature removal.
                var unregisterCustomAction = new MsiCustomActionDll
                {
                    Name = context.CustomActionTableUCVG.GenerateUniqueFor("MP_UnregisterDll"),
                    FilePath = filePath,
                    EntryPoint = "UnregisterDll",
                    Arguments = dllsToUnregister,
                    Sequence = MsiCustomActionSequence.StartOfExecution,
                    Condition = "REMOVE~=\"ALL\""
                };
                customActionDlls.Add(unregisterCustomAction);
            }

            CreateCustomActionRowsForDll(context, customActionDlls);
        }

        /// <summary>
        /// Splits drivers by ImportCertificate and writes up to two install actions, one per group,
        /// each with arguments "&lt;flag&gt;|&lt;path&gt;|&lt;path&gt;...". It adds one uninstall
        /// action for drivers marked RemoveOnUninstall. All three actions use the same bundled DLL
        /// and so share one Binary row.
        /// </summary>
        private static void CreateCustomActionRowsForInstallDriver(BuilderContext context, IList<MsiCustomActionInstallDriver> customActions)
        {
            var importCertDrivers = customActions.Where(ca => ca.ImportCertificate).ToList();
            var dontImportCertDrivers = customActions.Where(ca => !ca.ImportCertificate).ToList();
            var cwd = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            var dllFilePath = Path.Combine(cwd, "Custom Actions", "MP_InstallDriver.dll");

            var customActionDlls = new List<MsiCustomActionDll>();

            if (importCertDrivers.Count > 0)
            {
                // Every entry in this group has ImportCertificate true, so the arguments start
                // with "True", as in "True|a.inf|b.inf".
                var installDriverCustomAction = new MsiCustomActionDll
                {
                    Name = context.CustomActionTableUCVG.GenerateUniqueFor("MP_InstallDriver"),
                    FilePath = dllFilePath,
                    EntryPoint = "Install",
                    Arguments = $"{importCertDrivers[0].ImportCertificate}|{string.Join("|", importCertDrivers.Select(ca => ca.FilePath))}",
                    Sequence = MsiCustomActionSequence.EndOfExecution,
                    Condition = "NOT REMOVE"
                };
                customActionDlls.Add(installDriverCustomAction);
            }

            if (dontImportCertDrivers.Count > 0)
            {
                // Every entry here has ImportCertificate false, so the arguments start with
                // "False", as in "False|c.inf".
                var installDriverCustomAction = new MsiCustomActionDll
                {
                    Name = context.CustomActionTableUCVG.GenerateUniqueFor("MP_InstallDriver"),
                    FilePath = dllFilePath,
                    EntryPoint = "Install",
                    Arguments = $"{dontImportCertDrivers[0].ImportCertificate}|{string.Join("|", dontImportCertDrivers.Select(ca => ca.FilePath))}",
                    Sequence = MsiCustomActionSequence.EndOfExecution,
                    Condition = "NOT REMOVE"
                };
                customActionDlls.Add(installDriverCustomAction);
            }

            // Only drivers with RemoveOnUninstall true are listed; an empty join means no
            // uninstall action is created.
            var driversToRemove = string.Join("|", customActions.Where(ca => ca.RemoveOnUninstall == true).Select(ca => ca.FilePath));
            if (!string.IsNullOrEmpty(driversToRemove))
            {
                var uninstallDrivers = new MsiCustomActionDll
                {
                    Name = context.CustomActionTableUCVG.GenerateUniqueFor("MP_UninstallDriver"),
                    FilePath = dllFilePath,
                    EntryPoint = "Uninstall",
                    Arguments = driversToRemove,
                    Sequence = MsiCustomActionSequence.StartOfExecution,
                    Condition = "REMOVE~=\"ALL\""
                };
                customActionDlls.Add(uninstallDrivers);
            }

            CreateCustomActionRowsForDll(context, customActionDlls);
        }

        /// <summary>
        /// For each firewall exception, writes an add action at the end of execution when REMOVE is
        /// not set and a remove action at the start of execution on full removal. The remove action
        /// identifies the rule by its name alone.
        /// </summary>
        private static void CreateCustomActionRowsForFirewallExceptions(BuilderContext context, IList<FirewallException> firewallExceptions)
        {
            var customActionDlls = new List<MsiCustomActionDll>();
            var cwd = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            var filePath = Path.Combine(cwd, "Custom Actions", "MP_FirewallException.dll");

            foreach (var firewallException in firewallExceptions)
            {
                var name = firewallException.Name;
                var path = firewallException.Path;
                // Several Bound values are joined with commas, and Profile is joined the same way
                // below.
                var direction = string.Join(@",", firewallException.Bound);
                var protocol = firewallException.Protocol.ToString();
                // Any expands to the three named profiles, giving "Public,Private,Domain"
                // regardless of which other profiles are listed.
                var profile = firewallException.Profile.Contains(FirewallExceptionProfile.Any)
                    ? $"{FirewallExceptionProfile.Public},{FirewallExceptionProfile.Private},{FirewallExceptionProfile.Domain}"
                    : string.Join(@",", firewallException.Profile);

                // Arguments are key=value pairs separated by '|', ending with action=install.
                var addFirewallExceptionCustomAction = new MsiCustomActionDll
                {
                    Name = context.CustomActionTableUCVG.GenerateUniqueFor("MP_AddFirewallException"),
                    FilePath = filePath,
                    EntryPoint = "FirewallException",
                    Arguments = $"name={name}|path={path}|direction={direction}|protocol={protocol}|profile={profile}|action=install",
                    Sequence = MsiCustomActionSequence.EndOfExecution,
                    Condition = "NOT REMOVE"
                };
                customActionDlls.Add(addFirewallExceptionCustomAction);

                var removeFirewallExceptionCustomAction = new MsiCustomActionDll
                {
                    Name = context.CustomActionTableUCVG.GenerateUniqueFor("MP_RemoveFirewallException"),
                    FilePath = filePath,
                    EntryPoint = "FirewallException",
                    Arguments = $"name={firewallException.Name}|action=uninstall",
                    Sequence = MsiCustomActionSequence.StartOfExecution,
                    Condition = "REMOVE~=\"ALL\""
                };
                customActionDlls.Add(removeFirewallExceptionCustomAction);
            }

            CreateCustomActionRowsForDll(context, customActionDlls);
        }

        /// <summary>
        /// Adds one immediate action from the bundled prompt DLL, sequenced just before
        /// InstallValidate and limited by NOT Installed to first-time installs. The Binary and
        /// CustomAction rows are built as for process detection; only the action name goes through
        /// the unique-name generator.
        /// </summary>
        private static void CreateCustomActionForPromptAppsAfterInstall(BuilderContext context)
        {
            var cwd = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            var fileName = "MP_PromptAppsAfterInstall.dll";
            var filePath = Path.Combine(cwd, "Custom Actions", fileName);
            var row = context.BinaryTable.CreateRow();
            row["Name"].Value = fileName;
            row["Data"].Value = filePath;
            context.BinaryTable.AddRow(row);

            // Add custom action to prompt post install applications
            row = context.CustomActionTable.CreateRow();
            var name = context.CustomActionTableUCVG.GenerateUniqueFor("MP_PromptAppsAfterInstall");
            row["Action"].Value = name;
            row["Type"].Value = DllType;
            row["Source"].Value = fileName;
            row["Target"].Value = "Prompt";
            context.CustomActionTable.AddRow(row);

            // Add to the sequence table
            var sequence = GetSequenceBeforeAction(context,"InstallValidate");
            var customActionSequence = new MsiCustomActionSequence(sequence.ToString());
            CreateCustomActionSequenceRow(context,name, "NOT Installed", customActionSequence);
        }

        /// <summary>
        /// Writes one type-51 row per entry: Source names the property, and Target is its value as
        /// given, with the entry's own condition and sequence. The action name is "MP_Set" plus the
        /// property name, made unique; property INSTALLDIR gives a name based on
        /// "MP_SetINSTALLDIR".
        /// </summary>
        private static void CreateCustomActionForSetProperty(BuilderContext context, IList<MsiCustomActionSetProperty> customActions)
        {
            foreach (var customAction in customActions)
            {
                // Set property
                var setPropertyRow = context.CustomActionTable.CreateRow();
                var setPropertyName = context.CustomActionTableUCVG.GenerateUniqueFor("MP_Set" + customAction.PropertyName);
                setPropertyRow["Action"].Value = setPropertyName;
                setPropertyRow["Type"].Value = SetPropertyType;
                setPropertyRow["Source"].Value = customAction.PropertyName;
                setPropertyRow["Target"].Value = customAction.PropertyValue;
                context.CustomActionTable.AddRow(setPropertyRow);

                CreateCustomActionSequenceRow(context, setPropertyName, customAction.Condition, customAction.Sequence);
            }
        }

        /// <summary>
        /// Resolves the requested position to a number and adds one InstallExecuteSequence row.
        /// StartOfExecution means InstallInitialize + 1 (1500 gives 1501, or 0 when
        /// InstallInitialize is absent). EndOfExecution means one past the highest sequence below
        /// InstallFinalize. Any other value is parsed from its string form.
        /// </summary>
        private static void CreateCustomActionSequenceRow(BuilderContext context, string name, string condition, MsiCustomActionSequence sequence)
        {
            // Calculate the Sequence value and adjust required subsequent sequence table entries
            int sequenceIndex;
            if (sequence == MsiCustomActionSequence.StartOfExecution)
            {
                // Get the Sequence value of InstallInitialize and add one
                var installInitializeSequence = context.InstallExecuteSequenceTable.FindRows().Where("Action", "InstallInitialize")
                    .GetSingleResult()?["Sequence"].Value.ToNullableInt();

                sequenceIndex = installInitializeSequence != null ? installInitializeSequence.Value + 1 : 0;
            }
            else if (sequence == MsiCustomActionSequence.EndOfExecution)
            {
                sequenceIndex = GetSequenceBeforeAction(context, "InstallFinalize");
            }
            else
            {
                // Explicit sequences are held as text; the callers above build them from
                // GetSequenceBeforeAction's integer through ToString.
                sequenceIndex = sequence.ToString().ToInt();
            }

            // Add to the sequence table
            var row = context.InstallExecuteSequenceTable.CreateRow();
            row["Action"].Value = name;
            row["Condition"].Value = condition;
            row["Sequence"].Value = sequenceIndex;
            // The new row is added first, and then it is passed together with its index to
            // UpdateSequences.
            context.InstallExecuteSequenceTable.AddRow(row);

            // If the sequence index is lower than the existing custom actions, then we need to bump them up
            MsiDatabaseUtils.UpdateSequences(context.InstallExecuteSequenceTable, sequenceIndex, row);
        }

        /// <summary>
        /// Returns one more than the highest Sequence value strictly below that of the named
        /// action. For example, InstallValidate at 1400 with the highest lower row at 1200 gives
        /// 1201. Returns 0 when the action is not in the table or no row lies below it.
        /// </summary>
        private static int GetSequenceBeforeAction(BuilderContext context, string actionName)
        {
            // Get the Sequence value of the action then get the value of the highest sequence that is less than the first action + 1
            var installFinalizeSequence = context.InstallExecuteSequenceTable.FindRows().Where("Action", actionName)
                .GetSingleResult()?["Sequence"].Value.ToNullableInt();

            // Despite its name, the variable holds the sequence of whatever actionName was passed,
            // not only InstallFinalize.
            if (installFinalizeSequence != null)
            {
                var highestInstallActionSequence =
                    context.InstallExecuteSequenceTable.Rows
                        .Where(row => row["Sequence"].Value.ToInt() < installFinalizeSequence)
                        .OrderByDescending(row => row["Sequence"].Value.ToInt()).FirstOrDefault()?["Sequence"].Value
                        .ToNullableInt();
                var sequenceIndex =  highestInstallActionSequence != null ? highestInstallActionSequence.Value + 1 : 0;
                return sequenceIndex;
            }

            return 0;
        }

    }
}
