using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Presentation;

namespace SelraTix.UI.CustomActions
{
    /// <summary>
    /// Edits one CustomAction row. Type is split into its base type (the lowest six bits, the
    /// Group1 lookup) and the option bits; the predefined "MP_Set…" setter rows keep their settings
    /// in Target as "name=value" parts separated by '|'.
    /// </summary>
    public class CustomActionsEditorModel : GenericSmartUIEditorModel
    {
        private const int BaseTypeMask = 0x3F;
        private const string LinesSeparator = "@split@";

        public CustomActionsEditorModel(MsiDataRow row) : base(row)
        {
        }

        public string Action
        {
            get => Row["Action"].ValueAsString();
            set
            {
                Row["Action"].Value = value;
                OnPropertyChanged(nameof(Action));
            }
        }

        public string Source
        {
            get => Row["Source"].ValueAsString();
            set
            {
                Row["Source"].Value = value;
                OnPropertyChanged(nameof(Source));
            }
        }

        public string Target
        {
            get => Row["Target"].ValueAsString();
            set
            {
                Row["Target"].Value = value;
                OnPropertyChanged(nameof(Target));
            }
        }

        public int? Type
        {
            get => Row["Type"].Value.ToNullableInt();
            set
            {
                Row["Type"].Value = value;
                OnPropertyChanged(nameof(Type));
                OnPropertyChanged(nameof(SelectedCAType));
            }
        }

        /// <summary>
        /// The base type (source and kind of the action), without the option bits.
        /// </summary>
        public int? SelectedCAType
        {
            get => Type & BaseTypeMask;
            set => Type = ((Type ?? 0) & ~BaseTypeMask) | (value ?? 0);
        }

        /// <summary>
        /// The name shown for the action; the predefined actions show theirs.
        /// </summary>
        public virtual string MPDisplayName => Action;

        public bool IsAppendPrependTextInFile => IsPredefined("MP_SetAddAppendPrependTextInFile");

        public bool IsRemoveAppendPrependTextInFile => IsPredefined("MP_SetRemoveAppendPrependTextInFile");

        public bool IsMPFirewallException => IsPredefined("MP_SetAddFirewallException") || IsPredefined("MP_SetRemoveFirewallException");

        public bool IsMPReplaceStringInTextFile => IsPredefined("MP_SetReplaceStringInTextFile");

        /// <summary>
        /// The "path=" setting of the predefined file actions.
        /// </summary>
        [PropertyValidator(nameof(Path), Validator = typeof(PredefinedActionPathRequiredValidator), Error = "Path is required.")]
        public string Path
        {
            get => GetCAParamValue("path=");
            set => SetPropertyWithValidaton(val => SetCAParamValue("path=", val), value);
        }

        /// <summary>
        /// The .reg text of the HKCU actions (their whole Target).
        /// </summary>
        public string MPHKCURegistryValue
        {
            get => Target;
            set
            {
                Target = value;
                OnPropertyChanged(nameof(MPHKCURegistryValue));
            }
        }

        /// <summary>
        /// The script of the PowerShell action (its whole Target).
        /// </summary>
        public string MPExecutePowershellScript
        {
            get => Target;
            set
            {
                Target = value;
                OnPropertyChanged(nameof(MPExecutePowershellScript));
            }
        }

        /// <summary>
        /// The lines of the append/prepend action ("lines=" setting, joined by "@split@").
        /// </summary>
        public IList<string> AppendPrependTextInFileLines
        {
            get
            {
                var lines = GetCAParamValue("lines=");
                return lines.IsEmpty()
                    ? new List<string>()
                    : lines.Split(new[] { LinesSeparator }, StringSplitOptions.None).ToList();
            }
        }

        public bool IsAddedToInstallExecuteSequenceTable =>
            MsiDatabaseManager.GetDatabase()?.FindTable("InstallExecuteSequence")?.FindRows().Where("Action", Action).GetSingleResult() != null;

        public void AddAppendPrependTextInFileLine(string line)
        {
            var lines = AppendPrependTextInFileLines;
            lines.Add(line);
            WriteAppendPrependTextInFileLines(lines);
        }

        public void EditAppendPrependTextInFileLine(string existingLine, string line)
        {
            var lines = AppendPrependTextInFileLines;
            var index = lines.IndexOf(existingLine);
            if (index >= 0)
            {
                lines[index] = line;
                WriteAppendPrependTextInFileLines(lines);
            }
        }

        public void RemoveAppendPrependTextInFileLine(string line)
        {
            var lines = AppendPrependTextInFileLines;
            if (lines.Remove(line))
            {
                WriteAppendPrependTextInFileLines(lines);
            }
        }

        /// <summary>
        /// Stores the file in the Binary table under a new unique name and makes it the source.
        /// </summary>
        public void SetEmbeddedInBinary(string filePath)
        {
            var binaryTable = MsiDatabaseUtils.FindOrInitPredefinedTable("Binary");
            var name = MsiDatabaseUtils.GenerateUniqueKey(binaryTable, "Name", System.IO.Path.GetFileName(filePath));
            using (var fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read))
            {
                var binaryRow = binaryTable.CreateRow();
                binaryRow["Name"].Value = name;
                binaryRow["Data"].Value = fileStream;
                binaryTable.AddRow(binaryRow);
            }

            Source = name;
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// The value of the Target part starting with the prefix (such as "source="); null when
        /// there is none.
        /// </summary>
        public string GetCAParamValue(string prefix)
        {
            return Target?.Split('|').FirstOrDefault(part => part.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))?.Substring(prefix.Length);
        }

        /// <summary>
        /// Replaces the value of the Target part starting with the prefix, or appends the part.
        /// </summary>
        protected void SetCAParamValue(string prefix, string value)
        {
            var parts = Target.IsEmpty() ? new List<string>() : Target.Split('|').ToList();
            var index = parts.FindIndex(part => part.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
            if (index >= 0)
            {
                parts[index] = prefix + value;
            }
            else
            {
                parts.Add(prefix + value);
            }

            Target = string.Join("|", parts);
        }

        private void WriteAppendPrependTextInFileLines(IEnumerable<string> lines)
        {
            SetCAParamValue("lines=", string.Join(LinesSeparator, lines));
            OnPropertyChanged(nameof(AppendPrependTextInFileLines));
        }

        private bool IsPredefined(string id)
        {
            return Action?.StartsWith(id, StringComparison.Ordinal) == true;
        }
    }
}
