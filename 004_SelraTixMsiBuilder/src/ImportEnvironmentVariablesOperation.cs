/*
 * Writes the package's environment variables into the MSI Environment table. Variables are grouped
 * by System or User type, and each group gets its own newly named component. Each variable becomes
 * one row whose Name column puts the install action, the uninstall action and the type as prefixes
 * in front of the real name. The remove and write standard actions are then added to the install
 * execute sequence, even when the package defines no variables.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
    internal class ImportEnvironmentVariablesOperation : IMsiBuildOperation
    {
        /// <summary>
        /// System variables get "*" in front of the name; user variables get nothing.
        /// </summary>
        private static readonly IDictionary<MsiEnvVarType, string> TypePrefixes = new ReadOnlyDictionary<MsiEnvVarType, string>(new Dictionary<MsiEnvVarType, string>()
        {
            { MsiEnvVarType.System, "*" },
            { MsiEnvVarType.User, String.Empty },
        });

        private static readonly IDictionary<MsiEnvVarOnInstallAction, string> OnInstallPrefixes = new ReadOnlyDictionary<MsiEnvVarOnInstallAction, string>(new Dictionary<MsiEnvVarOnInstallAction, string>()
        {
            { MsiEnvVarOnInstallAction.CreateOrUpdate, MsiDatabaseConstants.EnvVarOnInstallCreateOrUpdatePrefix },
            { MsiEnvVarOnInstallAction.Create, MsiDatabaseConstants.EnvVarOnInstallCreateIfDoesNotExistPrefix },
            { MsiEnvVarOnInstallAction.Remove, MsiDatabaseConstants.EnvVarOnInstallRemovePrefix },
        });

        private static readonly IDictionary<MsiEnvVarOnUninstallAction, string> OnUninstallPrefixes = new ReadOnlyDictionary<MsiEnvVarOnUninstallAction, string>(new Dictionary<MsiEnvVarOnUninstallAction, string>()
        {
            { MsiEnvVarOnUninstallAction.Remove, MsiDatabaseConstants.EnvVarOnUninstallRemovePrefix },
            { MsiEnvVarOnUninstallAction.Keep, MsiDatabaseConstants.EnvVarOnUninstallKeepPrefix },
        });

        /// <summary>
        /// Replace keeps the value as it is. AppendStart puts the insert-in-front marker after the
        /// value, and AppendEnd puts the append-at-end marker before it.
        /// </summary>
        private static readonly IDictionary<MsiEnvVarValueAction, System.Func<string, string>> ValueReplacemenetActions = new ReadOnlyDictionary<MsiEnvVarValueAction, System.Func<string, string>>(new Dictionary<MsiEnvVarValueAction, System.Func<string, string>>()
        {
            { MsiEnvVarValueAction.Replace, value => value },
            { MsiEnvVarValueAction.AppendStart, value => value + MsiDatabaseConstants.EnvVarInsertInFrontValue},
            { MsiEnvVarValueAction.AppendEnd, value => MsiDatabaseConstants.EnvVarAppendAtEndValue + value },
        });

        private const string SystemEnvVarComp = "EnvironmentSystemVariable";
        private const string UserEnvVarComp = "EnvironmentUserVariable";

        public void Build(BuilderContext context)
        {
            if (context.Package.EnvironmentVariables.IsNotEmpty())
            {
                context.ProgressCallback.SetMessage("Adding environment variables...");
            }

            //Group by type
            foreach (var envVarTypeGroup in context.Package.EnvironmentVariables.GroupBy(env => env.Msi.Type))
            {
                string componentNameBase;

                if(envVarTypeGroup.Key == MsiEnvVarType.System)
                {
                    // The generator makes the component name unique, so a second build of the same
                    // group cannot clash with an existing component.
                    componentNameBase = context.ComponentUCVG.GenerateUniqueFor(SystemEnvVarComp);
                }
                else
                {
                    componentNameBase = context.ComponentUCVG.GenerateUniqueFor(UserEnvVarComp);
                }

                MsiDatabaseUtils.InsertNewComponent(context.ComponentTable, context.FeatureTable, context.FeatureComponentTable, componentNameBase, 0, null);

                foreach (var envVar in envVarTypeGroup)
                {
                    var row = context.EnvironmentTable.CreateRow();

                    // The Environment key only has to be unique, so it is generated from the name;
                    // the real variable name goes in the Name column.
                    var environmentName = context.EnvironmentTableUCVG.GenerateUniqueFor(envVar.Name);

                    // For a system variable named PATH this yields install prefix + uninstall
                    // prefix + "*" + "PATH". An enum value missing from these read-only maps
                    // throws KeyNotFoundException.
                    var envVarName = OnInstallPrefixes[envVar.Msi.OnInstall] + OnUninstallPrefixes[envVar.Msi.OnUninstall] + TypePrefixes[envVar.Msi.Type] + envVar.Name;
                    var envVarValue = context.ConvertToFormatted(envVar.Value);
                    // The value is converted to formatted text first, and the chosen action then
                    // wraps the converted value.
                    envVarValue = ValueReplacemenetActions[envVar.Msi.ValueAction](envVarValue);

                    row["Environment"].Value = environmentName;
                    row["Name"].Value = envVarName;
                    row["Value"].Value = envVarValue;
                    // Each row points at the component of its type group, so installing that
                    // component writes the variable.
                    row["Component_"].Value = componentNameBase;

                    context.EnvironmentTable.AddRow(row);
                }
            }

            // Sequence number 3300 places removal before writing at 5200.
            MsiDatabaseUtils.AddStandartAction(context.InstallExecuteSequenceTable, "RemoveEnvironmentStrings", 3300, null);
            MsiDatabaseUtils.AddStandartAction(context.InstallExecuteSequenceTable, "WriteEnvironmentStrings", 5200, null);
        }
    }
}
