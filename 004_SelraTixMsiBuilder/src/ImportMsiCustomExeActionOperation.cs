/*
 * Writes each executable custom action of the package into the MSI database being built. For every
 * action, Build adds one CustomAction row and then one InstallExecuteSequence row. The
 * CustomAction row takes its type value from GetType and its source from the file key of the
 * action's file. The sequence row takes its condition and sequence number from the action's
 * Condition and its custom condition strings. When the package has no executable custom actions,
 * nothing is written and no progress message is set.
 */
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
    internal class ImportMsiCustomExeActionOperation : IMsiBuildOperation
    {
        public void Build(BuilderContext context)
        {
            // Returning early keeps the progress message from appearing when there is nothing to
            // add.
            if (context.Package.CustomActions.Exe.Count == 0)
            {
                return;
            }

            context.ProgressCallback.SetMessage("Adding custom actions...");
            foreach (var customAction in context.Package.CustomActions.Exe)
            {
                CreateCustomActionRow(context, customAction);
                CreateCustomActionSequenceRow(context, customAction);
            }
        }

        private static void CreateCustomActionSequenceRow(BuilderContext context, MsiCustomActionExe customAction)
        {
            // These defaults stay in effect when the action's Condition matches none of the switch
            // cases: an empty condition and sequence 6500.
            var allowedValue = string.Empty;
            var sequence = 6500;

            SetConditionStringAndSequenceNumber(customAction, ref allowedValue, ref sequence);

            // The condition is chosen in this order, each step overriding the one before: the
            // enum-derived condition, then a custom install condition, then a custom uninstall
            // condition, which also moves the action to 1650. Example: Condition FirstInstall with
            // both custom strings set ends as the uninstall string at sequence 1650.
            if (customAction.CustomConditionOnInstall.IsNotEmpty())
            {
                allowedValue = customAction.CustomConditionOnInstall;
            }

            if (customAction.CustomConditionOnUninstall.IsNotEmpty())
            {
                allowedValue = customAction.CustomConditionOnUninstall;
                sequence = 1650;
            }

            var row = context.InstallExecuteSequenceTable.CreateRow();
            row["Action"].Value = customAction.Name;
            row["Condition"].Value = allowedValue;
            row["Sequence"].Value = sequence;
            context.InstallExecuteSequenceTable.AddRow(row);
            MsiDatabaseUtils.UpdateSequences(context.InstallExecuteSequenceTable, sequence, row);
        }

        private static int GetType(MsiCustomActionExe customAction, BuilderContext context)
        {
            // The type starts at 3090, and flag bits are ORed into it, so each flag can be added
            // at most once.
            var type = 3090; 
            if (customAction.ContinueOnError)
            {
                type |= 64;
            }

            // An x64 folder only counts if it exists in the Directory table. For each one found,
            // the action's file path is prefix-matched against every path returned for it. The
            // first match adds 4096 and ends the search over the remaining folders.
            foreach (var x64Directory in MsiDatabaseConstants.X64Folders)
            {
                var directory = context.DirectoryTable
                    .FindRows()
                    .Where("Directory", x64Directory)
                    .GetSingleResult();
                if (directory is null)
                {
                    continue;
                }
                var directoryPath = context.GetDirectoryPath(directory);
                var isX64Application = false;
                foreach (var d in directoryPath)
                {
                    if (customAction.FilePath.StartsWith(d))
                    {
                        isX64Application = true;
                        break;
                    }
                }

                if (isX64Application)
                {
                    type |= 4096;
                    break;
                }
            }

            return type;
        }

        private static void CreateCustomActionRow(BuilderContext context, MsiCustomActionExe customAction)
        {
            var row = context.CustomActionTable.CreateRow();
            row["Action"].Value = customAction.Name;
            row["Type"].Value = GetType(customAction, context);
            // Source holds the key of the file found for the action's FilePath, not the path
            // itself.
            row["Source"].Value = context.FindFileKey(customAction.FilePath);
            row["Target"].Value = customAction.Arguments;
            context.CustomActionTable.AddRow(row);
        }

        private static void SetConditionStringAndSequenceNumber(MsiCustomActionExe customActionExe,
            ref string conditionString,
            ref int sequenceNumber)
        {
            // Enum values not listed here leave the caller's defaults untouched. Only the two
            // uninstall cases move the sequence to 1650; the other listed cases keep 6500.
            switch (customActionExe.Condition)
            {
                case CustomActionCondition.FirstInstall:
                    conditionString = "NOT Installed";
                    break;
                case CustomActionCondition.Modification:
                    conditionString = "Installed AND NOT REMOVE";
                    break;
                case CustomActionCondition.ChangeOrInstall:
                    conditionString = "NOT REMOVE";
                    break;
                case CustomActionCondition.BeforeUninstall:
                    conditionString = "Installed";
                    sequenceNumber = 1650;
                    break;
                case CustomActionCondition.FullUninstall:
                    conditionString = "REMOVE~=\"ALL\"";
                    sequenceNumber = 1650;
                    break;
            }
        }
    }
}
