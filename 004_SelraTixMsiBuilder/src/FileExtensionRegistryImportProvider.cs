/*
 * Turns file-type associations found in an imported registry tree into rows of the Extension,
 * MIME, ProgId, Verb and Icon tables. Import walks every classes root of the search map that is
 * present in the tree and passes each child key starting with a dot to ImportFileExtension. That
 * method looks up the extension's ProgId across the related classes roots. Every shell command of
 * the ProgId must resolve to one and the same file key. The new rows are then tied to that file's
 * component and feature. Values copied into columns are marked imported on the shared import
 * context, and extensions with a ShellNew key go out as plain registry rows instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Package;
using SelraTix.Tpw;

namespace SelraTix.Msi.Builder
{
    public class FileExtensionRegistryImportProvider : DefaultRegistryImportProvider
    {
        #region Constants

        private const string HKCUClassesKey = @"HKEY_CURRENT_USER\SOFTWARE\Classes";
        private const string MIMEContentTypeSubKey = @"MIME\Database\Content Type";
        /// <summary>
        /// Lets a verb command that names a program without a path be turned into a full path
        /// through the program's App Paths entry.
        /// </summary>
        private const string AppPathKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths";

        /// <summary>
        /// Subkey names, joined onto a ProgId, verb or extension key with CombineKey.
        /// </summary>
        private const string CLSIDSubKey = "CLSID";
        private const string ShellSubKey = "shell";
        private const string CommandSubKey = "command";
        private const string DefaultIconSubType = "DefaultIcon";
        private const string ShellNewSubKey = "ShellNew";

        /// <summary>
        /// Value names, read with FindRegValueByName. CLSIDName is read from MIME content-type keys
        /// and also names the MIME table's CLSID column.
        /// </summary>
        private const string CLSIDName = "CLSID";
        private const string CurVerName = "CurVer";
        private const string ContentTypeName = "Content Type";

        #endregion

        /// <summary>
        /// Maps a classes root to the roots searched when a ProgId or a MIME CLSID referenced from
        /// it is looked up. This lets an extension under one root name a ProgId registered under
        /// another. Lookups stop at the first root, in the map's order, that holds the key.
        /// </summary>
        private static readonly MultiMap<string, string> ClassesLocationsToSearchByKey;

        /// <summary>
        /// Each of the three roots gets the same three search locations, put in the order
        /// current-user, machine, then the WOW64 machine root.
        /// </summary>
        static FileExtensionRegistryImportProvider()
        {
            ClassesLocationsToSearchByKey = new MultiMap<string, string>();
            ClassesLocationsToSearchByKey.Put(HKLMClassesKey, HKCUClassesKey);
            ClassesLocationsToSearchByKey.Put(HKLMClassesKey, HKLMClassesKey);
            ClassesLocationsToSearchByKey.Put(HKLMClassesKey, HKLMWOW64ClassesKey);

            ClassesLocationsToSearchByKey.Put(HKLMWOW64ClassesKey, HKCUClassesKey);
            ClassesLocationsToSearchByKey.Put(HKLMWOW64ClassesKey, HKLMClassesKey);
            ClassesLocationsToSearchByKey.Put(HKLMWOW64ClassesKey, HKLMWOW64ClassesKey);

            ClassesLocationsToSearchByKey.Put(HKCUClassesKey, HKCUClassesKey);
            ClassesLocationsToSearchByKey.Put(HKCUClassesKey, HKLMClassesKey);
            ClassesLocationsToSearchByKey.Put(HKCUClassesKey, HKLMWOW64ClassesKey);

        }

        public override void Import(RegistryImportContext importContext)
        {
            foreach (var item in ClassesLocationsToSearchByKey)
            {
                // Roots absent from the imported tree come back as null and are skipped.
                var classesNode = importContext.FindNode(item.Key);
                if (classesNode != null)
                {
                    // Children named with a leading dot, such as ".txt", are extensions. ProgId
                    // and other keys are reached only through them.
                    var extNodes = classesNode.Children.Where(x => x.SubKey.StartsWith("."));
                    foreach (var extNode in extNodes)
                    {
                        ImportFileExtension(importContext, extNode, item.Key);
                    }
                }
            }
        }

        private void ImportFileExtension(RegistryImportContext importContext, RegistryImportTreeNode extNode, string currentClassesKey)
        {
            // The extension key's default value names its ProgId. An extension without that value
            // is left untouched.
            var defaultExtItem = extNode.FindRegValueByName(null);
            if (defaultExtItem != null)
            {
                // Initializes the Registry table whichever branch runs below. The returned table
                // is not used here.
                MsiDatabaseUtils.FindOrInitPredefinedTable("Registry");
                var progIdNode = FindProgIdNode(importContext, currentClassesKey, defaultExtItem.Value.SafeToString());
                if (progIdNode != null)
                {
                    // Without a single file key behind the ProgId's commands there is no component
                    // to own the rows. The extension is dropped and none of its values are marked
                    // imported.
                    var fileKeyInfo = GetProgIdFileKeyInfo(importContext, progIdNode.Key); if (fileKeyInfo == null) return;

                    var componentKey = GetComponentKey(fileKeyInfo.Key);

                    // An extension with a ShellNew subkey gets no Extension, MIME, ProgId or Verb
                    // rows. Its node is handed to CreateRegistryRowsForNode under the file's
                    // component instead.
                    var shellNewNode = importContext.FindNode(CombineKey(extNode.Key, ShellNewSubKey));
                    if (shellNewNode != null)
                    {
                        CreateRegistryRowsForNode(importContext, extNode, componentKey);
                        return;
                    }

                    var extensionTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Extension");

                    var extensionRow = extensionTable.CreateRow();
                    // TrimStart strips every leading dot, so ".txt" becomes "txt". MIME and Verb
                    // rows point back to the extension by this same string.
                    var extensionStr = extNode.SubKey.TrimStart('.');
                    extensionRow["Extension"].Value = extensionStr;
                    extensionRow["Component_"].Value = componentKey;
                    extensionRow["ProgId_"].Value = defaultExtItem.Value;

                    //*************** handle content type
                    var contentTypeItem = extNode.FindRegValueByName(ContentTypeName);
                    if (contentTypeItem != null)
                    {
                        extensionRow["MIME_"].Value = contentTypeItem.Value;
                        importContext.MarkImported(contentTypeItem);
                    }
                    // The extension takes the feature of the component that owns the file, read
                    // from that component's FeatureComponents row.
                    var featureComponentRow = MsiDatabaseUtils.FindOrInitPredefinedTable("FeatureComponents").FindRows()
                                                              .Where("Component_", componentKey)
                                                              .GetSingleResult();
                    extensionRow["Feature_"].Value = featureComponentRow["Feature_"].Value;
                    if (defaultExtItem != null)
                    {
                        importContext.MarkImported(defaultExtItem);
                    }
                    // First writer wins. When the same extension appears under several classes
                    // roots only the first row is kept, while the values seen later are still
                    // marked imported.
                    if (extensionTable.FindRows().Where("Extension", extensionStr).GetSingleResult().IsEmpty())
                    {
                        extensionTable.AddRow(extensionRow);
                    }
                    //***************** add mime
                    if (contentTypeItem != null)
                    {
                        var mimeTable = MsiDatabaseUtils.FindOrInitPredefinedTable("MIME");
                        // One MIME row per content type. The first extension seen with that type
                        // becomes its Extension_.
                        var mimeRow = mimeTable.FindRows().Where("ContentType", contentTypeItem.Value).GetSingleResult();
                        if (mimeRow == null)
                        {
                            mimeRow = mimeTable.CreateRow();
                            mimeRow["ContentType"].Value = contentTypeItem.Value;
                            mimeRow["Extension_"].Value = extensionStr;
                            // The CLSID comes from the MIME database key of the same content type,
                            // searched across the related classes roots.
                            var clsidValue = FindContentTypeCLSIDItem(importContext, currentClassesKey, contentTypeItem.Value.SafeToString());
                            if (clsidValue != null)
                            {
                                mimeRow[CLSIDName].Value = clsidValue.Value;
                                importContext.MarkImported(clsidValue);
                            }
                            if (mimeTable.FindRows().Where("ContentType", contentTypeItem.Value).GetSingleResult().IsEmpty())
                            {
                                mimeTable.AddRow(mimeRow);
                            }
                        }
                    }
                    //**************** add progid
                    var progIdTable = MsiDatabaseUtils.FindOrInitPredefinedTable("ProgId");
                    // Several extensions can share a ProgId. Its row, icon included, is built only
                    // for the first of them.
                    var progIdRow = progIdTable.FindRows().Where("ProgId", defaultExtItem.Value.SafeToString()).GetSingleResult();
                    if (progIdRow == null)
                    {
                        progIdRow = progIdTable.CreateRow();
                        progIdRow["ProgId"].Value = defaultExtItem.Value.SafeToString();
                        var progIdDefItem = progIdNode.FindRegValueByName(null);
                        if (progIdDefItem != null)
                        {
                            // The ProgId key's default value becomes Description.
                            progIdRow["Description"].Value = progIdNode.FindRegValueByName(null)?.Value;
                            importContext.MarkImported(progIdDefItem);
                        }
                        // Class_ is the default value of the ProgId's CLSID subkey.
                        var classItem = importContext.FindNode(CombineKey(progIdNode.Key, CLSIDSubKey))?.FindRegValueByName(null);
                        if (classItem != null)
                        {
                            progIdRow["Class_"].Value = classItem.Value;
                            importContext.MarkImported(classItem);
                        }
                        // A CurVer value links this ProgId to another ProgId through
                        // ProgId_Parent.
                        var currVerItem = progIdNode.FindRegValueByName(CurVerName);
                        if (currVerItem != null)
                        {
                            progIdRow["ProgId_Parent"].Value = currVerItem.Value;
                            importContext.MarkImported(currVerItem);
                        }
                        CreateIcon(importContext, progIdNode, progIdRow, fileKeyInfo);
                        if (progIdTable.FindRows().Where("ProgId", defaultExtItem.Value.SafeToString()).GetSingleResult().IsEmpty())
                        {
                            progIdTable.AddRow(progIdRow);
                        }
                    }
                    //**************** add verbs
                    var verbsNode = importContext.FindNode(CombineKey(progIdNode.Key, ShellSubKey));
                    // A Verb row is made for every child of the shell key, whether or not it has a
                    // command subkey.
                    if (verbsNode != null && verbsNode.Children.IsNotEmpty())
                    {
                        var verbTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Verb");
                        foreach (var child in verbsNode.Children)
                        {
                            var verbRow = verbTable.CreateRow();
                            verbRow["Extension_"].Value = extensionStr;
                            verbRow["Verb"].Value = child.SubKey;
                            var defItem = child.FindRegValueByName(null);
                            if (defItem != null)
                            {
                                verbRow["Command"].Value = defItem.Value;
                                importContext.MarkImported(defItem);
                            }
                            var commandNode = importContext.FindNode(CombineKey(child.Key, CommandSubKey));
                            if (commandNode != null)
                            {
                                var cmdValue = commandNode.FindRegValueByName(null);
                                if (cmdValue != null)
                                {
                                    // Strips the program path, quoted or bare, out of the command
                                    // line. Example: "C:\App\app.exe" "%1" with path
                                    // C:\App\app.exe leaves "%1" after trimming.
                                    var argValue = cmdValue.Value.SafeToString()
                                                           .Replace(@"""" + fileKeyInfo.Path + @"""", string.Empty)
                                                           .Replace(fileKeyInfo.Path, string.Empty).Trim();
                                    verbRow["Argument"].Value = FormatValue(importContext, argValue);
                                    importContext.MarkImported(cmdValue);
                                }
                            }
                            // Verb rows are keyed by extension and verb together, so a verb
                            // repeated under another classes root is not added twice.
                            if (verbTable.FindRows().Where("Extension_", extensionStr).Where("Verb", child.SubKey)
                                         .GetSingleResult().IsEmpty())
                            {
                                verbTable.AddRow(verbRow);
                            }
                        }
                        // The shell key's own default value is marked imported too. No column here
                        // receives it.
                        var leftDefault = verbsNode.FindRegValueByName(null);
                        if (leftDefault != null) importContext.MarkImported(leftDefault);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the one file that all verb commands of a ProgId launch. Each command's default
        /// value goes through SearchFileKey, with an App Paths lookup as fallback.
        /// </summary>
        private PathToKeySearchResult GetProgIdFileKeyInfo(RegistryImportContext context, string progIdKey)
        {
            var shellNode = context.FindNode(CombineKey(progIdKey, ShellSubKey));
            if (shellNode != null)
            {
                var searchResults = new List<PathToKeySearchResult>();
                foreach (var child in shellNode.Children)
                {
                    var commandNode = context.FindNode(CombineKey(child.Key, CommandSubKey));
                    if (commandNode != null)
                    {
                        var cmdDefValue = commandNode.FindRegValueByName(null);
                        if (cmdDefValue != null)
                        {
                            var result = SearchFileKey(context, cmdDefValue.Value.SafeToString());
                            if (result != null)
                            {
                                searchResults.Add(result);
                            } else
                            {
                                // A command not found directly is looked up through App Paths
                                // before it counts toward the check below.
                                result = GetFileKeyInfoFromAppPaths(context, cmdDefValue.Value.SafeToString());
                                if (result != null) searchResults.Add(result);
                            }
                        }
                    }
                }
                if (searchResults.IsNotEmpty())
                {
                    // Every verb with a command subkey must have resolved. Example: open and print
                    // both resolve, giving 2 results against 2 command keys, which passes. One
                    // unresolved command, or a command key without a default value, makes the
                    // counts differ and yields null.
                    if (searchResults.Select(x => x.Key).Count() == shellNode.Children.Where(x => context.FindNode(CombineKey(x.Key, CommandSubKey)) != null).Count())
                    {
                        // All results must name the same file key. If print launches a different
                        // program than open, null is returned and the extension is skipped.
                        if (searchResults.Select(x => x.Key).Distinct().Count() == 1)
                        {
                            return searchResults.First().IsNotEmpty() ? searchResults.First() : null;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves only commands without any backslash, by finding the program under App Paths and
        /// searching the file key of the path stored there.
        /// </summary>
        private PathToKeySearchResult GetFileKeyInfoFromAppPaths(RegistryImportContext context, string commandPath)
        {
            if (!commandPath.Contains(@"\"))
            {
                // Whitespace tokens are taken from last to first, each time trimming trailing
                // characters that belong to that token. Example: for "app.exe %1" the tail "%1"
                // leaves "app.exe", looked up as App Paths\app.exe.
                foreach (var tail in commandPath.Split().AsEnumerable().Reverse().ToList())
                {
                    var path = commandPath.TrimEnd(tail.ToCharArray()).TrimEnd().Trim('"');
                    var appPathsNode = context.FindNode(CombineKey(AppPathKey, path));
                    // A name without extension, such as "app", is retried as "app.exe".
                    if (appPathsNode == null && !path.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                    {
                        appPathsNode = context.FindNode(CombineKey(AppPathKey, path + ".exe"));
                    }
                    if (appPathsNode != null)
                    {
                        var defaultItem = appPathsNode.FindRegValueByName(null);
                        if (defaultItem != null && defaultItem.Value.SafeToString().IsNotEmpty())
                        {
                            // The first App Paths entry with a non-empty default ends the search,
                            // even if SearchFileKey finds no file key for its path.
                            return SearchFileKey(context, defaultItem.Value.SafeToString());
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sets the ProgId row's Icon_ from an icon extracted where the build runs. The location
        /// comes from the ProgId's DefaultIcon value or, failing that, from the resolved file's own
        /// path.
        /// </summary>
        private void CreateIcon(RegistryImportContext importContext, RegistryImportTreeNode progIdNode, MsiDataRow progIdRow, PathToKeySearchResult fileKeyInfo)
        {
            var defaultIconItem = importContext.FindNode(CombineKey(progIdNode.Key, DefaultIconSubType))?.FindRegValueByName(null);
            var iconPath = defaultIconItem?.Value.SafeToString();
            if (iconPath.IsEmpty()) iconPath = fileKeyInfo.Path;
            if (iconPath.IsNotEmpty())
            {
                // Location format is path[,index]. Example: "C:\App\app.exe",1 gives path
                // C:\App\app.exe after expanding variables and trimming quotes, and index 1. With
                // no comma the index is 0.
                var iconInfo = iconPath.Split(",".ToCharArray());
                var iconDefaultPath = Environment.ExpandEnvironmentVariables(iconInfo[0]).Trim('"');
                var iconIndex = iconInfo.Length > 1 ? iconInfo[1] : "0";
                // Nothing is extracted unless the index parses as an integer and the file exists
                // at that path. In that case Icon_ stays unset.
                if (iconDefaultPath.IsNotEmpty() && iconIndex.IsNotEmpty() && iconIndex.IsInt() && File.Exists(iconDefaultPath))
                {
                    var extractedIcon = IconExtractor.ExtractIconAsStream(iconDefaultPath, iconIndex.ToInt());
                    if (extractedIcon.IsNotEmpty())
                    {
                        var iconTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Icon");
                        var iconKey = MsiDatabaseUtils.GenerateUniqueKey(iconTable, "Name", "Icon", ".ico");
                        var iconRow = iconTable.CreateRow();
                        iconRow["Name"].Value = iconKey;
                        iconRow["Data"].Value = extractedIcon;
                        iconTable.AddRow(iconRow);
                        extractedIcon.Close();
                        progIdRow["Icon_"].Value = iconKey;
                    }
                }
                // DefaultIcon is marked imported even when no icon was extracted. The fallback
                // path has no registry value to mark.
                if (defaultIconItem != null)
                {
                    importContext.MarkImported(defaultIconItem);
                }
            }
        }

        /// <summary>
        /// Only the first root that holds the content-type key is consulted. If it lacks a CLSID
        /// value, null is returned without trying the remaining roots.
        /// </summary>
        private RegistryImportItem FindContentTypeCLSIDItem(RegistryImportContext importContext, string currentClassesKey, string contentType)
        {
            foreach (var searchClassesKey in ClassesLocationsToSearchByKey[currentClassesKey])
            {
                var node = importContext.FindNode(CombineKey(searchClassesKey, MIMEContentTypeSubKey, contentType));
                if (node != null)
                {
                    return node.FindRegValueByName(CLSIDName);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the ProgId key from the first related classes root, in the map's order, that
        /// contains it, or null when none does.
        /// </summary>
        private RegistryImportTreeNode FindProgIdNode(RegistryImportContext importContext, string currentClassesKey, string progIdValue)
        {
            foreach (var classesKey in ClassesLocationsToSearchByKey[currentClassesKey])
            {
                var progIdNode = importContext.FindNode(CombineKey(classesKey, progIdValue));
                if (progIdNode != null)
                {
                    return progIdNode;
                }
            }
            return null;
        }
    }
}
