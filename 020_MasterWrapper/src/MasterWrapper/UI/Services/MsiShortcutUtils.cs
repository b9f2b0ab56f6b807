/*
 * Finds the executable file name a shortcut launches, using the MSI database that
 * MsiDatabaseManager has open. An advertised shortcut is tried first: the target names a Feature,
 * which is linked through FeatureComponents to the component, whose KeyPath names a File row.
 * Otherwise a "[#key]" or "[!key]" target is looked up in the File table. As a last resort, the
 * final segment of the target path is used. Any result that is not an .exe yields null.
 */
using System;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Msi.Builder;

namespace MasterWrapper.UI.Services
{
    internal static class MsiShortcutUtils
    {
        public static string GetShortcutExecutable(string target, string componentKey)
        {
            var fileRowForAdvertisedShortcut = GetFileForAdvertisedShortcut(target, componentKey);
            if (fileRowForAdvertisedShortcut != null)
            {
                var exeFileName = fileRowForAdvertisedShortcut["FileName"].ValueAsString();
                // A key file that is not an .exe returns null at once; the other routes are not
                // tried.
                return exeFileName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)
                    ? DbFileNameUtils.GetTargetName(exeFileName, false)
                    : null;
            }
            else
            {
                string fileKey;
                if (target.StartsWith("[#") || target.StartsWith("[!"))
                {
                    // Case: [#file] or [!file]
                    if (target.EndsWith("]"))
                    {
                        // For "[#AppExe]", the first TrimStart leaves "AppExe]" and TrimEnd leaves
                        // "AppExe". For "[!AppExe]", the first TrimStart strips only '[', and the
                        // second strips the '!'.
                        fileKey = target
                            .TrimStart('[', '#')
                            .TrimStart('[', '!')
                            .TrimEnd(']');
                        var fileRow = MsiDatabaseManager.GetDatabase()?.FindTable("File")
                            ?.FindRows()
                            .Where("File", fileKey)
                            .GetSingleResult();
                        // A file reference with no matching row returns null and does not fall
                        // back to the path split. A target starting "[#" without a closing ']'
                        // does reach the split.
                        if (fileRow == null)
                        {
                            return null;
                        }

                        var exeFileName = fileRow?["FileName"].ValueAsString();
                        if (exeFileName == null)
                        {
                            return null;
                        }

                        return exeFileName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)
                            ? DbFileNameUtils.GetTargetName(exeFileName, false)
                            : null;
                    }
                }

                // For "[ProgramFilesFolder]Vendor\App.exe", the split gives "[ProgramFilesFolder",
                // "Vendor" and "App.exe", and the last segment is taken. Segments for which
                // IsWhiteSpace is true are dropped first.
                var secondChanceSegments = target.Split(']', '\\')
                    .Where(segment => !segment.IsWhiteSpace())
                    .ToArray();
                var secondChanceKey = secondChanceSegments.LastOrDefault();
                // "== true" turns a null key, from a target with no segments, into null.
                return secondChanceKey?.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) == true
                    ? secondChanceKey
                    : null;
            }
        }

        /// <summary>
        /// Each step must return exactly one row, or the method returns null. The FeatureComponents
        /// row must link this feature to this component, and the component's KeyPath is then used
        /// as a File key.
        /// </summary>
        private static MsiDataRow GetFileForAdvertisedShortcut(string target, string componentKey)
        {
            var featureRow = MsiDatabaseManager.GetDatabase()?.FindTable("Feature")
                ?.FindRows()
                .Where("Feature", target)
                .GetSingleResult();
            if (featureRow != null)
            {
                var featureComponentsRow = MsiDatabaseManager.GetDatabase()?.FindTable("FeatureComponents")
                    ?.FindRows()
                    .Where("Feature_", target)
                    .Where("Component_", componentKey)
                    .GetSingleResult();
                if (featureComponentsRow != null)
                {
                    var componentRow = MsiDatabaseUtils.FindOrInitPredefinedTable("Component")
                        ?.FindRows()
                        .Where("Component", componentKey)
                        .GetSingleResult();
                    if (componentRow != null)
                    {
                        var keyPath = componentRow["KeyPath"].ValueAsString();
                        return MsiDatabaseManager.GetDatabase()?.FindTable("File")
                            ?.FindRows()
                            .Where("File", keyPath)
                            .GetSingleResult();
                    }
                }
            }

            return null;
        }
    }
}
