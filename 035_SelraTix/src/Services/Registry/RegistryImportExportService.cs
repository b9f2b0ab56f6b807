/*
 * Reads registry editor text files into RegImportFile items, turns those items into rows of the
 * MSI Registry table, and writes a tree of registry nodes back out in the same text format. Import
 * parses every file first, then gets or creates the Registry, Component, Feature and
 * FeatureComponents tables, and builds one Registry row per usable item through a single
 * unique-name generator. It then adds the rows, fills empty component key paths, closes table
 * views and attaches newly created tables to the database. Export walks the node tree and writes
 * each key header followed by its sorted values, with typed data encoded as quoted strings, dword
 * or hex.
 */
using SelraTix.Commons;
using SelraTix.Constants;
using SelraTix.Database;
using SelraTix.Msi.Builder;
using SelraTix.UI.Common;
using SelraTix.UI.Registry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SelraTix.Services.Registry;

public class RegistryImportExportService : IRegistryImportExportService
{
    /// <summary>
    /// Parses line by line: a bracketed line starts a new key, and other lines under a key are
    /// concatenated until the text no longer ends in a backslash continuation, at which point the
    /// joined, trimmed text becomes one item for that key. Lines before the first bracketed header
    /// are ignored. A key that produced no value gets a placeholder item, so the key itself is
    /// still imported.
    /// </summary>
    public RegImportFile ReadRegFile(string filePath, ProgressCallback? callback = null)
    {
        callback?.SetMessage($"Reading reg file: {Path.GetFileName(filePath)}");

        var regFile = new RegImportFile(filePath);

        // regKey holds the current bracketed header line, regEntry accumulates continued value
        // lines, and regEntryWriten records whether the current key has produced any item yet.
        var regKey = string.Empty;
        var regEntry = string.Empty;
        var regEntryWriten = false;

        foreach (var line in File.ReadLines(filePath))
        {
            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                // Before switching keys, the previous key gets a placeholder item if none of its
                // lines became one; e.g. "[A]" followed directly by "[B]" yields an item for [A]
                // with the text "+"="".
                if (!regEntryWriten && regKey.IsNotEmpty())
                {
                    regFile.AddItem(new RegImportFileItem(regKey, "\"+\"=\"\""));
                }

                regKey = line;
                regEntryWriten = false;
            }
            else
            {
                if (regKey.IsNotEmpty())
                {
                    // Lines are joined with no separator, so a continued value such as hex:01,\
                    // followed by "  02" keeps the backslash and the indent inside the joined
                    // text; blank lines are appended but never emitted, because their trimmed text
                    // is empty.
                    regEntry += line;
                    if (!regEntry.TrimEnd().EndsWith("\\") &&
                            regEntry.Trim().IsNotEmpty())
                    {
                        regFile.AddItem(new RegImportFileItem(regKey, regEntry.Trim()));
                        regEntry = string.Empty;
                        regEntryWriten = true;
                    }
                }
            }
        }

        // Applies the same placeholder rule to the last key in the file, which no later header
        // would flush.
        if (!regEntryWriten && regKey.IsNotEmpty())
        {
            regFile.AddItem(new RegImportFileItem(regKey, "\"+\"=\"\""));
        }

