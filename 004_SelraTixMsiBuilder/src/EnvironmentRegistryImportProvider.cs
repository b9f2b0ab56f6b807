/*
 * Converts captured changes under the system and user environment registry keys into rows of the
 * MSI Environment table. For each of the two keys that has items, a unique component name is
 * generated, rows are written for its items, and then the component row is inserted. Each item's
 * new value is split on semicolons and compared with its original value. A variable other than
 * Path whose whole new value is one added entry gets a single row that sets it. Any other change
 * gets one row per added entry, and that row either prepends or appends the entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
    public class EnvironmentRegistryImportProvider : AbstractRegistryImportProvider
    {
        private const string PathEnvVar = "Path";

        private const string SystemEnvVarKey = "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment";

        private const string UserEnvVarKey = "HKEY_CURRENT_USER\\Environment";

        private const string SystemEnvVarComp = "EnvironmentSystemVariable";

        private const string UserEnvVarComp = "EnvironmentUserVariable";

        /// <summary>
        /// In a value, [~] stands for the existing value of the variable, so its position decides
        /// whether the entry is prepended or appended.
        /// </summary>
        private const string AppendEnvVarSymbol = "[~]";

        /// <summary>
        /// These are MSI Environment name prefixes: = creates the variable if it is absent, -
        /// removes it at uninstall, and * marks it as a system variable.
        /// </summary>
        private const string SystemEnvVarNamePrefix = "*=-";

        private const string UserEnvVarNamePrefix = "=-";

        private const char EnvVarSeperator = ';';

        public override void Import(RegistryImportContext importContext)
        {
            var systemEnvVarNode = importContext.FindNode(SystemEnvVarKey);
            var userEnvVarNode = importContext.FindNode(UserEnvVarKey);

            if (systemEnvVarNode != null && systemEnvVarNode.Items.IsNotEmpty())
            {
                // GenerateUniqueKey checks the Component table so the name does not clash. The
                // component row is inserted only after its Environment rows are written.
                var systemEnvVarComponent = MsiDatabaseUtils.GenerateUniqueKey(MsiDatabaseUtils.FindOrInitPredefinedTable(MsiTable.Component.ToString()),
                                                                               MsiTable.Component.ToString(),
                                                                               SystemEnvVarComp + "_C");
                CreateEnvVarRows(importContext, systemEnvVarNode, SystemEnvVarNamePrefix, systemEnvVarComponent);

                MsiDatabaseUtils.InsertNewComponent(systemEnvVarComponent);
            }

            if (userEnvVarNode != null && userEnvVarNode.Items.IsNotEmpty())
            {
                var userEnvVarComponent = MsiDatabaseUtils.GenerateUniqueKey(MsiDatabaseUtils.FindOrInitPredefinedTable(MsiTable.Component.ToString()),
                                                                             MsiTable.Component.ToString(),
                                                                             UserEnvVarComp + "_C");
                CreateEnvVarRows(importContext, userEnvVarNode, UserEnvVarNamePrefix, userEnvVarComponent);

                MsiDatabaseUtils.InsertNewComponent(userEnvVarComponent);
            }
        }

        private void CreateEnvVarRows(RegistryImportContext importContext, RegistryImportTreeNode envNode, string namePrefix, string componentKey)
        {
            var envVarTable = MsiDatabaseUtils.FindOrInitPredefinedTable(MsiTable.Environment.ToString());

            foreach (var item in envNode.Items)
            {
                var oldValue = item.OriginalValue.SafeToString();
                var newValue = item.Value.SafeToString();

                // diff holds the new entries missing from the old value; entries that were removed
                // are ignored.
                var diff = GetEnvVarDiff(oldValue, newValue);

                // For example, an empty old value and a new value of "C:\Tools" give diff
                // ["C:\Tools"], so one row sets the variable. Path never takes this branch.
                if (!PathEnvVar.Equals(item.Name, StringComparison.OrdinalIgnoreCase) &&
                    diff.Count == 1 &&
                    newValue.Split(new []{ EnvVarSeperator }, StringSplitOptions.RemoveEmptyEntries).Except(diff).Count() == 0)
                {
                    var envVarRow = envVarTable.CreateRow();

                    envVarRow["Environment"].Value = MsiDatabaseUtils.GenerateUniqueKey(envVarTable,
                                                                                        MsiTable.Environment.ToString(),
                                                                                        item.Name,
                                                                                        "_E");
                    envVarRow[WellknownDbFields.Name].Value = namePrefix + item.Name;
                    envVarRow[WellknownDbFields.Value].Value = TransformValue(importContext, item.Key, item.Type, newValue).SafeToString();
                    envVarRow["Component_"].Value = componentKey;

                    envVarTable.AddRow(envVarRow);
                }
                else
                {
                    var partialKey = string.Empty;
                    var environmentValues = new List<string>();
                    var environmentValuesWithAppend = new List<string>();

                    foreach (var diffValue in diff)
                    {
                        partialKey += diffValue + EnvVarSeperator;

                        // An entry counts as prepended when the old value is non-empty and the new
                        // value starts with all diff entries so far. For old "C" and new "A;B;C",
                        // the diff is [A,B], and the rows are "A;[~]" and "B;[~]". Once one entry
                        // fails this test, every later one fails too, because partialKey only
                        // grows.
                        if (oldValue.IsNotEmpty() && newValue.StartsWith(partialKey.TrimEnd(EnvVarSeperator)))
                        {
                            environmentValues.Add(TransformValue(importContext, item.Key, item.Type, diffValue).SafeToString()
                                .Trim(EnvVarSeperator) + EnvVarSeperator + AppendEnvVarSymbol);
                        }
                        else
                        {
                            // Appended entries take the form "[~];entry". When the old value is
                            // empty, every entry goes here.
                            environmentValuesWithAppend.Add(AppendEnvVarSymbol + EnvVarSeperator +
                                TransformValue(importContext, item.Key, item.Type, diffValue).SafeToString());
                        }    
                    }

                    // The prepend rows are reversed, so the example above writes "B;[~]" before
                    // "A;[~]".
                    environmentValues.Reverse();

                    // Prepend rows come first, then append rows. Each row gets its own key, made
                    // unique from the variable name with an _E suffix.
                    foreach (var environmentValue in environmentValues.Union(environmentValuesWithAppend))
                    {
                        var envVarRow = envVarTable.CreateRow();

                        envVarRow["Environment"].Value = MsiDatabaseUtils.GenerateUniqueKey(envVarTable,
                                                                                            MsiTable.Environment.ToString(),
                                                                                            item.Name,
                                                                                            "_E");
                        envVarRow[WellknownDbFields.Name].Value = namePrefix + item.Name;
                        envVarRow[WellknownDbFields.Value].Value = environmentValue;
                        envVarRow["Component_"].Value = componentKey;

                        envVarTable.AddRow(envVarRow);
                    }                                       
                }

                // The item is marked in both branches, so any provider that checks the context
                // will skip it.
                importContext.MarkImported(item);
            }
        }

        /// <summary>
        /// The comparison is an exact, case-sensitive string match. Empty entries from doubled
        /// semicolons are dropped, and Except returns each entry only once.
        /// </summary>
        private List<string> GetEnvVarDiff(string beforeValue, string afterValue)
        {
            var beforeEntries = beforeValue.Split(new[] { EnvVarSeperator }, StringSplitOptions.RemoveEmptyEntries);
            var afterEntries = afterValue.Split(new[] { EnvVarSeperator }, StringSplitOptions.RemoveEmptyEntries);

            return afterEntries.Except(beforeEntries).ToList();
        }
    }
}
