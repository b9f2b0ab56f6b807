/*
 * Runs an MSI package's InstallUISequence in an opened session and reports how the run changed the
 * session's property table. Create opens the package with full internal UI. ResponseTransform
 * snapshots the _Property table, runs each sequenced UI action in order and then the Sequence -1
 * exit action, and snapshots again. Pairs set by AppSearch, CostInitialize and CostFinalize are
 * captured per action in _sessionProperties and subtracted from both snapshots before the diff,
 * and a fixed list of names is ignored. Added and changed values are then pruned of entries that
 * lie under directory properties; the caller reads the results and calls Close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database.Config;
using Microsoft.Deployment.WindowsInstaller;

namespace SelraTix.Database
{
    internal class ResponseTransformSession
    {
        /// <summary>
        /// Package session opened by Create; every table query and action goes through it, and it
        /// stays open until Close.
        /// </summary>
        private readonly Session _session;
        /// <summary>
        /// Maps a name from ExcludedActionsForPropertyCapture to the key/value pairs that action
        /// added or changed; ExecuteAction fills it and each ResponseTransform clears it first.
        /// </summary>
        private readonly IDictionary<string, IDictionary<string, string>> _sessionProperties;
        /// <summary>
        /// Names left out of both the added/modified and the deleted results, whatever their
        /// values.
        /// </summary>
        private static readonly HashSet<string> ResponseTransformExcludedProperties = new HashSet<string>
        {
            "CostingComplete",
            "PrimaryVolumePath",
            "Time",
            "Date",
            "ProgressDlgText",
            "ProgressDlgTitle",
            "VirtualMemory",
            "WiseCurrentDialog",
            "WiseCurrentWizard",
            "WiseDialogStack",
            "_BrowseProperty",
            "WIXUI_INSTALLDIR_VALID",
            "VersionNT",
            "WIX_ACCOUNT_ADMINISTRATORS",
            "WIX_ACCOUNT_GUESTS",
            "WIX_ACCOUNT_LOCALSERVICE",
            "WIX_ACCOUNT_LOCALSYSTEM",
            "WIX_ACCOUNT_NETWORKSERVICE",
            "WIX_ACCOUNT_PERFLOGUSERS",
            "WIX_ACCOUNT_PERFLOGUSERS_NODOMAIN",
            "WIX_ACCOUNT_USERS",
            "ISSETUPFILESCOMPLETED",
            "ISCONDITIONSMET",
            "IS_PRINT_DIALOG",
            "INSTALLDIR_VALID",
            "AI_INSTALL",
            "AI_SYSTEM_DPI",
            "AI_SYSTEM_DPI_SCALE",
            "WixPerMachineFolder",
            "WixPerUserFolder",
            "PhysicalMemory",
            "WIX_DOWNGRADE_DETECTED",
            "BadINSTALLDIR",
            "QueryUpgradeCodeProperty",
            "QueryUpgradeCodes",
            "MessageBoxText",
            "WixTagFolder",
            "ARPINSTALLLOCATION"
        };

        /// <summary>
        /// ExecuteAction records the pairs these actions add or change, and
        /// CollectPropertiesToExclude removes exactly those pairs from both snapshots, so a value
        /// set only by these actions is not reported.
        /// </summary>
        private static readonly HashSet<string> ExcludedActionsForPropertyCapture = new HashSet<string>
        {
            "AppSearch",
            "CostInitialize",
            "CostFinalize"
        };

        /// <summary>
        /// New properties, or properties whose value changed, keyed by name and holding the value
        /// after the run.
        /// </summary>
        public IDictionary<string, string> AddedAndModifiedProperties { get; private set; } = new Dictionary<string, string>();
        /// <summary>
        /// Properties present before the run and gone after it, holding the value they had before.
        /// </summary>
        public IDictionary<string, string> DeletedProperties { get; private set; } = new Dictionary<string, string>();
        
        private ResponseTransformSession(Session session)
        {
            _session = session;
            _sessionProperties = new Dictionary<string, IDictionary<string, string>>();
        }

        /// <summary>
        /// Set from INSTALLLEVEL only when that text is numeric; otherwise it keeps its previous
        /// value (0 on a new instance), because the reset at the top of ResponseTransform does not
        /// touch it.
        /// </summary>
        public int InstallLevel { get; private set; }
        public FeatureInfoCollection Features => _session.Features;

        public void ResponseTransform()
        {
            // Reset state for this execution
            _sessionProperties.Clear();
            AddedAndModifiedProperties.Clear();
            DeletedProperties.Clear();

            // Baseline taken before any action runs; both diffs below compare against it.
            var originalProperties = ExtractPropertiesFromSession(_session);

            // Negative sequence numbers mark exit rows, so they are left out here and the -1 row
            // runs after the loop; ORDER BY keeps the package's action order, which lets later
            // actions read properties set by earlier ones.
            using (var view = OpenViewFromSession(_session,
                       "SELECT * FROM `InstallUISequence` WHERE `Sequence` >= 0 ORDER BY `Sequence`"))
            {
                // A null view, as when the query fails, skips every action including the exit
                // action.
                if (view != null)
                {
                    var record = view.Fetch();
                    while (record != null)
                    {
                        var action = record[1].SafeToString();
                        var condition = record[2].SafeToString();
                        var script = record[3].SafeToString();

                        // ExecuteAction swallows failures so one failing action does not stop the
                        // sequence; only a cancellation escapes.
                        ExecuteAction(_session, action, condition);

                        record.Close();
                        record = view.Fetch();
                    }

                    ExecuteExitAction(_session);
                }
            }

            var newProperties = ExtractPropertiesFromSession(_session);

            // Except compares whole key/value pairs. If AppSearch set INSTALLFOLDER to C:\App\ and
            // nothing changed it later, that pair leaves the new snapshot and is not reported; if
            // a later dialog changed it to D:\App\, the pair differs and stays.
            originalProperties = originalProperties
                .Except(CollectPropertiesToExclude())
                .ToDictionary(e => e.Key, e => e.Value);

            newProperties = newProperties
                .Except(CollectPropertiesToExclude())
                .ToDictionary(e => e.Key, e => e.Value);

            if (originalProperties != null && newProperties != null)
            {
                // Find added or changed properties
                foreach (var property in newProperties.Where(prop => !ResponseTransformExcludedProperties.Contains(prop.Key)))
                {
                    // .NET related properties tend to not be stable so we remove them.
                    if (property.Key.StartsWith("WIX_IS_NETFRAMEWORK_")) continue;

                    // A property is reported unless it existed before with a value that passes
                    // IsNotEmpty and equals the new one.
                    if (!(originalProperties.TryGetValue(property.Key, out var originalValue) &&
                          originalValue.IsNotEmpty() && originalValue == property.Value))
                    {
                        AddedAndModifiedProperties[property.Key] = property.Value;
                    }
                }

                // Find removed properties
                foreach (var property in originalProperties.Where(prop =>
                             !ResponseTransformExcludedProperties.Contains(prop.Key)))
                {
                    // Only the key is checked here; a property whose value merely changed was
                    // handled by the loop above.
                    if (!newProperties.TryGetValue(property.Key, out _))
                    {
                        DeletedProperties[property.Key] = property.Value;
                    }
                }
            }

            // Pruning applies only to the added/modified set; DeletedProperties keeps what the
            // diff found.
            FilterAndRemoveDuplicatePrefixes(AddedAndModifiedProperties, _session);

            // Try to set the install level
            var levelStr = _session.GetProductProperty("INSTALLLEVEL");

            if (levelStr.IsNumeric())
            {
                InstallLevel = levelStr.ToInt();
            }
        }

        public void Close()
        {
            _session?.Close();
        }

        internal static ResponseTransformSession Create(string msiPath)
        {
            // Full internal UI lets the dialogs in the UI sequence show and take input when
            // ExecuteAction runs them.
            Installer.SetInternalUI(InstallUIOptions.Full);

            // Passing false keeps machine state, so actions see what is installed on this machine.
            var session = Installer.OpenPackage(msiPath, false);

            var responseSession = new ResponseTransformSession(session);
            return responseSession;
        }

        private static void FilterAndRemoveDuplicatePrefixes(IDictionary<string, string> originalDictionary, Session session)
        {
            var keysToRemove = new HashSet<string>();

            // Keys of the Directory table; only these may serve as prefixes that remove other
            // entries.
            var directoryTableDirectories = new HashSet<string>();

            using (var view = OpenViewFromSession(session, "SELECT `Directory` FROM `Directory`"))
            {
                if (view != null)
                {
                    var rec = view.Fetch();
                    while (rec != null)
                    {     
                        directoryTableDirectories.Add(rec[1].SafeToString());
                        rec.Close();
                        rec = view.Fetch();
                    }
                }
            }

            var predefinedDirectories = PredefinedDirectoryConfig.Default.GetDirectoryKeys();
            // Root of the drive holding the system directory, for example C:\ for
            // C:\Windows\System32.
            var pathRoot = Path.GetPathRoot(Environment.SystemDirectory);

            // Sort by value so that we process prefixes first
            var sortedEntries = originalDictionary.OrderBy(kvp => kvp.Value).ToList();

            foreach (var entry in sortedEntries)
            {
                if (keysToRemove.Contains(entry.Key))
                    continue;

                // When TARGETDIR is a Directory-table key equal to the drive root, every path on
                // that drive would match its value in the prefix step below.
                if (entry.Key == "TARGETDIR" && entry.Value == pathRoot)
                {
                    keysToRemove.Add(entry.Key);
                    continue;
                }

                // Remove properties that resolve to predefined file system locations
                if (predefinedDirectories.Any(prefix =>
                        entry.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)))
                {
                    keysToRemove.Add(entry.Key);
                    continue;
                }

                // Only directory properties are used as prefixes of other properties
                if (!directoryTableDirectories.Contains(entry.Key))
                {
                    continue;
                }

                // Find all entries whose value starts with this entry's value
                var matchingPrefixes = sortedEntries
                    .Where(kvp => keysToRemove.Contains(kvp.Key) == false)
                    .Where(kvp => kvp.Key != entry.Key)
                    .Where(kvp => kvp.Value.IsNotEmpty())
                    .Where(kvp => kvp.Value.StartsWith(entry.Value, StringComparison.OrdinalIgnoreCase))
                    .Select(kvp => kvp.Key)
                    .ToList();

                foreach (var key in matchingPrefixes)
                {
                    keysToRemove.Add(key);
                }
            }

            // Remove all keys marked for removal
            foreach (var key in keysToRemove)
            {
                originalDictionary.Remove(key);
            }
        }

        /// <summary>
        /// Returns the opened view, or null when OpenView throws, for example on a missing table.
        /// Exceptions are swallowed, so callers treat null as no rows and dispose any view they
        /// get.
        /// </summary>
        private static View OpenViewFromSession(Session session, string query)
        {
            View view = null;
            try
            {
                view = session.Database.OpenView(query);
                view.Execute();
            }
            catch
            {
            }

            return view;
        }

        private void ExecuteAction(Session session, string actionName, string condition = null)
        {
            if ("ExecuteAction".Equals(actionName) || "LaunchConditions".Equals(actionName))
            {
                return;
            }

            try
            {
                // An empty condition always runs the action; otherwise the action runs only when
                // the session evaluates the condition to true.
                if (condition.IsEmpty() || session.EvaluateCondition(condition))
                {
                    if (ExcludedActionsForPropertyCapture.Contains(actionName))
                    {
                        var beforeExecution = ExtractPropertiesFromSession(session);
                        session.DoAction(actionName);
                        var afterExecution = ExtractPropertiesFromSession(session);

                        // Keeps only the pairs this action added or changed; a later run of the
                        // same action overwrites the entry.
                        _sessionProperties[actionName] = afterExecution
                            .Except(beforeExecution)
                            .ToDictionary(entry => entry.Key, entry => entry.Value);
                    }
                    else
                    {
                        session.DoAction(actionName);
                    }

                }
            }
            catch (InstallCanceledException)
            {
                // Rethrown so a cancellation ends the whole ResponseTransform; any other failure
                // in condition evaluation or the action is ignored.
                throw;
            }
            catch
            {
            }
        }

        private void ExecuteExitAction(Session session)
        {
            using var view = OpenViewFromSession(session,
                "SELECT * FROM `InstallUISequence` WHERE `Sequence` = -1");

            if (view != null)
            {
                // Only the first row with Sequence -1 is run.
                var record = view.Fetch();
                if (record != null)
                {
                    try
                    {
                        ExecuteAction(session, record[1].SafeToString(), record[2].SafeToString());
                    }
                    catch
                    {
                    }
                }
            }
        }

        private IDictionary<string, string> ExtractPropertiesFromSession(Session session)
        {
            var properties = new Dictionary<string, string>();

            // _Property is the session's live property table, so it reflects values set by actions
            // so far; a null view gives an empty dictionary.
            using var view = OpenViewFromSession(session, "SELECT * FROM `_Property`");
            if (view != null)
            {
                var rec = view.Fetch();
                while (rec != null)
                {
                    properties.Add(rec[1].SafeToString(), rec[2].SafeToString());
                    rec.Close();
                    rec = view.Fetch();
                }
            }

            return properties;
        }


        private IDictionary<string, string> CollectPropertiesToExclude()
        {
            // We strip their captured properties 
            var additionalExclusion = Enumerable.Empty<KeyValuePair<string, string>>().AsEnumerable<KeyValuePair<string, string>>();
            
            // An action that never ran, or whose condition was false, has no entry and adds
            // nothing.
            foreach (var action in ExcludedActionsForPropertyCapture)
            {
                if (_sessionProperties.TryGetValue(action, out var actionProps))
                {
                    additionalExclusion = additionalExclusion.Union(actionProps);

                }
            }

            return additionalExclusion.ToDictionarySafe(e => e.Key, e => e.Value);
        }
    }
}
