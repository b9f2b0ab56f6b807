using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.PortableExecutable;
using System.Text;
using SelraTix.Commons;
using Microsoft.Deployment.WindowsInstaller;

namespace SelraTix.Database
{
    /// <summary>
    /// Helpers for the usual edits of the open database (MsiDatabaseManager.GetDatabase()):
    /// tables, properties, components and features, sequences, keys and file names. The overloads
    /// that take tables work on the tables given.
    /// </summary>
    public static class MsiDatabaseUtils
    {
        public const string FileTableName = MsiDatabaseConstants.FileTable;
        public const string ComponentTableName = MsiDatabaseConstants.ComponentTable;
        public const string ServiceInstallTableName = MsiDatabaseConstants.ServiceInstallTable;
        public const string ServiceInstallStartTypeColumnName = MsiDatabaseConstants.ServiceStartTypeColumn;
        public const string ServiceInstallErrorControlColumnName = MsiDatabaseConstants.ServiceErrorControlColumn;
        public const string ServiceInstallServiceTypeColumnName = MsiDatabaseConstants.ServiceTypeColumn;

        /// <summary>
        /// Identifier columns hold up to 72 characters.
        /// </summary>
        private const int DefaultKeySize = 72;

        private const string DefaultFeatureKey = "MainFeature";
        private const string DefaultFeatureTitle = "Main Feature";

        /// <summary>
        /// The table of the open database, created from its predefined schema and added first when
        /// it is missing.
        /// </summary>
        public static MsiDataTable FindOrInitPredefinedTable(string tableName)
        {
            MsiDatabase database = MsiDatabaseManager.GetDatabase();
            MsiDataTable table = database.FindTable(tableName);

            if (table == null)
            {
                table = database.CreatePredefinedTable(tableName);
                database.AddTable(table);
            }

            return table;
        }

        /// <summary>
        /// A new product, upgrade, package or component code: upper case, in braces.
        /// </summary>
        public static string GenerateGuid()
        {
            return "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
        }

        /// <summary>
        /// Formats the value as a key (FormatKey, with the suffix and the column size) and makes it
        /// unique in the column: a taken key gets a number before the suffix, counting up from the
        /// number it ends with. Example: "Reg_1" taken gives "Reg_2"; "App_C" taken gives "App1_C".
        /// </summary>
        public static string GenerateUniqueKey(MsiDataTable table, string columnName, string value, string suffix = null)
        {
            int maxChars = GetKeySize(table, columnName);

            return MakeUniqueKey(table, columnName, FormatKey(value, suffix, maxChars), suffix);
        }

        /// <summary>
        /// Turns a value into an identifier: spaces become "_", only ASCII letters, digits, "_" and
        /// "." are kept, a leading digit or "." gets a "_" in front, and the suffix is appended
        /// unless the value ends with it. The part before the suffix is cut so the key fits
        /// maxChars. Example: "My App 2.0" with suffix "_C" gives "My_App_2.0_C".
        /// </summary>
        public static string FormatKey(string value, string suffix, int maxChars)
        {
            suffix ??= string.Empty;
            string key = new string(value.SafeToString().Replace(" ", "_")
                .Where(c => c < 128 && (char.IsLetterOrDigit(c) || c == '_' || c == '.')).ToArray());

            if (key.Length > 0 && (char.IsDigit(key[0]) || key[0] == '.'))
            {
                key = "_" + key;
            }

            if (suffix.Length > 0 && key.EndsWith(suffix, StringComparison.Ordinal))
            {
                key = key.Substring(0, key.Length - suffix.Length);
            }

            if (maxChars > 0 && key.Length + suffix.Length > maxChars)
            {
                key = key.Substring(0, Math.Max(0, maxChars - suffix.Length));
            }

            return key + suffix;
        }

        public static MsiDataRow InsertNewComponent(string componentKey, int attributes = 0, string keyPath = null)
        {
            return InsertNewComponent(
                FindOrInitPredefinedTable(MsiDatabaseConstants.ComponentTable),
                FindOrInitPredefinedTable(MsiDatabaseConstants.FeatureTable),
                FindOrInitPredefinedTable(MsiDatabaseConstants.FeatureComponentTable),
                componentKey,
                attributes,
                keyPath);
        }

