/*
 * Turns typed registry values into strings and keeps components in step with the files and
 * directories those values refer to. String-like values go through FormatValue: it finds file and
 * directory paths with the search service, escapes every bracket in the text, and then swaps each
 * escaped path for a bracketed key reference. GetComponentKey finds the component that owns a file
 * and, when that file is not the component's key path, gives the file its own component through
 * CreateNewComponent. UpdateComponentAttributes then sets that component's attributes by walking
 * up the Directory table from the component's directory. Every table lookup goes through the
 * shared database returned by MsiDatabaseManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
    public abstract class AbstractRegistryImportProvider : IRegistryImportProvider
    {
        /// <summary>
        /// Joins and terminates multi-string values: {"a","b"} becomes "a[~]b[~]", and an empty
        /// array becomes just "[~]".
        /// </summary>
        private const string MultiStringDelimiter = "[~]";

        /// <summary>
        /// A single search service per provider instance serves both the file-only search and the
        /// file-plus-directory search.
        /// </summary>
        private readonly PathToKeySearchService _pathToKeySearchService = new PathToKeySearchService();

        public abstract void Import(RegistryImportContext importContext);

        /// <summary>
        /// Returns null for any type/value pair not matched below, e.g. a Binary type whose value
        /// is not a byte array. With transformValue false, strings pass through with no path
        /// replacement or bracket escaping.
        /// </summary>
        protected virtual object TransformValue(RegistryImportContext context, string key, RegistryType type, object value,
            bool transformValue = true)
        {
            // DWord values take the same text path as strings, so a DWord of 5 becomes "5" and,
            // with transformValue on, still goes through path replacement.
            if (type == RegistryType.String || type == RegistryType.ExpandString || type == RegistryType.DWord)
            {
                if (!transformValue)
                {
                    return value.SafeToString();
                }
                return FormatValue(context, value.SafeToString());
            }
            // A MultiString whose value is not a string[] falls through to the final null.
            if (type == RegistryType.MultiString && value is string[])
            {
                if (((string[]) value).IsNotEmpty())
                    return string.Join(MultiStringDelimiter, (string[]) value) + MultiStringDelimiter;
                return MultiStringDelimiter;
            }
            if (type == RegistryType.Binary && value is byte[])
            {
                // Hex text with the separators removed; the bytes {0x01, 0xAB} give "01AB".
                return ByteArrayToString((byte[]) value);

            }
            if (type == RegistryType.QWord && value is long)
            {
                // BitConverter uses the machine's byte order, so on a little-endian machine 1L
                // becomes "0100000000000000".
                return ByteArrayToString(BitConverter.GetBytes(value.ToLong()));
            }
            return null;
        }

        private string ByteArrayToString(byte[] ba)
        {
            return BitConverter.ToString(ba).Replace("-", String.Empty);
        }

        /// <summary>
        /// Passes null as the directory lookup so that only file paths can match, and returns the
        /// first match, or null when there is none.
        /// </summary>
        protected PathToKeySearchResult SearchFileKey(RegistryImportContext context, string text)
        {
            var results = _pathToKeySearchService.Search(text, context.FindFileKey, null);
            return results.FirstOrDefault();
        }

        protected string FormatValue(RegistryImportContext context, string text)
        {
            // The search runs on the unescaped text, so each result's Path holds raw characters.
            var results = _pathToKeySearchService.Search(text, context.FindFileKey, context.FindDirectoryKey);

            // Escaping first turns brackets already in the value into literals, so "a[b]" becomes
            // "a[\[]b[\]]". Each found path is escaped the same way before Replace, so it still
            // matches inside the escaped text.
            text = EscapeBrackets(text);
            foreach (PathToKeySearchResult result in results)
            {
                // A directory becomes "[Key]", a short-path file becomes "[!Key]", and any other
                // file becomes "[#Key]".
                if (result.IsDirectory)
                {
                    text = text.Replace(EscapeBrackets(result.Path), $"[{result.Key}]");
                }
                else if(result.IsShortPath)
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
        /// Null or empty input gives an empty string. Every other character is copied as it is, and
        /// each bracket becomes a one-character bracketed group.
        /// </summary>
        private string EscapeBrackets(string text)
        {
            string newText = string.Empty;
            if (text.IsNotEmpty())
            {
                foreach (char curChar in text)
                {
                    if (curChar == '[')
                    {
                        newText += "[\\[]";
                    }
                    else if (curChar == ']')
                    {
                        newText += "[\\]]";
                    }
                    else
                    {
                        newText += curChar.ToString();
                    }
                }
            }
            return newText;
        }

        /// <summary>
        /// Adds a backslash after each part unless the text already ends with one, then drops the
        /// final character. ("A\", "B") gives "A\" and then "A\B\", and the result is "A\B".
        /// </summary>
        public string CombineKey(params string[] keys)
        {
            string key = string.Empty;

            foreach (string curKey in keys)
            {
                key += curKey;
                if (!key.EndsWith("\\")) 
                    key += "\\";
            }
            return key.RemoveLast();
        }

        /// <summary>
        /// The Attributes value is overwritten, not OR-ed into what is already there. Each flag is
        /// set once when any ancestor folder is found in its list.
        /// </summary>
        public void UpdateComponentAttributes(MsiDataRow componentRow, string directoryKey)
        {
            // Flags collect in this local while the walk visits the start directory and then each
            // ancestor.
            var attrToAdd = 0;
            WalkDirectoryTreeUpWithAction(MsiDatabaseManager.GetDatabase().FindTable(MsiDatabaseConstants.DirectoryTable), directoryKey,
                nextKey =>
                {
                    if (MsiDatabaseConstants.SystemFolders.Contains(nextKey))
                    {
                        attrToAdd |= (int) MsiComponentAttributes.Permanent;
                    }

                    if (MsiDatabaseConstants.X64Folders.Contains(nextKey))
                    {
                        attrToAdd |= (int) MsiComponentAttributes.Is64Bit;
                    }

                    if (MsiDatabaseConstants.SharedDllCountFolders.Contains(nextKey))
                    {
                        attrToAdd |= (int) MsiComponentAttributes.SharedDllRefCount;
                    }
                });

            componentRow[MsiDatabaseConstants.ComponentColumns.Attributes].Value = attrToAdd;
        }

        /// <summary>
        /// Calls the action on the start key and then on each parent in turn, stopping at the first
        /// key with no Directory row. A row whose parent is itself ends the walk; a longer cycle
        /// would never end this loop.
        /// </summary>
        public void WalkDirectoryTreeUpWithAction(MsiDataTable directoryTable, string directoryKey, Action<string> action)
        {
            // The stack never holds more than one key, so the walk is in effect a loop up the
            // parent chain.
            var stack = new Stack<string>();
            stack.Push(directoryKey);
            while (stack.Any())
            {
                directoryKey = stack.Pop();
                MsiDataRow directoryRow =
                    directoryTable.FindRows()
                        .Where(MsiDatabaseConstants.DirectoryColumns.Directory, directoryKey)
                        .GetSingleResult();

                if (directoryRow != null)
                {
                    action(directoryKey);
                    string parentKey = directoryRow[MsiDatabaseConstants.DirectoryColumns.DirectoryParent].ValueAsString();
                    if (parentKey != directoryKey)
                        stack.Push(parentKey);
                }
            }
        }

        /// <summary>
        /// Looks up the file's component. If the file is not that component's key path, it creates
        /// a new component in the same directory, makes the file its key path, repoints the File
        /// row at it and returns the new key.
        /// </summary>
        public string GetComponentKey(string fileKey)
        {
            MsiDataRow fileRow =
                MsiDatabaseManager.GetDatabase()
                    .FindTable(MsiDatabaseConstants.FileTable)
                    .FindRows()
                    .Where(MsiDatabaseConstants.FileColumns.File, fileKey)
                    .GetSingleResult();

            string componentKey = fileRow[MsiDatabaseConstants.FileColumns.Component].ValueAsString();
            MsiDataRow componentRow =
                MsiDatabaseManager.GetDatabase()
                    .FindTable(MsiDatabaseConstants.ComponentTable)
                    .FindRows()
                    .Where(MsiDatabaseConstants.ComponentColumns.Component, componentKey)
                    .GetSingleResult();

            // When no Component row matches, the key stored on the File row is returned unchanged.
            if ((componentRow != null) && componentRow[MsiDatabaseConstants.ComponentColumns.KeyPath].ValueAsString() != fileKey)
            {
                string newComponentDirectoryKey = componentRow[MsiDatabaseConstants.ComponentColumns.Directory].ValueAsString();
                componentRow = CreateNewComponent(fileKey, newComponentDirectoryKey);
                componentRow[MsiDatabaseConstants.ComponentColumns.KeyPath].Value = fileKey;
                fileRow[MsiDatabaseConstants.FileColumns.Component].Value = componentRow[MsiDatabaseConstants.ComponentColumns.Component].Value;

                componentKey = componentRow[MsiDatabaseConstants.ComponentColumns.Component].ValueAsString();
            }

            return componentKey;
        }

        public MsiDataRow CreateNewComponent(string possibleComponentKey, string directoryKey)
        {
            // Makes possibleComponentKey unique within the Component column, passing the generator
            // the "_C" argument.
            var gen = new UniqueColumnValueGenerator(MsiDatabaseManager.GetDatabase().FindTable(MsiDatabaseConstants.ComponentTable), MsiDatabaseConstants.ComponentColumns.Component, "_C", false);
            // The directory and attributes are set after insertion, so UpdateComponentAttributes
            // walks up from the directory just stored.
            MsiDataRow componentRow = MsiDatabaseUtils.InsertNewComponent(gen.GenerateUniqueFor(possibleComponentKey), 0, null);
            componentRow[MsiDatabaseConstants.ComponentColumns.Directory].Value = directoryKey;
            UpdateComponentAttributes(componentRow, directoryKey);

            return componentRow;
        }
    }
}
