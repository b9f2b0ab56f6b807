/*
 * Collects the names of executables that MSI shortcuts start. Each Shortcut row's Target is
 * resolved as an advertised feature key leading to a component's key file, as a bracketed File
 * key, or as a literal path ending in .exe. The results are file names without extension, filtered
 * against the ignored set and deduplicated. The list is empty when there is no Shortcut table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelraTix.Commons;

namespace SelraTix.Database.Services
{
    /// <summary>
    /// Utility static methods for accessing shortcut elements in MSI database
    /// </summary>
    public static class MsiShortcutUtils
    {
        public static List<string> GetShortcutTargetExecutables(
            MsiDatabase database, 
            HashSet<string> ignoredProcesses)
        {
            MsiDataTable shortcutTable = database.FindTable("Shortcut");
            // The ignore check runs on names already stripped of directory and extension, using
            // the set's own comparer. Distinct is case-sensitive, so Setup and setup both remain.
            return shortcutTable?.Rows
                .Where(row => row["Target"].ValueAsString().IsNotEmpty())
                .Select(row => 
                    GetShortcutExecutable(database, row["Target"].ValueAsString(), 
                        row["Component_"].ValueAsString()))
                .Where(executable => executable.IsNotEmpty())
                .Select(Path.GetFileNameWithoutExtension)
                .Where(executable => !ignoredProcesses.Contains(executable))
                .Distinct()
                .ToList() 
               ?? new List<string>();
        }

        private static string GetShortcutExecutable(MsiDatabase database, string target, string componentKey)
        {
            //target could be a path to executable that should be started
            //in advertised shortcut target elements equals to a feature key
            //otherwise target elements equals to a file primary key
            //we handle here cases when we deal with files
            MsiDataRow fileRow = GetFileForAdvertisedShortcut(database, target, componentKey);
            if (fileRow != null)
            {
                // For an advertised shortcut, only an .exe key file counts. Any other key file
                // returns null without trying the routes below.
                string fileName = fileRow["FileName"].ValueAsString();
                return fileName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) 
                        ? MsiDatabaseUtils.GetTargetName(fileName, false) 
                        : null;
            }

            if (target.StartsWith("[#") || target.StartsWith("[!"))
            {
                // A target that starts with [# but continues after its closing bracket does not
                // end with ] and falls through to the path handling below.
                if (target.EndsWith("]"))
                {
                    // This first strips leading [ and # characters, then leading [ and !
                    // characters, then the trailing ], so both [#key] and [!key] reduce to key.
                    string itemKey = target
                        .TrimStart('[', '#')
                        .TrimStart('[', '!')
                        .TrimEnd(']');

                    MsiDataRow referencedFileRow = 
                        database.FindTable("File")?
                            .FindRows()
                            .Where("File", itemKey)
                            .GetSingleResult();

                    // A missing File table or an unknown key yields null here; the path handling
                    // below is not tried.
                    if (referencedFileRow == null) return null;

                    string fileName = referencedFileRow?["FileName"].ValueAsString();
                    if (fileName == null) return null;

                    return fileName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) 
                            ? MsiDatabaseUtils.GetTargetName(fileName, false) 
                            : null;
                }
            }

            //process cases for MsiShell to shortcuts when there is internal reference   
            string entry = target
                .Split("]\\".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)
                .LastOrDefault();
            // Splitting on ] and backslash with empty parts removed leaves the last segment, so
            // [ProgramFilesFolder]App\run.exe gives run.exe.
            if (entry.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
            {
                return entry;
            }

            return null;
        }

        private static MsiDataRow GetFileForAdvertisedShortcut(
            MsiDatabase database, 
            string target,
            string componentKey)
        {
            // The target counts as a feature key only if it names a Feature row, is linked to the
            // shortcut's component in FeatureComponents, and that component's KeyPath names a File
            // row. Any missing table or row ends the chain with null.
            MsiDataRow feature = database
                .FindTable("Feature")?
                .FindRows()
                .Where("Feature", target)
                .GetSingleResult();
            
            if (feature == null) return null;

            MsiDataRow featureComponent =       
                database.FindTable("FeatureComponents")?.FindRows()
                    .Where("Feature_", target)
                    .Where("Component_", componentKey)
                    .GetSingleResult();
            
            if (featureComponent == null) return null;

            MsiDataRow component = 
                database.FindTable("Component")?.FindRows()
                    .Where("Component", componentKey)
                    .GetSingleResult();
            
            if (component == null) return null;

            string componentKeyPath = component["KeyPath"].ValueAsString();

            return database.FindTable("File")?.FindRows()
                .Where("File", componentKeyPath)
                .GetSingleResult();
        }
    }
}