        /// <summary>
        /// Adds a component with a new ComponentId in INSTALLDIR (TARGETDIR when the package has no
        /// INSTALLDIR) and connects it to the main feature. Returns the added row.
        /// </summary>
        public static MsiDataRow InsertNewComponent(MsiDataTable componentTable, MsiDataTable featureTable, MsiDataTable featureComponentTable,
            string componentKey, int attributes = 0, string keyPath = null)
        {
            MsiDataTable directoryTable = componentTable.Database.FindTable(MsiDatabaseConstants.DirectoryTable);
            bool hasInstallDir = directoryTable?.FindRows().Where(MsiDatabaseConstants.DirectoryColumn, MsiDatabaseConstants.InstallDir).GetSingleResult() != null;

            MsiDataRow componentRow = componentTable.CreateRow();
            componentRow[MsiDatabaseConstants.ComponentColumn].Value = componentKey;
            componentRow[MsiDatabaseConstants.ComponentIdColumn].Value = GenerateGuid();
            componentRow[MsiDatabaseConstants.DirectoryFKColumn].Value = hasInstallDir ? MsiDatabaseConstants.InstallDir : MsiDatabaseConstants.TargetDir;
            componentRow[MsiDatabaseConstants.AttributesColumn].Value = attributes;
            componentRow[MsiDatabaseConstants.KeyPathColumn].Value = keyPath;
            componentTable.AddRow(componentRow);

            ConnectComponentToMainFeature(featureTable, featureComponentTable, componentKey);

            return componentRow;
        }

        /// <summary>
        /// The existing component row, or a new one made by InsertNewComponent.
        /// </summary>
        public static MsiDataRow InsertNewComponentIfNotExists(string componentKey)
        {
            MsiDataRow componentRow = FindOrInitPredefinedTable(MsiDatabaseConstants.ComponentTable).FindRows()
                .Where(MsiDatabaseConstants.ComponentColumn, componentKey).GetSingleResult();

            return componentRow ?? InsertNewComponent(componentKey);
        }

        public static void ConnectComponentToMainFeature(string componentKey)
        {
            ConnectComponentToMainFeature(
                FindOrInitPredefinedTable(MsiDatabaseConstants.FeatureTable),
                FindOrInitPredefinedTable(MsiDatabaseConstants.FeatureComponentTable),
                componentKey);
        }

        /// <summary>
        /// Adds the FeatureComponents row of the main feature and the component unless it exists; a
        /// package without features first gets the default feature.
        /// </summary>
        public static void ConnectComponentToMainFeature(MsiDataTable featureTable, MsiDataTable featureComponentTable, string componentKey)
        {
            string featureKey = GetMainFeatureKey(featureTable, featureComponentTable);

            if (featureKey == null)
            {
                MsiDataRow featureRow = InitDefaultFeatureRow(featureTable);
                featureTable.AddRow(featureRow);
                featureKey = featureRow[MsiDatabaseConstants.FeatureColumn].ValueAsString();
            }

            MsiDataRow featureComponentRow = featureComponentTable.FindRows()
                .Where(MsiDatabaseConstants.FeatureFKColumn, featureKey)
                .Where(MsiDatabaseConstants.ComponentFKColumn, componentKey)
                .GetSingleResult();

            if (featureComponentRow == null)
            {
                featureComponentRow = featureComponentTable.CreateRow();
                featureComponentRow[MsiDatabaseConstants.FeatureFKColumn].Value = featureKey;
                featureComponentRow[MsiDatabaseConstants.ComponentFKColumn].Value = componentKey;
                featureComponentTable.AddRow(featureComponentRow);
            }
        }

        public static string GetMainFeatureKey()
        {
            MsiDatabase database = MsiDatabaseManager.GetDatabase();

            return GetMainFeatureKey(database?.FindTable(MsiDatabaseConstants.FeatureTable), database?.FindTable(MsiDatabaseConstants.FeatureComponentTable));
        }

