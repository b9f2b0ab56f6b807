/*
 * Turns imported registry values under the machine and user Environment keys into rows of the MSI
 * Environment table. Import handles the two keys separately. For each key that has items, it
 * reserves a unique component key, has CreateEnvVarRows write Environment rows that point at that
 * key, and only then inserts the component itself. CreateEnvVarRows uses GetEnvVarDiff to compare
 * each item's original and new value entry by entry. It then writes either the whole new value or
 * one prepend or append row per added entry, and marks the item imported.
 */
using SelraTix.Commons;
using SelraTix.Database;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Services {

    public class EnvironmentRegistryImportProvider : AbstractRegistryImportProvider {

        private const string SystemEnvVarKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\Environment";
        private const string UserEnvVarKey = @"HKEY_CURRENT_USER\Environment";

        private const string SystemEnvVarComp = "EnvironmentSystemVariable";
        private const string UserEnvVarComp = "EnvironmentUserVariable";

        /// <summary>
        /// In MSI Environment values "[~]" stands for the variable's existing value, so "x;[~]"
        /// prepends x to it and "[~];x" appends x.
        /// </summary>
        private const string AppendEnvVarSymbol = "[~]";

        /// <summary>
        /// Name prefixes in MSI Environment table syntax: "=" sets the variable on install, "-"
        /// removes it when the component is removed, and a leading "*" targets the system
        /// environment instead of the user one.
        /// </summary>
        private const string SystemEnvVarNamePrefix = "*=-";
        private const string UserEnvVarNamePrefix = "=-";

        private const char EnvVarSeperator = ';';
        private const string PathEnvVar = "Path";

        public override void Import(RegistryImportContext importContext) {
            RegistryImportTreeNode systemEnvVarNode = importContext.FindNode(SystemEnvVarKey);
            RegistryImportTreeNode userEnvVarNode = importContext.FindNode(UserEnvVarKey);

            if (systemEnvVarNode != null && systemEnvVarNode.Items.IsNotEmpty()) {
                // The key is reserved against the Component table before any Environment row
                // refers to it, and the component row is inserted only after the rows are written.
                string systemEnvVarComponentKey = MsiDatabaseUtils.GenerateUniqueKey(MsiDatabaseUtils.FindOrInitPredefinedTable(MsiTableNames.Component), MsiTableNames.Component, SystemEnvVarComp + "_C");
                CreateEnvVarRows(importContext, systemEnvVarNode, SystemEnvVarNamePrefix, systemEnvVarComponentKey);
                MsiDatabaseUtils.InsertNewComponent(systemEnvVarComponentKey);
            }

            if (userEnvVarNode != null && userEnvVarNode.Items.IsNotEmpty()) {
                string userEnvVarComponentKey = MsiDatabaseUtils.GenerateUniqueKey(MsiDatabaseUtils.FindOrInitPredefinedTable(MsiTableNames.Component), MsiTableNames.Component, UserEnvVarComp + "_C");
                CreateEnvVarRows(importContext, userEnvVarNode, UserEnvVarNamePrefix, userEnvVarComponentKey);
                MsiDatabaseUtils.InsertNewComponent(userEnvVarComponentKey);
            }
        }

        private void CreateEnvVarRows(RegistryImportContext importContext, RegistryImportTreeNode envNode, string namePrefix, string componentKey) {
            MsiDataTable envTable = MsiDatabaseUtils.FindOrInitPredefinedTable(MsiTableNames.Environment);

            foreach (RegistryImportItem item in envNode.Items) {
                string beforeValue = item.OriginalValue.SafeToString();
                string afterValue = item.Value.SafeToString();
                // The diff holds the distinct entries present after the change but not before, in
                // their order within the new value.
                List<string> diff = GetEnvVarDiff(beforeValue, afterValue);

                // add one row only if this item is not equal to PATH and only has 1 different env var
                if (!PathEnvVar.Equals(item.Name, StringComparison.OrdinalIgnoreCase) && diff.Count == 1 && afterValue.Split(new[] { EnvVarSeperator }, StringSplitOptions.RemoveEmptyEntries).Except(diff).Count() == 0) {
                    // Example: before "" and after "C:\Tools" gives diff ["C:\Tools"] and nothing
                    // left over, so one row holds the whole transformed value. "Path" always takes
                    // the other branch, even when it gains a single entry.
                    MsiDataRow envRow = envTable.CreateRow();
                    envRow[MsiColumnNames.Environment].Value = MsiDatabaseUtils.GenerateUniqueKey(envTable, MsiTableNames.Environment, item.Name, "_E");
                    envRow[MsiColumnNames.Name].Value = namePrefix + item.Name;
                    envRow[MsiColumnNames.Value].Value = TransformValue(importContext, item.Key, item.Type, afterValue).SafeToString();
                    envRow["Component_"].Value = componentKey;
                    envTable.AddRow(envRow);
                } else {
                    // checkString accumulates the diff entries as "a;b;", so each entry is tested
                    // as part of a prefix built from all earlier diff entries.
                    string checkString = string.Empty;
                    List<string> prependValues = new List<string>();
                    List<string> appendValues = new List<string>();

                    foreach (string diffValue in diff) {
                        checkString = checkString + diffValue + ";";

                        // Example: before "B" and after "A;B;C" gives diff [A, C]. "A" is a prefix
                        // of the new value, giving "A;[~]". "A;C" is not a prefix, giving "[~];C".
                        // With an empty before value, every entry becomes an append row.
                        if (beforeValue.IsNotEmpty() && afterValue.StartsWith(checkString.TrimEnd(EnvVarSeperator))) {
                            prependValues.Add(TransformValue(importContext, item.Key, item.Type, diffValue).SafeToString().Trim(EnvVarSeperator) + ";" + AppendEnvVarSymbol);
                        } else {
                            appendValues.Add(AppendEnvVarSymbol + ";" + TransformValue(importContext, item.Key, item.Type, diffValue).SafeToString());
                        }
                    }

                    // Reversing makes the last prefix entry the first row, so applying the rows
                    // one by one as prepends rebuilds the original order.
                    prependValues.Reverse();

                    // Union also removes duplicate value strings. Each remaining value gets its
                    // own row with a fresh "_E"-suffixed key, all under the same variable name and
                    // component.
                    foreach (string environmentValue in prependValues.Union(appendValues)) {
                        MsiDataRow envRow = envTable.CreateRow();
                        envRow[MsiColumnNames.Environment].Value = MsiDatabaseUtils.GenerateUniqueKey(envTable, MsiTableNames.Environment, item.Name, "_E");
                        envRow[MsiColumnNames.Name].Value = namePrefix + item.Name;
                        envRow[MsiColumnNames.Value].Value = environmentValue;
                        envRow["Component_"].Value = componentKey;
                        envTable.AddRow(envRow);
                    }
                }

                // Reached in both branches, so every item of the node is marked imported no matter
                // how many rows it produced.
                importContext.MarkImported(item);
            }
        }

        private List<string> GetEnvVarDiff(string beforeValue, string afterValue) {
            // Empty segments are dropped on both sides, so ";;" or a trailing separator adds no
            // diff entry. Except also collapses repeated entries in the new value.
            string[] envVarArrayBefore = beforeValue.Split(new[] { EnvVarSeperator }, StringSplitOptions.RemoveEmptyEntries);
            List<string> envVarList = afterValue.Split(new[] { EnvVarSeperator }, StringSplitOptions.RemoveEmptyEntries).Except(envVarArrayBefore).ToList();

            return envVarList;
        }
    }
}
