/*
 * Converts raw registry values into strings for the installer database and manages the Component
 * rows that own the imported entries. TransformValue converts each value according to its kind.
 * String-like kinds go through FormatValue, which asks PathToKeySearchService for file and
 * directory references and swaps them for bracketed key references. GetComponentKey and
 * CreateNewComponent make sure a file is the key path of its own component, creating one in the
 * file's directory when needed. UpdateComponentAttributes derives that component's attribute flags
 * by walking the Directory table up to its root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Shared;

namespace SelraTix.Services
{
    public abstract class AbstractRegistryImportProvider : IRegistryImportProvider
    {
        private const string FilePathInQuotes = "\"[^\"]*\"";

        public abstract void Import(RegistryImportContext importContext);

        /// <summary>
        /// Separator written after every item of a multi-string value, so a list of n items becomes
        /// n items, each followed by it.
        /// </summary>
        private const string MultiStringDelimiter = @"[~]";
        /// <summary>
        /// Returns a string for the database, or null when the kind is not handled or the value's
        /// runtime type does not match its kind. String, ExpandString and DWord values are turned
        /// into text first. With formatToKey they also pass through FormatValue, so embedded file
        /// and directory paths become key references.
        /// </summary>
        protected virtual object TransformValue(RegistryImportContext context, string key, RegistryValueKind? type, object value, bool formatToKey = true)
        {
            switch (type)
            {
                case RegistryValueKind.String:
                case RegistryValueKind.ExpandString:
                case RegistryValueKind.DWord:
                {
                    if (formatToKey)
                    {
                        return FormatValue(context, value.SafeToString());
                    }
                    return value.SafeToString();
                }
                case RegistryValueKind.MultiString:
                {
                    if (value is string[])
                    {
                        if (((string[])value).IsNotEmpty())
                        {
                            // Example: {"a", "b"} becomes "a[~]b[~]".
                            return string.Join(MultiStringDelimiter, (string[])value) + MultiStringDelimiter;
                        }
                        // An empty array still yields a single delimiter, so an empty list is
                        // written as a non-null value.
                        return MultiStringDelimiter;
                    }
                    break;
                }
                case RegistryValueKind.Binary:
                {
                    if (value is byte[])
                    {
                        return ByteArrayToString((byte[])value);
                    }
                    break;
                }
                case RegistryValueKind.QWord:
                {
                    if (value is long)
                    {
                        // BitConverter gives the bytes in the machine's byte order, so on
                        // little-endian hardware the value 1 becomes "0100000000000000".
                        return ByteArrayToString(BitConverter.GetBytes(value.ToLong()));
                    }
                    break;
                }
                default:
                {
                    break;
                }
            }
            // The warning is only logged when there is a key and a kind to report; calls with a
            // null kind return null silently.
            if (key.IsNotEmpty() && type.HasValue)
            {
                Logger.Warn("Could not transform registry value for registry key=" + key + ", type=" + type + ", value=" + value.SafeToString());
            }
            return null;
        }

        /// <summary>
        /// Produces hex text without separators; for example {0x01, 0xAB} gives "01AB".
        /// </summary>
        private string ByteArrayToString(byte[] ba)
        {
            return BitConverter.ToString(ba).Replace("-", "");
        }

        /// <summary>
        /// Looks up files only, not directories, and keeps the first match; returns null when the
        /// text names no known file.
        /// </summary>
        protected PathToKeySearchResult SearchFileKey(RegistryImportContext context, string text)
        {
            var results = DependencyManager.Find<PathToKeySearchService>().Search(text, context.FindFileKey);
            return results.FirstOrDefault();
        }

        protected string FormatValue(RegistryImportContext context, string text)
        {
            var results = DependencyManager.Find<PathToKeySearchService>().Search(text, context.FindFileKey, context.FindDirectoryKey);
            // The text is escaped before the replacements, and each result path is escaped the
            // same way. This lets paths containing brackets still match, and literal brackets in
            // the text come out as [\[] and [\]] instead of being read as references.
            text = EscapeBrackets(text);
            foreach (var result in results)
            {
                // A directory becomes [Key], a short file path [!Key], and any other file [#Key]:
                // the Windows Installer formatted forms for a directory, a file's short path and a
                // file's full path. Example: "C:\App\tool.exe /x" with a file match keyed Tool
                // becomes "[#Tool] /x".
                if (result.IsDirectory)
                {
                    text = text.Replace(EscapeBrackets(result.Path), $"[{result.Key}]");
                }
                else if (result.IsShortPath)
                {
                    text = text.Replace(EscapeBrackets(result.Path), $"[!{result.Key}]");
                }
                else
                {
                    text = text.Replace(EscapeBrackets(result.Path), $"[#{result.Key}]");
                }
            }
            return text;
        }

        /// <summary>
        /// Builds the escaped copy one character at a time; null or empty input gives an empty
        /// string.
        /// </summary>
        private string EscapeBrackets(string text)
        {
            var escapedText = string.Empty;
            if (text.IsNotEmpty())
            {
                for (var i = 0; i < text.Length; i++)
                {
                    var ch = text[i];
                    if (ch == '[')
                    {
                        escapedText += @"[\[]";
                    }
                    else if (ch == ']')
                    {
                        escapedText += @"[\]]";
                    }
                    else
                    {
                        escapedText += ch;
                    }
                }
            }
            return escapedText;
        }

        /// <summary>
        /// Joins registry key parts with single backslashes. For example ("HKLM", "Software\",
        /// "App") builds "HKLM\Software\App\", and RemoveLast then drops the trailing backslash
        /// added after the last part.
        /// </summary>
        public string CombineKey(params string[] keys)
        {
            var value = string.Empty;
            foreach (var key in keys)
            {
                value += key;
                if (!value.EndsWith(@"\"))
                {
                    value += @"\";
                }
            }
            return value.RemoveLast();
        }

        public void UpdateComponentAttributes(MsiDataRow componentRow, string directoryKey)
        {
            // Starts from zero, so any attributes the row had before are replaced, not merged.
            var attrToAdd = 0;

            // Flags are combined over the directory and every ancestor; a flag matched at several
            // levels is set only once.
            WalkDirectoryTreeUpWithAction(MsiDatabaseManager.GetDatabase().FindTable("Directory"), directoryKey, nextKey =>
            {
                if (MsiDatabaseConstants.SystemFolders.Contains(nextKey))
                {
                    attrToAdd |= (int)MsiComponentAttributesFlags.msidbComponentAttributesPermanent;
                }
                if (MsiDatabaseConstants.X64Folders.Contains(nextKey))
                {
                    attrToAdd |= (int)MsiComponentAttributesFlags.msidbComponentAttributes64bit;
                }
                if (MsiDatabaseConstants.SharedDllCountFolders.Contains(nextKey))
                {
                    attrToAdd |= (int)MsiComponentAttributesFlags.msidbComponentAttributesSharedDllRefCount;
                }
            });

            componentRow["Attributes"].Value = attrToAdd;
        }

        /// <summary>
        /// Performs an action over every directory in the directory tree.
        /// </summary>
        /// <param name="directoryTable">Directory Table</param>
        /// <param name="directoryKey">Directory KEy</param>
        /// <param name="action">Action to perform</param>
        public void WalkDirectoryTreeUpWithAction(MsiDataTable directoryTable, string directoryKey, Action<string> action)
        {
            // The stack never holds more than one key: each pass pops the current directory and
            // pushes at most its parent.
            var stack = new Stack<string>();
            stack.Push(directoryKey);

            while (stack.Any())
            {
                directoryKey = stack.Pop();

                var currentDirectory = directoryTable.FindRows().Where("Directory", directoryKey).GetSingleResult();
                // A key with no Directory row ends the walk, and this also covers a parent value
                // that names no row.
                if (currentDirectory != null)
                {
                    // The action sees the start directory first and then each ancestor in order up
                    // to the root.
                    action(directoryKey);
                    var parentKey = currentDirectory["Directory_Parent"].ValueAsString();
                    // A root row whose parent is its own key is visited once, and then the walk
                    // stops.
                    if (parentKey != directoryKey)
                    {
                        stack.Push(parentKey);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the component key for a file.
        /// Will create a new component if required.
        /// </summary>
        /// <param name="fileKey"></param>
        /// <returns></returns>
        public string GetComponentKey(string fileKey)
        {
            var fileRow = MsiDatabaseManager.GetDatabase().FindTable("File").FindRows().Where("File", fileKey).GetSingleResult();

            var searchComponentKey = fileRow["Component_"].ValueAsString();
            var component = MsiDatabaseManager.GetDatabase().FindTable("Component").FindRows().Where("Component", searchComponentKey).GetSingleResult();

            // The file is moved only when its component is keyed by another file; when the
            // component row is not found, the stored key is returned unchanged.
            if (component != null && component["KeyPath"].ValueAsString() != fileKey)
            {
                var directory_ = component["Directory_"].ValueAsString();

                // The new component sits in the same directory as the old one and takes a key
                // derived from the file key.
                component = CreateNewComponent(fileKey, directory_);
                component["KeyPath"].Value = fileKey;

                // Re-points the file row to the new component so later lookups return it.
                fileRow["Component_"].Value = component["Component"].Value;

                searchComponentKey = component["Component"].ValueAsString();
            }
            return searchComponentKey;
        }

        /// <summary>
        /// Creates a new component to insert into the database.
        /// </summary>
        /// <param name="possibleComponentKey">Possible key to use for the component, may be altered.</param>
        /// <param name="directoryKey">Key of the directory to attach the component to.</param>
        /// <returns>The msi data row for the new component.</returns>
        public MsiDataRow CreateNewComponent(string possibleComponentKey, string directoryKey)
        {
            var table = MsiDatabaseManager.GetDatabase().FindTable("Component");
            var row = table.CreateRow();
            // Makes the proposed key unique within the Component column, so the result may differ
            // from possibleComponentKey.
            var uniqueKeyGenerator = new UniqueColumnValueGenerator(table, "Component", "_C", false);
            var key = uniqueKeyGenerator.GenerateUniqueFor(possibleComponentKey);

            row = MsiDatabaseUtils.InsertNewComponent(key, 0, null);
            row["Directory_"].Value = directoryKey;
            // Attributes are set after Directory_ because they are derived from that directory and
            // its ancestors.
            UpdateComponentAttributes(row, directoryKey);
            return row;
        }
    }
}