        /// <summary>
        /// The top-level feature with the most components (the first one listed on a tie); null
        /// when there is no feature.
        /// </summary>
        public static string GetMainFeatureKey(MsiDataTable featureTable, MsiDataTable featureComponentTable)
        {
            List<MsiDataRow> features = featureTable?.Rows.ToList() ?? new List<MsiDataRow>();
            List<MsiDataRow> topLevelFeatures = features.Where(x => x[MsiDatabaseConstants.FeatureParentColumn].ValueAsString().IsEmpty()).ToList();

            if (topLevelFeatures.IsEmpty())
            {
                topLevelFeatures = features;
            }

            Dictionary<string, int> componentCounts = (featureComponentTable?.Rows ?? new List<MsiDataRow>())
                .GroupBy(x => x[MsiDatabaseConstants.FeatureFKColumn].ValueAsString())
                .ToDictionary(x => x.Key, x => x.Count());

            return topLevelFeatures
                .OrderByDescending(x => componentCounts.TryGetValue(x[MsiDatabaseConstants.FeatureColumn].ValueAsString(), out int count) ? count : 0)
                .FirstOrDefault()?[MsiDatabaseConstants.FeatureColumn].ValueAsString();
        }

        /// <summary>
        /// A new, not yet added, top-level feature row that installs locally by default.
        /// </summary>
        public static MsiDataRow InitDefaultFeatureRow(MsiDataTable featureTable)
        {
            MsiDataRow featureRow = featureTable.CreateRow();
            featureRow[MsiDatabaseConstants.FeatureColumn].Value = GenerateUniqueKey(featureTable, MsiDatabaseConstants.FeatureColumn, DefaultFeatureKey);
            featureRow[MsiDatabaseConstants.TitleColumn].Value = DefaultFeatureTitle;
            featureRow[MsiDatabaseConstants.DisplayColumn].Value = 1;
            featureRow[MsiDatabaseConstants.LevelColumn].Value = 1;
            featureRow[MsiDatabaseConstants.AttributesColumn].Value = 0;

            return featureRow;
        }

        /// <summary>
        /// A new, not yet added, Media row with the next free DiskId.
        /// </summary>
        public static MsiDataRow InitMediaRow(MsiDataTable mediaTable, string cabinetName, int lastSequence)
        {
            int diskId = mediaTable.Rows.Select(x => x[MsiDatabaseConstants.DiskIdColumn].Value.ToInt()).DefaultIfEmpty(0).Max() + 1;

            MsiDataRow mediaRow = mediaTable.CreateRow();
            mediaRow[MsiDatabaseConstants.DiskIdColumn].Value = diskId;
            mediaRow[MsiDatabaseConstants.LastSequenceColumn].Value = lastSequence;
            mediaRow[MsiDatabaseConstants.CabinetColumn].Value = cabinetName.IsEmpty() ? null : cabinetName;

            return mediaRow;
        }

        /// <summary>
        /// The sequence row of the action; an action not yet in the table is added with the
        /// sequence and condition given.
        /// </summary>
        public static MsiDataRow AddStandartAction(MsiDataTable sequenceTable, string action, int sequence, string condition = null)
        {
            MsiDataRow actionRow = sequenceTable.FindRows().Where(MsiDatabaseConstants.ActionColumn, action).GetSingleResult();

            if (actionRow == null)
            {
                actionRow = sequenceTable.CreateRow();
                actionRow[MsiDatabaseConstants.ActionColumn].Value = action;
                actionRow[MsiDatabaseConstants.ConditionColumn].Value = condition;
                actionRow[MsiDatabaseConstants.SequenceColumn].Value = sequence;
                sequenceTable.AddRow(actionRow);
            }

            return actionRow;
        }

        /// <summary>
        /// The rows, other than the row given, that hold the sequence or follow it without a gap;
        /// they are the ones UpdateSequences moves up by one. Example: rows at 1500, 1501 and 1503
        /// give the first two for sequence 1500.
        /// </summary>
        public static ICollection<MsiDataRow> GetRowsForSequenceUpdate(MsiDataTable table, int sequence, MsiDataRow row = null)
        {
            ILookup<int, MsiDataRow> rowsBySequence = table.Rows
                .Where(x => !ReferenceEquals(x, row) && x[MsiDatabaseConstants.SequenceColumn].Value != null)
                .ToLookup(x => x[MsiDatabaseConstants.SequenceColumn].Value.ToInt());

            var result = new List<MsiDataRow>();

            for (int current = sequence; rowsBySequence.Contains(current); current++)
            {
                result.AddRange(rowsBySequence[current]);
            }

            return result;
        }