        return regFile;
    }

    /// <summary>
    /// Parses the files in the given order into a list, so each file is read once even if the
    /// result is enumerated again; the one callback receives every file's message.
    /// </summary>
    public IEnumerable<RegImportFile> ReadRegFiles(IEnumerable<string> filePaths, ProgressCallback? callback = null)
    {
        var readFiles = new List<RegImportFile>();
        foreach (var filePath in filePaths)
        {
            readFiles.Add(ReadRegFile(filePath, callback));
        }

        return readFiles;
    }

    /// <summary>
    /// Each Import overload normalises its input to a sequence of parsed files and delegates to the
    /// sequence overload, so parsing finishes before any table is touched.
    /// </summary>
    public void Import(string filePath, ProgressCallback? callback = null)
    {
        Import(ReadRegFile(filePath), callback);
    }

    public void Import(IEnumerable<string> filePaths, ProgressCallback? callback = null)
    {
        Import(ReadRegFiles(filePaths), callback);
    }

    public void Import(RegImportFile importedFile, ProgressCallback? callback = null)
    {
        Import(new List<RegImportFile> { importedFile }, callback);
    }

    /// <summary>
    /// Every file's rows are generated against the same table objects and the same generator, so
    /// names stay consistent across the whole batch. Nothing is added to the Registry table, no key
    /// path changes and nothing is committed unless at least one row was produced.
    /// </summary>
    public void Import(IEnumerable<RegImportFile> importFiles, ProgressCallback? callback = null)
    {
        callback?.SetMessage("Preparing tables for import...");

        var importedRows = new List<MsiDataRow>();

        // prepare Registry, Component, Feature and FeatureComponents tables
        var regTable = PrepareTableForImport("Registry");
        // Built once over the Registry table and shared by every file, so all generated Registry
        // names in this import come from one instance.
        var ucvgRegistry = new UniqueColumnValueGenerator(regTable, "Registry");
        var compTable = PrepareTableForImport("Component");
        var featureTable = PrepareTableForImport("Feature");
        var featureCompTable = PrepareTableForImport("FeatureComponents");

        foreach (var importFile in importFiles)
        {
            importedRows.AddRange(CreateRegistryTableRows(
                importFile,
                regTable,
                ucvgRegistry,
                compTable,
                featureTable,
                featureCompTable,
                callback
            ));
        }

        if (importedRows.IsNotEmpty())
        {
            // Key paths are set only after the rows are added, because
            // SetComponentRegistryKeyPaths looks up each component's Registry row in regTable.
            callback?.SetMessage("Updating components...");

            // get distinct component keys
            var distinctComponentKeys = importedRows.Select(row => row["Component_"].ValueAsString()).Distinct();

            // add registry rows to table
            regTable.AddRows(importedRows);

            // set components keypath to registry keys
            SetComponentRegistryKeyPaths(distinctComponentKeys, regTable, compTable);

            callback?.SetMessage("Finalizing registry import changes...");

            // commit changes
            CommitChanges(regTable, compTable, featureTable, featureCompTable);
        }
    }

    /// <summary>
    /// Writes a UTF-16 file that starts with the version header line and a blank line, followed by
    /// one section for each node visited by WalkTreeDownWithAction from the given node.
    /// </summary>
    public void Export(RegistryTreeViewNode node, string exportFilePath)
    {
        using (var writer = new StreamWriter(exportFilePath, false, Encoding.Unicode))
        {
            writer.WriteLine("Windows Registry Editor Version 5.00");
            writer.WriteLine();

            node.WalkTreeDownWithAction(walakble => WriteRegistryItems(writer, (RegistryTreeViewNode) walakble));
        }
    }

    // HELPER

    private MsiDataTable PrepareTableForImport(string tableName)
    {
        // Returns the table the database already holds; otherwise a predefined table that
        // CommitChanges later adds if FindTable still cannot find it and it has rows.
        var table = MsiDatabaseManager.GetDatabase().FindTable(tableName);
        if (table == null)
        {
            table = MsiDatabaseManager.GetDatabase().CreatePredefinedTable(tableName);
        }

        return table;
    }

    /// <summary>
    /// Closes the view of each table the database already holds, then adds any table still missing
    /// from the database that now has rows; an empty new table is left out.
    /// </summary>
    private void CommitChanges(params MsiDataTable[] tables)
    {
        // close table views
        foreach (var table in tables)
        {
            var tableView = MsiDatabaseManager.GetDatabase().FindTable(table.TableName);
            tableView?.CloseView();
        }

        // add tables to database if they don't exist
        foreach (var table in tables)
        {
            if (MsiDatabaseManager.GetDatabase().FindTable(table.TableName) == null &&
                    table.Rows.IsNotEmpty())
            {
                MsiDatabaseManager.GetDatabase().AddTable(table);
            }
        }
    }

    /// <summary>
    /// For each component touched by the import, a component whose KeyPath is null gets the
    /// Registry key of a Registry row that references it; a component that already has a KeyPath
    /// keeps it.
    /// </summary>
    private void SetComponentRegistryKeyPaths(IEnumerable<string> componentKeys, MsiDataTable registryTable, MsiDataTable componentTable)
    {
        foreach (var componentKey in componentKeys)
        {
            var componentRow = componentTable.FindRows().Where("Component", componentKey).GetSingleResult();
            var registryRow = registryTable.FindRows().Where("Component_", componentKey).GetSingleResult();

            if (componentRow["KeyPath"].Value == null)
            {
                componentRow["KeyPath"].Value = registryRow["Registry"].Value;
            }
        }
    }

    /// <summary>
    /// Builds one Registry row per item whose key resolves to a known root and has a path beyond
    /// that root, choosing or creating the component for that root. Items with an empty key or an
    /// unknown root are skipped without counting toward progress; items with a known root but no
    /// path are counted as processed but create no row.
    /// </summary>
    private List<MsiDataRow> CreateRegistryTableRows(RegImportFile importFile, MsiDataTable regTable, UniqueColumnValueGenerator ucvgRegistry, MsiDataTable compTable, MsiDataTable featureTable, MsiDataTable featureCompTable, ProgressCallback? callback = null)
    {
        var importRows = new List<MsiDataRow>();

        if (importFile.Items.IsNotEmpty())
        {
            // Adds this file's item count to the running total, so progress covers every file in
            // one import.
            callback?.AddTotal(importFile.Items.Count());

            foreach (var item in importFile.Items)
            {
                callback?.SetMessage($"Importing {callback?.Processed}/{callback?.Total}");

                var registryKey = item.GetImportRegistryKey();

                if (!registryKey.IsEmpty())
                {
                    // The root is the text before the first separator; e.g. the key
                    // ROOT\Software\App gives the root ROOT and, further down, the path
                    // Software\App.
                    var registryRoot = registryKey.Split(Path.DirectorySeparatorChar).FirstOrDefault();
                    // Reverse lookup in MsiRegRootToRegRoot: it finds the MSI root whose mapped
                    // name equals the parsed root, and the item is processed only if that lookup
                    // returns a non-empty value.
                    var msiRegRoot = MsiDatabaseConstants.MsiRegRootToRegRoot.Where(x => x.Value.Equals(registryRoot)).Select(x => x.Key).FirstOrDefault();

                    if (!msiRegRoot.IsEmpty())
                    {
                        // Each root maps to one shared component named from RegComponentNames plus
                        // "_C". RegComponentNames is indexed directly, so it needs an entry for
                        // every root that MsiRegRootToRegRoot can match.
                        var componentKey = $"{MsiDatabaseConstants.RegComponentNames[registryRoot]}_C";

                        // component attributes
                        var componentAttributes = (int)MsiComponentAttributes.RegistryKeyPath;

                        // The 64-bit attribute is added only when both the file and the item
                        // report 64-bit paths. If a component under the plain name already exists
                        // without that bit, the "_X64_C" name is used instead, so 64-bit entries
                        // never land in that component.
                        if (importFile.Has64BitPaths && item.Has64BitPath)
                        {
                            componentAttributes += (int)MsiComponentAttributes.Is64Bit; // change component attributes to 64 bit registry

                            // change component key name if component with 32 bit registry attributes is in database
                            var presentComponentRow = compTable.FindRows().Where("Component", componentKey).GetSingleResult();
                            if (presentComponentRow.IsNotEmpty())
                            {
                                if ((presentComponentRow["Attributes"].Value.ToInt() & (int)MsiComponentAttributes.Is64Bit) != (int)MsiComponentAttributes.Is64Bit)
                                {
                                    componentKey = $"{MsiDatabaseConstants.RegComponentNames[registryRoot]}_X64_C";
                                }
                            }
                        }

                        // if registry key contains full key path to path
                        if (registryKey.Contains(Path.DirectorySeparatorChar))
                        {
                            // create component if it doesn't exits
                            if (compTable.FindRows().Where("Component", componentKey).GetSingleResult() == null)
                            {
                                // A component is created only on first use; later items for the
                                // same root find it in compTable and reuse it, and the attributes
                                // of an existing component are never changed here.
                                MsiDatabaseUtils.InsertNewComponent(
                                    compTable,
                                    featureTable,
                                    featureCompTable,
                                    componentKey,
                                    componentAttributes
                                );
                            }

                            // Strips the root and one separator, leaving the key path relative to
                            // the root.
                            var path = registryKey.Substring((registryRoot + Path.DirectorySeparatorChar).Length);

                            var name = item.GetImportRegistryName();

                            var value = item.GetImportRegistryValue();

                            var newRow = regTable.CreateRow();
                            // Each row's Registry key comes from the shared generator using the
                            // base "Reg_1".
                            newRow["Registry"].Value = ucvgRegistry.GenerateUniqueFor("Reg_1");
                            newRow["Root"].Value = msiRegRoot;
                            newRow["Key"].Value = path;
                            newRow["Name"].Value = name;
                            newRow["Value"].Value = value;
                            newRow["Component_"].Value = componentKey;
                            // The row is only collected here; Import adds all collected rows to
                            // the table in one call.
                            importRows.Add(newRow);
                        }

                        callback?.AddProcessed();
                    }
                }
            }
        }

        return importRows;
    }

    // Export

    void WriteRegistryItems(StreamWriter writer, RegistryTreeViewNode node)
    {
        // Writes one section for the node: its key in brackets, then its values sorted by name,
        // then a blank line that separates sections. A named value is written unless its name is
        // in SkippedNames, and an unnamed value is written as the default "@" entry only when it
        // has data.
        writer.Write("[");
        writer.Write(node.RegistryKey);
        writer.Write("]");
        writer.WriteLine();

        foreach (var item in node.Items.OrderBy(x => x.Name)!)
        {
            if (item.Name.IsNotEmpty() && !RegistryEditorConstants.SkippedNames.Contains(item.Name) ||
                item.Name.IsEmpty() && item.Value.IsNotEmpty())
            {
                if (item.Name.IsEmpty())
                {
                    writer.Write("@");
                }
                else
                {
                    writer.Write(GetRegistryName(item));
                }
                writer.Write("=");
                writer.Write(GetRegistryValue(item));
                writer.WriteLine();
            }
        }

        writer.WriteLine();
    }

    /// <summary>
    /// Escapes backslashes before quotes, so the backslash added for a quote is not doubled again;
    /// e.g. a\b"c becomes "a\\b\"c". The quoted length also sets the first-line offset for hex
    /// values.
    /// </summary>
    private string GetRegistryName(RegistryTreeViewItem item)
    {
        string name = item.Name.Replace("\\", "\\\\").Replace("\"", "\\\"");
        return $"\"{name}\"";
    }

    /// <summary>
    /// Converts the stored value text according to its type: string data is escaped and quoted;
    /// dword and binary text lose a leading "#" or "#x"; multi-string and expandable text become
    /// null-terminated hex. Any other type, or a dword whose text after "#" is not numeric, returns
    /// an empty string.
    /// </summary>
    private string GetRegistryValue(RegistryTreeViewItem item)
    {
        if ("REG_SZ".Equals(item.Type))
        {
            string data = item.Value;

            if (data.IsNotEmpty())
            {
                data = data.Replace("\\", "\\\\").Replace("\"", "\\\"");
            }

            return $"\"{data}\"";
        }

        if ("REG_DWORD".Equals(item.Type) && item.Value.Substring("#".Length).IsNumeric())
        {
            string numberStr = item.Value.Substring("#".Length);
            // Formats the number as eight uppercase hex digits; e.g. "#255" gives dword:000000FF.
            return $"dword:{long.Parse(numberStr).ToString("X8")}";
        }

        if ("REG_BINARY".Equals(item.Type))
        {
            string stringData = item.Value.Substring("#x".Length);
            // The offset is the quoted name plus "=hex:", so the first line wraps earlier and
            // stays within the width limit.
            return $"hex:{FormatMsiHexValue(stringData, GetRegistryName(item).Length + "=hex:".Length)}";
        }

        if ("REG_MULTI_SZ".Equals(item.Type))
        {
            // The stored items are separated by "[~]"; each separator becomes a null character,
            // and one more null is appended as the terminator before the hex conversion, e.g.
            // a[~]b becomes a, null, b, null.
            string exportString = item.Value.Replace("[~]", "\0") + '\0';
            return $"hex(7):{FormatMsiHexValue(exportString.ToHexString(), GetRegistryName(item).Length + "=hex(7):".Length)}";
        }

        if ("REG_EXPAND_SZ".Equals(item.Type))
        {
            // The stored value starts with "#%", which is removed, and a single null terminator is
            // appended before the hex conversion.
            string exportString = item.Value.Substring("#%".Length) + '\0';
            return $"hex(2):{FormatMsiHexValue(exportString.ToHexString(), GetRegistryName(item).Length + "=hex(2):".Length)}";
        }

        return string.Empty;
    }

    /// <summary>
    /// Splits the hex text into two-character groups joined by commas, wrapping with a trailing
    /// backslash and a two-space indent once a line reaches 77 minus the offset. The offset applies
    /// only to the first line. With an offset of 10, the first line breaks after 23 groups (69
    /// characters, at least 67), and each later line holds 25 groups (2 + 75 = 77).
    /// </summary>
    private string FormatMsiHexValue(string hexValue, int firstLineOffset)
    {
        var splittedHex = hexValue.TakeEvery(2);
        var sb = new StringBuilder();

        var lineStr = string.Empty;
        for (var i = 0; i < splittedHex.Count(); i++)
        {
            // line is too long
            if (lineStr.Length >= 77 - firstLineOffset)
            {
                lineStr += "\\";
                lineStr += Environment.NewLine;
                sb.Append(lineStr);
                lineStr = string.Empty.PadLeft(2, ' ');
                firstLineOffset = 0;
            }

            var currElem = splittedHex.ElementAt(i);
            lineStr += currElem;
            // A one-character group, such as the last character of odd-length text, is padded with
            // "0" to form a full byte.
            if (currElem.Length == 1)
            {
                lineStr += "0";
            }
            if (i < splittedHex.Count() - 1)
            {
                lineStr += ",";
            }
        }

        // The last line is appended without a trailing backslash, because no continuation follows
        // it.
        if (lineStr.Length > 0)
        {
            sb.Append(lineStr);
        }

        return sb.ToString();
    }
}
