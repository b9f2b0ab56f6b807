/*
 * Turns file-extension keys found under the registry Classes locations into Windows Installer
 * Extension, MIME, ProgId, Verb and Icon rows. Import walks every dot-prefixed child of each
 * Classes root. ImportFileExtension then follows the extension's default value to its ProgId key,
 * searching only the roots that the static map pairs with the root the extension came from. All of
 * the ProgId's shell verbs must resolve to one file key, found either directly or through App
 * Paths, and that key's component and feature are used for the rows. Each consumed registry value
 * is marked imported in the shared context, and most rows are added only when no row with the same
 * key exists yet.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Shared;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelraTix.Services
{
    public class FileExtensionRegistryImportProvider : DefaultRegistryImportProvider
    {
        private const string HKCUClassesKey = @"HKEY_CURRENT_USER\SOFTWARE\Classes";
        private const string MIMEContentTypeSubKey = @"MIME\Database\Content Type";
        private const string AppPathKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths";
        private const string CLSIDSubKey = "CLSID";
        private const string ShellSubKey = "shell";
        private const string CommandSubKey = "command";
        private const string DefaultIconSubType = "DefaultIcon";
        private const string ShellNewSubKey = "ShellNew";
        private const string CLSIDName = "CLSID";
        private const string CurVerName = "CurVer";
        private const string ContentTypeName = "Content Type";
        /// <summary>
        /// Maps each Classes root to the roots searched for its ProgId and MIME keys; the first
        /// root searched that holds the key wins.
        /// </summary>
        private static readonly MultiMap<string, string> ClassesLocationsToSearchByKey = new MultiMap<string, string>();

        static FileExtensionRegistryImportProvider()
        {
            // Both HKLM roots, native and WOW64, search each other as well as themselves, so an
            // extension in one can point at a ProgId registered in the other; HKCU searches only
            // itself.
            ClassesLocationsToSearchByKey.Put(HKLMClassesKey, HKLMClassesKey);
            ClassesLocationsToSearchByKey.Put(HKLMClassesKey, HKLMWOW64ClassesKey);
            ClassesLocationsToSearchByKey.Put(HKLMWOW64ClassesKey, HKLMClassesKey);
            ClassesLocationsToSearchByKey.Put(HKLMWOW64ClassesKey, HKLMWOW64ClassesKey);
            ClassesLocationsToSearchByKey.Put(HKCUClassesKey, HKCUClassesKey);
        }

        public override void Import(RegistryImportContext importContext)
        {
            // Only the map's keys are enumerated here, one entry per distinct root, so each root's
            // extensions are visited once.
            foreach (KeyValuePair<string, ICollection<string>> entry in ClassesLocationsToSearchByKey)
            {
                RegistryImportTreeNode node = importContext.FindNode(entry.Key);
                if (node != null)
                {
                    // Only direct children whose name starts with a dot are treated as extensions,
                    // such as ".txt"; ProgId keys sitting beside them are skipped.
                    foreach (RegistryImportTreeNode extNode in node.Children.Where(x => x.SubKey.StartsWith(".")))
                    {
                        ImportFileExtension(importContext, extNode, entry.Key);
                    }
                }
            }
        }

        private void ImportFileExtension(RegistryImportContext importContext, RegistryImportTreeNode extNode, string currentClassesKey)
        {
            // The unnamed (default) value names the ProgId; an extension key without it is ignored
            // entirely and none of its values are marked imported.
            RegistryImportItem progIdItem = extNode.FindRegValueByName(null);
            if (progIdItem != null)
            {
                // Makes sure the Registry table exists before anything below can write to it,
                // including the ShellNew path.
                MsiDatabaseUtils.FindOrInitPredefinedTable("Registry");

                //Find the ProgId the extension is linked to. The link can be found in
                //HKCU (or HKLM)\Software\classes\.ext, where the (Default) value
                //is the name of the ProgID key located in HKLM (or HKCU)\Software\Classes
                RegistryImportTreeNode progIdNode = FindProgIdNode(importContext, currentClassesKey, progIdItem.Value.SafeToString());

                if (progIdNode != null)
                {
                    //The component where the file of this extension is
                    PathToKeySearchResult fileKeyInfo = GetProgIdFileKeyInfo(importContext, progIdNode.Key);
                    // Without a single resolved file there is no component to own the rows, so the
                    // extension is left unimported, including any ShellNew key.
                    if (fileKeyInfo == null)
                    {
                        return;
                    }
                    String componentKey = GetComponentKey(fileKeyInfo.Key);

                    // This flag is set when the extension has a ShellNew subkey.
                    // In that case the whole extension key goes through the generic Registry rows
                    // instead of the Extension table, and nothing more is done for it.
                    bool hasShellNewSubKey = importContext.FindNode(CombineKey(extNode.Key, ShellNewSubKey)) != null;

                    if (hasShellNewSubKey)
                    {
                        CreateRegistryRowsForNode(importContext, extNode, componentKey);
                        return;
                    }

                    MsiDataTable extension = MsiDatabaseUtils.FindOrInitPredefinedTable("Extension");
                    MsiDataRow extensionRow = extension.CreateRow();
                    // TrimStart removes every leading dot, so ".txt" is stored as "txt"; the MIME
                    // and Verb rows below reuse this same name.
                    string extensionName = extNode.SubKey.TrimStart('.');
                    extensionRow["Extension"].Value = extensionName;
                    extensionRow["Component_"].Value = componentKey;
                    extensionRow["ProgId_"].Value = progIdItem.Value;

                    //Content Type value
                    RegistryImportItem contentTypeItem = extNode.FindRegValueByName(ContentTypeName);
                    if (contentTypeItem != null)
                    {
                        extensionRow["MIME_"].Value = contentTypeItem.Value;
                        importContext.MarkImported(contentTypeItem);

                    }
                    
                    // The extension is placed in the same feature as the FeatureComponents row for
                    // its component.
                    MsiDataRow featureRecord = MsiDatabaseUtils.FindOrInitPredefinedTable("FeatureComponents").FindRows().Where("Component_", componentKey).GetSingleResult();
                    extensionRow["Feature_"].Value = featureRecord["Feature_"].Value;

                    // The ProgId value is marked imported even when the duplicate check below
                    // keeps the Extension row out.
                    if (progIdItem != null)
                    {
                        importContext.MarkImported(progIdItem);
                    }

                    // When two Classes roots define the same extension, only the first one
                    // processed produces an Extension row; the later one still marks its values
                    // imported.
                    if (extension.FindRows().Where("Extension", extensionName).GetSingleResult().IsEmpty())
                    {
                        extension.AddRow(extensionRow);
                    }

                    //Check if there is a ProgID item with the contenttype value (because the information for the contenttype value might be there)
                    //and creating an MIME entry for the Contenttype value (using MIME table)
                    if (contentTypeItem != null)
                    {
                        MsiDataTable mime = MsiDatabaseUtils.FindOrInitPredefinedTable("MIME");
                        // A MIME row is created only for a content type not seen yet, and it
                        // records the extension that first claimed that type.
                        MsiDataRow mimeRow = mime.FindRows().Where("ContentType", contentTypeItem.Value).GetSingleResult();
                        if (mimeRow == null)
                        {
                            mimeRow = mime.CreateRow();
                            mimeRow["ContentType"].Value = contentTypeItem.Value;
                            mimeRow["Extension_"].Value = extensionName;
                            // The CLSID comes from MIME\Database\Content Type\<type> in the first
                            // searched root that has that key; if that key lacks a CLSID value,
                            // other roots are not tried.
                            RegistryImportItem contentTypeCLSIDItem = FindContentTypeCLSIDItem(importContext, currentClassesKey, contentTypeItem.Value.SafeToString());
                            if (contentTypeCLSIDItem != null)
                            {
                                mimeRow["CLSID"].Value = contentTypeCLSIDItem.Value;
                                importContext.MarkImported(contentTypeCLSIDItem);
                            }

                            if (mime.FindRows().Where("ContentType", contentTypeItem.Value).GetSingleResult().IsEmpty())
                            {
                                mime.AddRow(mimeRow);
                            }
                        }
                    }

                    //Add data for ProgID record - populates ProgID table
                    MsiDataTable progId = MsiDatabaseUtils.FindOrInitPredefinedTable("ProgId");
                    // The ProgId row, with its description, class, parent and icon, is built only
                    // once per ProgId, so later extensions pointing at the same ProgId reuse the
                    // first row; verb rows below are still added per extension.
                    MsiDataRow progIdRow = progId.FindRows().Where("ProgId", progIdItem.Value.SafeToString()).GetSingleResult();
                    if (progIdRow == null)
                    {
                        //progIdRow values
                        progIdRow = progId.CreateRow();
                        progIdRow["ProgId"].Value = progIdItem.Value.SafeToString();

                        //Populate Description value
                        RegistryImportItem progDescription = progIdNode.FindRegValueByName(null);
                        if (progDescription != null)
                        {
                            progIdRow["Description"].Value = progIdNode.FindRegValueByName(null)?.Value;
                            importContext.MarkImported(progDescription);
                        }
                        

                        // Class_ is the default value of the ProgId's own CLSID subkey.
                        RegistryImportItem classItem = importContext.FindNode(CombineKey(progIdNode.Key, CLSIDSubKey))?.FindRegValueByName(null);
                        if (classItem != null)
                        {
                            progIdRow["Class_"].Value = classItem.Value;
                            importContext.MarkImported(classItem);
                        }

                        RegistryImportItem currentVersionItem = progIdNode.FindRegValueByName(CurVerName);
                        if (currentVersionItem != null)
                        {
                            // The CurVer value is copied into ProgId_Parent as it is; no row for
                            // that ProgId is looked up or created here.
                            progIdRow["ProgId_Parent"].Value = currentVersionItem.Value;
                            importContext.MarkImported(currentVersionItem);
                        }

                        // CreateIcon may set Icon_ on this row, so it has to run before the row is
                        // added.
                        CreateIcon(importContext, progIdNode, progIdRow, fileKeyInfo);

                        if (progId.FindRows().Where("ProgId", progIdItem.Value.SafeToString()).GetSingleResult().IsEmpty())
                        {
                            progId.AddRow(progIdRow);
                        }
                    }

                    // Each child of the ProgId's shell key becomes one verb row keyed by extension
                    // and verb name; the duplicate check makes the first root processed win for a
                    // given pair.
                    RegistryImportTreeNode shellNode = importContext.FindNode(CombineKey(progIdNode.Key, ShellSubKey));
                    if (shellNode != null && shellNode.Children.IsNotEmpty())
                    {
                        MsiDataTable verb = MsiDatabaseUtils.FindOrInitPredefinedTable("Verb");
                        foreach (RegistryImportTreeNode cmd in shellNode.Children)
                        {
                            MsiDataRow verbRow = verb.CreateRow();
                            verbRow["Extension_"].Value = extensionName;
                            verbRow["Verb"].Value = cmd.SubKey;
                            // The verb key's own default value goes to Command; the launched
                            // command line lives in the command subkey and is reduced to arguments
                            // below.
                            RegistryImportItem cmdCommandItem = cmd.FindRegValueByName(null);
                            if (cmdCommandItem != null)
                            {
                                verbRow["Command"].Value = cmdCommandItem.Value;
                                importContext.MarkImported(cmdCommandItem);
                            }
                            RegistryImportTreeNode cmdCommandNode = importContext.FindNode(CombineKey(cmd.Key, CommandSubKey));
                            if (cmdCommandNode != null)
                            {
                                RegistryImportItem cmdActualCommandItem = cmdCommandNode.FindRegValueByName(null);
                                if (cmdActualCommandItem != null)
                                {
                                    string rawCommand = cmdActualCommandItem.Value.SafeToString();
                                    // Strips the resolved executable path, first in quotes and
                                    // then bare, leaving only the arguments: for "C:\App\app.exe"
                                    // "%1" with path C:\App\app.exe the result is "%1" with its
                                    // quotes.
                                    string command = rawCommand.Replace("\"" + fileKeyInfo.Path + "\"", string.Empty).Replace(fileKeyInfo.Path, string.Empty).Trim();
                                    // A command with no backslash names its program without a
                                    // folder, such as notepad.exe %1; if App Paths has a
                                    // notepad.exe entry, the name found is notepad.exe and the
                                    // arguments become everything after it, %1.
                                    string appPathsProgramName = rawCommand.Contains(@"\") ? null : FindAppPathsProgramName(importContext, rawCommand);
                                    if (appPathsProgramName != null)
                                    {
                                        command = rawCommand.Substring(appPathsProgramName.Length).Trim();
                                    }
                                    verbRow["Argument"].Value = FormatValue(importContext,command);
                                    importContext.MarkImported(cmdActualCommandItem);
                                }
                            }

                            if (verb.FindRows().Where("Extension_", extensionName).Where("Verb", cmd.SubKey).GetSingleResult().IsEmpty())
                            {
                                verb.AddRow(verbRow);
                            }
                        }

                        //Mark the 'shell' key as imported
                        RegistryImportItem importItem = shellNode.FindRegValueByName(null);
                        if (importItem != null)
                        {
                            importContext.MarkImported(importItem);
                        }

                    }                  
                }
            }
        }

        /// <summary>
        /// Resolves the one file that all of a ProgId's verbs launch. Each verb's command line is
        /// matched to a file key by SearchFileKey, falling back to GetFileKeyInfoFromAppPaths.
        /// Returns null when the ProgId has no shell key, when no verb resolves, or when the
        /// resolved keys differ.
        /// </summary>
        private PathToKeySearchResult GetProgIdFileKeyInfo(RegistryImportContext context, string progIdKey)
        {
            RegistryImportTreeNode shellNode = context.FindNode(CombineKey(progIdKey, ShellSubKey));
            if (shellNode != null)
            {
                List<PathToKeySearchResult> similarPathResults = new List<PathToKeySearchResult>();
                foreach (RegistryImportTreeNode cmd in shellNode.Children)
                {
                    RegistryImportTreeNode cmdCommandNode = context.FindNode(CombineKey(cmd.Key,CommandSubKey));
                    if (cmdCommandNode != null)
                    {
                        RegistryImportItem cmdActualCommandItem = cmdCommandNode.FindRegValueByName(null);
                        if (cmdActualCommandItem != null)
                        {
                            PathToKeySearchResult searchResult = SearchFileKey(context, cmdActualCommandItem.Value.SafeToString());
                            if (searchResult != null)
                            {
                                similarPathResults.Add(searchResult);
                            }
                            else
                            {
                                searchResult = GetFileKeyInfoFromAppPaths(context, cmdActualCommandItem.Value.SafeToString());
                                if (searchResult != null)
                                {
                                    similarPathResults.Add(searchResult);
                                }
                            }
                        }
                    }
                }

                if (similarPathResults.IsNotEmpty())
                {
                    //Check if there is only one file key / path amongst all verbs
                    //in such case, this is the file resolved
                    if (similarPathResults.Select(x => x.Key).Count() == shellNode.Children.Where(x => context.FindNode(CombineKey(x.Key, CommandSubKey)) != null).Count())
                    {
                        // All results must share one key: open and print verbs resolving to the
                        // same file pass, while a print verb pointing at a second executable makes
                        // the ProgId unresolved.
                        if (similarPathResults.Select(x => x.Key).Distinct().Count() == 1)
                        {
                            return similarPathResults.First().IsNotEmpty() ? similarPathResults.First() : null;
                        }
                    }
                }

            }

            return null;
        }

        //Some file extensions do not have the path in verbs
        private PathToKeySearchResult GetFileKeyInfoFromAppPaths(RegistryImportContext context, string commandPath)
        {
            // Only commands containing no backslash are tried; any other command returns null.
            if (!commandPath.Contains(@"\"))
            {
                List<string> words = commandPath.Split().Reverse().ToList();
                string remaining = commandPath;
                foreach (string word in words)
                {
                    // Words are peeled off the end one at a time and what remains is tried as an
                    // App Paths entry name. TrimEnd removes any trailing characters that occur in
                    // the word, not the word as a string. For vlc --started-from-file "%1" the
                    // candidates are vlc --started-from-file, then vlc (also tried as vlc.exe),
                    // then an empty name.
                    remaining = remaining.TrimEnd(word.ToCharArray()).TrimEnd();
                    string fileName = remaining.Trim('\"');
                    RegistryImportTreeNode appPathsNode = context.FindNode(CombineKey(AppPathKey, fileName));
                    //Try searching with the .exe extension as app paths is always .exe - this should fix lot of issues with VLC but also potentially other apps that don't have .exe in command
                    if (appPathsNode == null && !fileName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                    {
                        appPathsNode = context.FindNode(CombineKey(AppPathKey, fileName + ".exe"));
                    }

                    if (appPathsNode != null)
                    {
                        RegistryImportItem pathItem = appPathsNode.FindRegValueByName(null);
                        if (pathItem != null && pathItem.Value.SafeToString().IsNotEmpty())
                        {
                            // The first App Paths entry with a non-empty default value ends the
                            // search, and its result is returned even when SearchFileKey finds no
                            // key for that path.
                            return SearchFileKey(context, pathItem.Value.SafeToString());
                        }
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Creates the icon - using the icon of the application that opens the extension (using DefaultIcon subkey or the extension 'path')
        /// </summary>
        private void CreateIcon(RegistryImportContext importContext, RegistryImportTreeNode progIdNode, MsiDataRow progIdRow, PathToKeySearchResult fileKeyInfo)
        {
            // The DefaultIcon subkey's default value wins; when it is missing or empty, the
            // resolved executable path is used instead.
            RegistryImportTreeNode defaultIconNode = importContext.FindNode(CombineKey(progIdNode.Key, DefaultIconSubType));
            RegistryImportItem icon = defaultIconNode?.FindRegValueByName(null);
            string iconPath = icon?.Value.SafeToString();
            if (iconPath.IsEmpty())
            {
                iconPath = fileKeyInfo.Path;
            }

            if (iconPath.IsNotEmpty())
            {
                // "C:\App\app.exe,2" gives file C:\App\app.exe and index 2, and without a comma
                // the index is "0"; environment variables are expanded and quotes trimmed only on
                // the file part.
                string[] iconPathValues = iconPath.Split(",".ToCharArray());
                string filePath = Environment.ExpandEnvironmentVariables(iconPathValues[0]).Trim('\"');
                string iconNumber = iconPathValues.Length > 1 ? iconPathValues[1] : "0";
                // The file has to exist on the machine running the import and the index has to
                // parse as an integer; otherwise no icon is stored, but the ProgId row is still
                // added.
                if (filePath.IsNotEmpty() && iconNumber.IsNotEmpty() && iconNumber.IsInt() && File.Exists(filePath))
                {
                    Stream iconContent = IconExtractor.ExtractIconAtPosition(filePath, iconNumber.ToInt());
                    if (iconContent.IsNotEmpty())
                    {
                        MsiDataTable iconTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Icon");
                        // The name is generated to be unique within the Icon table, so ProgIds
                        // that get icons never share an Icon row.
                        string iconName = MsiDatabaseUtils.GenerateUniqueKey(iconTable, "Name", "Icon", ".ico");
                        MsiDataRow row = iconTable.CreateRow();
                        row["Name"].Value = iconName;
                        row["Data"].Value = iconContent;
                        iconTable.AddRow(row);
                        iconContent.Close();

                        progIdRow["Icon_"].Value = iconName;
                    }
                }

                // The DefaultIcon value is marked imported whenever some icon path was available,
                // even if extraction failed or the path came from the executable.
                if (icon != null)
                {
                    importContext.MarkImported(icon);
                }
            }
        }

        private RegistryImportItem FindContentTypeCLSIDItem(RegistryImportContext importContext, string currentClassesKey, string contentType)
        {
            foreach (string regEntry in ClassesLocationsToSearchByKey[currentClassesKey])
            {
                RegistryImportTreeNode mimeNode = importContext.FindNode(CombineKey(regEntry, MIMEContentTypeSubKey, contentType));
                if (mimeNode != null)
                {
                    return mimeNode.FindRegValueByName(CLSIDName);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the longest leading part of the command, peeling trailing words as in
        /// GetFileKeyInfoFromAppPaths, that names an App Paths entry (with or without ".exe") whose
        /// default value is non-empty. The returned text keeps any quotes, so its length can be
        /// used to cut the command.
        /// </summary>
        private string FindAppPathsProgramName(RegistryImportContext context, string commandPath)
        {
            string remaining = commandPath;
            foreach (string word in commandPath.Split().Reverse())
            {
                remaining = remaining.TrimEnd(word.ToCharArray()).TrimEnd();
                string fileName = remaining.Trim('\"');
                RegistryImportTreeNode appPathsNode = context.FindNode(CombineKey(AppPathKey, fileName)) ?? context.FindNode(CombineKey(AppPathKey, fileName + ".exe"));
                if (appPathsNode != null && appPathsNode.FindRegValueByName(null)?.Value.SafeToString().IsNotEmpty() == true)
                {
                    return remaining;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the ProgId key from the first root searched for currentClassesKey that has it;
        /// extensions under HKCU therefore only find ProgIds under HKCU.
        /// </summary>
        private RegistryImportTreeNode FindProgIdNode(RegistryImportContext importContext, string currentClassesKey, string progIdValue)
        {
            foreach (string regEntry in ClassesLocationsToSearchByKey[currentClassesKey])
            {
                RegistryImportTreeNode node = importContext.FindNode(CombineKey(regEntry, progIdValue));
                if (node != null)
                {
                    return node;
                }
            }
            return null;
        }

    }
}