        /// <summary>
        /// Frees the sequence for the row given by moving the rows of GetRowsForSequenceUpdate up by
        /// one, the highest first.
        /// </summary>
        public static void UpdateSequences(MsiDataTable table, int sequence, MsiDataRow row = null)
        {
            foreach (MsiDataRow rowToMove in GetRowsForSequenceUpdate(table, sequence, row).OrderByDescending(x => x[MsiDatabaseConstants.SequenceColumn].Value.ToInt()).ToList())
            {
                rowToMove[MsiDatabaseConstants.SequenceColumn].Value = rowToMove[MsiDatabaseConstants.SequenceColumn].Value.ToInt() + 1;
            }
        }

        /// <summary>
        /// The property's value in the open database; null when it is not set.
        /// </summary>
        public static string GetProperty(string property)
        {
            return MsiDatabaseManager.GetDatabase()?.GetProperty(property);
        }

        /// <summary>
        /// Updates the property's row, or adds one when createIfNotExists allows it.
        /// </summary>
        public static void SetProperty(string property, object value, bool createIfNotExists = true)
        {
            MsiDataTable propertyTable = FindOrInitPredefinedTable(MsiDatabaseConstants.PropertyTable);
            MsiDataRow propertyRow = FindPropertyRow(propertyTable, property);

            if (propertyRow != null)
            {
                propertyRow[MsiDatabaseConstants.ValueColumn].Value = value;
            }
            else if (createIfNotExists)
            {
                propertyRow = propertyTable.CreateRow();
                propertyRow[MsiDatabaseConstants.PropertyColumn].Value = property;
                propertyRow[MsiDatabaseConstants.ValueColumn].Value = value;
                propertyTable.AddRow(propertyRow);
            }
        }

        /// <summary>
        /// An empty value deletes the property, since the Value column cannot be empty.
        /// </summary>
        public static void SetPropertyWithDelete(string property, object value)
        {
            if (value.IsNotEmpty())
            {
                SetProperty(property, value);
                return;
            }

            MsiDataTable propertyTable = MsiDatabaseManager.GetDatabase().FindTable(MsiDatabaseConstants.PropertyTable);
            MsiDataRow propertyRow = FindPropertyRow(propertyTable, property);

            if (propertyRow != null)
            {
                propertyTable.DeleteRow(propertyRow);
            }
        }

        /// <summary>
        /// A property counts as true when it is set to anything but "0".
        /// </summary>
        public static bool GetBoolProperty(string property)
        {
            string value = GetProperty(property);

            return value.IsNotEmpty() && !MsiDatabaseConstants.StringFalse.Equals(value);
        }

        /// <summary>
        /// true sets the property to "1"; false deletes it.
        /// </summary>
        public static void SetBoolPropertyWithDelete(string property, bool value)
        {
            SetPropertyWithDelete(property, value ? MsiDatabaseConstants.StringTrue : null);
        }

        /// <summary>
        /// The target part of a name ("target:source" in DefaultDir), long or short from
        /// "short|long"; forCreateShortcut picks the short name.
        /// </summary>
        public static string GetTargetName(string fileName, bool forCreateShortcut = false)
        {
            if (fileName == null)
            {
                return null;
            }

            int colon = fileName.IndexOf(':');

            return PickName(colon < 0 ? fileName : fileName.Substring(0, colon), forCreateShortcut);
        }

        /// <summary>
        /// The source part of a name ("target:source" in DefaultDir; the target when there is no
        /// source part), long or short from "short|long".
        /// </summary>
        public static string GetSourceName(string fileName, bool useShortNames = false)
        {
            if (fileName == null)
            {
                return null;
            }

            int colon = fileName.IndexOf(':');

            return PickName(colon < 0 ? fileName : fileName.Substring(colon + 1), useShortNames);
        }

        /// <summary>
        /// The path of the file an advertised shortcut starts, provided by the installer; null
        /// when the shortcut is not advertised.
        /// </summary>
        public static string GetAdvertisedShortcutTarget(string shortcutPath)
        {
            try
            {
                ShortcutTarget target = Installer.GetShortcutTarget(shortcutPath);

                if (target.ProductCode.IsEmpty() || target.ComponentCode.IsEmpty())
                {
                    return null;
                }

                return Installer.ProvideComponent(target.ProductCode, target.Feature, target.ComponentCode, InstallMode.NoDetection);
            }
            catch (InstallerException)
            {
                return null;
            }
        }

        /// <summary>
        /// The file version from the version resource of a Windows executable ("1.2.3.4"); null
        /// for other files.
        /// </summary>
        public static string GetFileVersion(string filePath)
        {
            byte[] versionInfo = ReadVersionResource(filePath);
            int fixedInfo = versionInfo == null ? -1 : IndexOf(versionInfo, BitConverter.GetBytes(0xFEEF04BD));

            if (fixedInfo < 0 || fixedInfo + 16 > versionInfo.Length)
            {
                return null;
            }

            uint versionMs = BitConverter.ToUInt32(versionInfo, fixedInfo + 8);
            uint versionLs = BitConverter.ToUInt32(versionInfo, fixedInfo + 12);

            return (versionMs >> 16) + "." + (versionMs & 0xFFFF) + "." + (versionLs >> 16) + "." + (versionLs & 0xFFFF);
        }

        /// <summary>
        /// The languages of the version resource of a Windows executable as decimal LCIDs joined
        /// with "," ("1033"); null for other files or language neutral ones.
        /// </summary>
        public static string GetFileLanguage(string filePath)
        {
            byte[] versionInfo = ReadVersionResource(filePath);
            int key = versionInfo == null ? -1 : IndexOf(versionInfo, Encoding.Unicode.GetBytes("Translation\0"));

            if (key < 6)
            {
                return null;
            }

            // The Var block starts 6 bytes before its key with wLength, wValueLength and wType; the
            // value follows the key, aligned to 4 bytes, as (language, code page) word pairs.
            int valueLength = BitConverter.ToUInt16(versionInfo, key - 4);
            int value = (key + 24 + 3) & ~3;
            var languages = new List<int>();

            for (int i = value; i + 4 <= Math.Min(versionInfo.Length, value + valueLength); i += 4)
            {
                int language = BitConverter.ToUInt16(versionInfo, i);

                if (language != 0 && !languages.Contains(language))
                {
                    languages.Add(language);
                }
            }

            return languages.IsEmpty() ? null : string.Join(",", languages);
        }

        /// <summary>
        /// Packs a date into the DoubleInteger date of the Signature table: the DOS date in the
        /// upper 16 bits and the DOS time in the lower ones.
        /// </summary>
        public static int FileTimeToDosDateTime(DateTime value)
        {
            int date = ((value.Year - 1980) << 9) | (value.Month << 5) | value.Day;
            int time = (value.Hour << 11) | (value.Minute << 5) | (value.Second / 2);

            return (date << 16) | time;
        }

        /// <summary>
        /// The reverse of FileTimeToDosDateTime; DateTime.MinValue for a value that is no valid
        /// date.
        /// </summary>
        public static DateTime DosDateTimeToFileTime(int value)
        {
            int date = (value >> 16) & 0xFFFF;
            int time = value & 0xFFFF;

            try
            {
                return new DateTime(1980 + (date >> 9), (date >> 5) & 0x0F, date & 0x1F, time >> 11, (time >> 5) & 0x3F, (time & 0x1F) * 2);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Cell values compare equal when both are empty, or equal as objects or as text; streams
        /// never compare equal.
        /// </summary>
        public static bool AreObjectsEqual(object first, object second)
        {
            if (first is Stream || second is Stream)
            {
                return false;
            }

            if (first.IsEmpty() && second.IsEmpty())
            {
                return true;
            }

            if (first == null || second == null)
            {
                return false;
            }

            return first.Equals(second) || string.Equals(first.SafeToString(), second.SafeToString(), StringComparison.Ordinal);
        }

        /// <summary>
        /// The key unchanged when no row of the column has it; otherwise a number goes before the
        /// suffix, counting up from the number the key ends with, and the rest is cut to the column
        /// size.
        /// </summary>
        internal static string MakeUniqueKey(MsiDataTable table, string columnName, string key, string suffix)
        {
            suffix ??= string.Empty;
            key ??= string.Empty;
            var takenKeys = new HashSet<string>(table.Rows.Select(x => x[columnName].ValueAsString()), StringComparer.Ordinal);

            if (!takenKeys.Contains(key))
            {
                return key;
            }

            int maxChars = GetKeySize(table, columnName);
            string stem = key.EndsWith(suffix, StringComparison.Ordinal) ? key.Substring(0, key.Length - suffix.Length) : key;
            string digits = new string(stem.Reverse().TakeWhile(char.IsDigit).Reverse().ToArray());
            stem = stem.Substring(0, stem.Length - digits.Length);
            long number = digits.Length > 0 && digits.Length < 18 ? long.Parse(digits) : 0;
            string candidate;

            do
            {
                number++;
                string numberText = number.ToString();
                string cutStem = stem.Length + numberText.Length + suffix.Length > maxChars
                    ? stem.Substring(0, Math.Max(0, maxChars - numberText.Length - suffix.Length))
                    : stem;
                candidate = cutStem + numberText + suffix;
            }
            while (takenKeys.Contains(candidate));

            return candidate;
        }

        private static int GetKeySize(MsiDataTable table, string columnName)
        {
            int size = table.GetColumn(columnName)?.Size ?? 0;

            return size > 0 ? size : DefaultKeySize;
        }

        internal static MsiDataRow FindPropertyRow(MsiDataTable propertyTable, string property)
        {
            return propertyTable?.FindRows().Where(MsiDatabaseConstants.PropertyColumn, property).GetSingleResult();
        }

        private static string PickName(string names, bool shortName)
        {
            int bar = names.IndexOf('|');

            if (bar < 0)
            {
                return names;
            }

            return shortName ? names.Substring(0, bar) : names.Substring(bar + 1);
        }

        /// <summary>
        /// The bytes of the first RT_VERSION resource of a PE file; null for other files.
        /// </summary>
        private static byte[] ReadVersionResource(string filePath)
        {
            const int RtVersion = 16;

            try
            {
                using (var stream = File.OpenRead(filePath))
                using (var peReader = new PEReader(stream))
                {
                    DirectoryEntry resourceDirectory = peReader.PEHeaders.PEHeader?.ResourceTableDirectory ?? default;

                    if (resourceDirectory.Size == 0)
                    {
                        return null;
                    }

                    byte[] resources = peReader.GetSectionData(resourceDirectory.RelativeVirtualAddress).GetContent().ToArray();

                    // Three directory levels (type, name, language) lead to the data entry; the
                    // high bit of an entry's offset marks a subdirectory.
                    uint? entry = FindResourceEntry(resources, 0, RtVersion);

                    for (int level = 0; entry != null && (entry & 0x80000000) != 0 && level < 3; level++)
                    {
                        entry = FindResourceEntry(resources, (int)(entry & 0x7FFFFFFF), null);
                    }

                    if (entry == null || entry + 8 > resources.Length)
                    {
                        return null;
                    }

                    int dataRva = BitConverter.ToInt32(resources, (int)entry);
                    int dataSize = BitConverter.ToInt32(resources, (int)entry + 4);
                    byte[] data = peReader.GetSectionData(dataRva).GetContent().ToArray();

                    return data.Take(dataSize).ToArray();
                }
            }
            catch (Exception e) when (e is BadImageFormatException || e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// The offset value of the directory entry with the id given (any entry for null); null
        /// when there is none.
        /// </summary>
        private static uint? FindResourceEntry(byte[] resources, int directory, int? id)
        {
            if (directory + 16 > resources.Length)
            {
                return null;
            }

            int entries = BitConverter.ToUInt16(resources, directory + 12) + BitConverter.ToUInt16(resources, directory + 14);

            for (int i = 0; i < entries && directory + 24 + i * 8 <= resources.Length; i++)
            {
                int entry = directory + 16 + i * 8;

                if (id == null || BitConverter.ToInt32(resources, entry) == id)
                {
                    return BitConverter.ToUInt32(resources, entry + 4);
                }
            }

            return null;
        }

        private static int IndexOf(byte[] data, byte[] pattern)
        {
            for (int i = 0; i + pattern.Length <= data.Length; i++)
            {
                if (data.AsSpan(i, pattern.Length).SequenceEqual(pattern))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
