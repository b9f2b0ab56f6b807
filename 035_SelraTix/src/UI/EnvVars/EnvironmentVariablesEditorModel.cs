/*
 * Edits one Environment table row by splitting its Name into a prefix string and a bare name, and
 * its Value into a marker and a bare value. Every property reads and writes straight through
 * `Row`, so no state is cached between calls. Setters for the prefix properties rebuild the prefix
 * string in a fixed order, install then uninstall then "*", and write it back through `Name`. The
 * `Name` setter also derives a component key when the current one has no matching row.
 * `GetPrefixes` is the shared parser behind the prefix properties.
 */
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.Models;
using SelraTix.Presentation;

namespace SelraTix.UI.EnvVars
{
    public class EnvironmentVariablesEditorModel : GenericSmartUIEditorModel
    {
        /// <summary>
        /// A row not yet added to its table gets defaults, and the order matters. `IsSysType` adds
        /// "*" first; `OnInstallValue` then rebuilds the prefix as "=" plus the still empty
        /// uninstall part plus "*". `OnUninstallValue` finally makes it "=-*", provided those
        /// characters are recognised prefixes.
        /// </summary>
        public EnvironmentVariablesEditorModel(MsiDataRow row) : base(row)
        {
            if (!row.AddedToTable)
            {
                IsSysType = true;
                OnInstallValue = "=";
                ReplacementValue = MsiDatabaseConstants.EnvVarAppendAtEndValue;
                OnUninstallValue = "-";
            }
        }

        public string EnvironmentPk
        {
            get => Row["Environment"].ValueAsString();
            set
            {
                Row["Environment"].Value = value;
                OnPropertyChanged("EnvironmentPk");
            }
        }

        public string Name
        {
            get => Row["Name"].ValueAsString();
            set
            {
                // When a Component table exists, a new key is made only if no component row
                // matches the current `ComponentFk`. Names made only of the prefixes "*", "=*" or
                // "=-*" are skipped, so the bare defaults do not produce a key.
                var tableComponent = MsiDatabaseManager.GetDatabase().FindTable("Component");
                if (tableComponent != null)
                {
                    if (tableComponent?.Rows.Where(x => x["Component"].ValueAsString() == ComponentFk)
                            .FirstOrDefault() == null && (value != "*" && value != "=*" && value != "=-*"))
                    {
                        ComponentFk = MsiDatabaseUtils.GenerateUniqueKey(tableComponent, "Component", value, "_C");
                    }
                }
                else
                {
                    // With no Component table, the key is always re-formatted from the name, cut
                    // to the predefined Component column size.
                    var maximumChars = PredefinedTableConfig.Default.GetPredefinedTable("Component")
                        .GetPredefinedColumn("Component").Size;
                    ComponentFk = MsiDatabaseUtils.FormatKey(value, "_C", maximumChars);
                }

                Row["Name"].Value = value;
                OnPropertyChanged("Name");
            }
        }

        [PropertyValidator("NameWOPrefixes", Validator = typeof(FieldRequiredValidator),
            Error = "Name is required")]
        public string NameWOPrefixes
        {
            get
            {
                // Example: for Name "=-*PATH", when those three characters are all recognised
                // prefixes, the offset is 3 and "PATH" is returned.
                var prefixOffset = GetPrefixes(Name).Length;
                return Name.Substring(prefixOffset);
            }
            set
            {
                SetPropertyWithValidaton(val =>
                {
                    // The current prefixes are kept, and only the bare part after them is
                    // replaced.
                    Name = GetPrefixes(Name) + value;
                    OnPropertyChanged("NameWOPrefixes");
                }, value);
            }
        }

        public string Value
        {
            get => Row["Value"].ValueAsString();
            set
            {
                Row["Value"].Value = value;
                OnPropertyChanged("Value");
            }
        }

        [PropertyValidator("ValueWOPrefixes", Validator = typeof(FieldRequiredValidator),
            Error = "Value is required")]
        public string ValueWOPrefixes
        {
            // Both markers are removed wherever they occur in the value, not only at its ends.
            get => Value.Replace(MsiDatabaseConstants.EnvVarAppendAtEndValue, string.Empty)
                .Replace(MsiDatabaseConstants.EnvVarInsertInFrontValue, string.Empty);
            set
            {
                SetPropertyWithValidaton(val =>
                {
                    // `ReplacementValue` is read from the old `Value` before it is overwritten.
                    // The append marker goes in front and the insert marker at the end, unless the
                    // new text already carries it, so the marker is not doubled.
                    if (MsiDatabaseConstants.EnvVarAppendAtEndValue.Equals(ReplacementValue) && value != null &&
                        !value.StartsWith(MsiDatabaseConstants.EnvVarAppendAtEndValue))
                    {
                        Value = ReplacementValue + value;
                    }
                    else if (MsiDatabaseConstants.EnvVarInsertInFrontValue.Equals(ReplacementValue) && value != null &&
                        !value.EndsWith(MsiDatabaseConstants.EnvVarInsertInFrontValue))
                    {
                        Value = value + ReplacementValue;
                    }
                    else
                    {
                        Value = value;
                    }

                    OnPropertyChanged("ReplacementValue");
                }, value);
            }
        }

        public string OnInstallValue
        {
            get
            {
                // Returns the first prefix character that is an install-prefix key, or an empty
                // string if there is none.
                var prefixes = GetPrefixes(Name);
                for (var i = 0; i < prefixes.Length; i++)
                {
                    var ch = prefixes[i];
                    if (MsiDatabaseConstants.EnvVarOnInstallPrefixes.Keys.Contains(ch.ToString()))
                    {
                        return ch.ToString();
                    }
                }

                return string.Empty;
            }
            set
            {
                // Rebuilds the prefix as install + uninstall + "*", keeping the current uninstall
                // part and system flag.
                var name = value;
                name += OnUninstallValue;
                if (IsSysType)
                {
                    name += "*";
                }

                Name = name + NameWOPrefixes;
                OnPropertyChanged("OnInstallValue");
                // With "+" or "!" the replacement marker is stripped from `Value`, and
                // `IsReplacementEnabled` turns false.
                if ("+".Equals(value) || "!".Equals(value))
                {
                    Value = ValueWOPrefixes;
                    OnPropertyChanged("ReplacementValue");
                }

                OnPropertyChanged("IsReplacementEnabled");
            }
        }

        public string OnUninstallValue
        {
            get
            {
                // Same scan as `OnInstallValue`, but against the uninstall-prefix keys.
                var prefixes = GetPrefixes(Name);
                for (var i = 0; i < prefixes.Length; i++)
                {
                    var ch = prefixes[i];
                    if (MsiDatabaseConstants.EnvVarOnUninstallPrefixes.Keys.Contains(ch.ToString()))
                    {
                        return ch.ToString();
                    }
                }

                return string.Empty;
            }
            set
            {
                // Keeps the current install part, so the install prefix always stays ahead of the
                // uninstall prefix.
                var name = OnInstallValue;
                name += value;
                if (IsSysType)
                {
                    name += "*";
                }

                Name = name + NameWOPrefixes;
                OnPropertyChanged("OnUninstallValue");
            }
        }

        public bool IsSysType
        {
            // True when "*" appears anywhere among the leading prefix characters.
            get => GetPrefixes(Name).Contains("*");
            set
            {
                // The "*" is appended to or removed from the existing prefixes; the other prefixes
                // keep their order.
                var prefixes = GetPrefixes(Name);
                if (value && !IsSysType)
                {
                    prefixes += "*";
                }
                else if (!value && IsSysType)
                {
                    prefixes = prefixes.Replace("*", string.Empty);
                }

                Name = prefixes + NameWOPrefixes;
                OnPropertyChanged("IsSysType");
            }
        }

        public string ReplacementValue
        {
            get
            {
                // The append marker is checked first, so a value holding both markers reports
                // append.
                if (Value.Contains(MsiDatabaseConstants.EnvVarAppendAtEndValue))
                {
                    return MsiDatabaseConstants.EnvVarAppendAtEndValue;
                }

                if (Value.Contains(MsiDatabaseConstants.EnvVarInsertInFrontValue))
                {
                    return MsiDatabaseConstants.EnvVarInsertInFrontValue;
                }

                return string.Empty;
            }
            set
            {
                // Any value other than the two markers, including an empty string, leaves the bare
                // value with no marker.
                if (MsiDatabaseConstants.EnvVarAppendAtEndValue.Equals(value))
                {
                    Value = value + ValueWOPrefixes;
                }
                else if (MsiDatabaseConstants.EnvVarInsertInFrontValue.Equals(value))
                {
                    Value = ValueWOPrefixes + value;
                }
                else
                {
                    Value = ValueWOPrefixes;
                }

                OnPropertyChanged("ReplacementValue");
            }
        }

        public bool IsReplacementEnabled
        {
            // Replacement is disabled whenever the prefixes hold "+" or "!".
            get { return !GetPrefixes(Name).Contains("+") && !GetPrefixes(Name).Contains("!"); }
        }


        [PropertyValidator("ComponentFk", Validator = typeof(FieldRequiredValidator),
            Error = "Component is required")]
        public string ComponentFk
        {
            get => Row["Component_"].ValueAsString();
            set
            {
                // A component row is inserted only for rows already in the table; new rows get
                // theirs in the view model's `InsertNew`.
                SetPropertyWithValidaton(val =>
                {
                    Row["Component_"].Value = value;
                    if (Row.AddedToTable)
                    {
                        MsiDatabaseUtils.InsertNewComponentIfNotExists(value);
                    }
                }, value);
            }
        }

        /// <summary>
        /// Collects leading characters found in `EnvVarPrefixes`, looking at positions 0 to 2 only.
        /// It stops at the first character that is not a prefix, so at most three characters come
        /// back, and empty input gives an empty string.
        /// </summary>
        private string GetPrefixes(string value)
        {
            var result = string.Empty;
            if (value.IsNotEmpty())
            {
                for (var i = 0; i < value.Length; i++)
                {
                    var ch = value[i].ToString();
                    if (MsiDatabaseConstants.EnvVarPrefixes.Contains(ch) && i < 3)
                    {
                        result += ch;
                    }
                    else
                    {
                        return result;
                    }
                }
            }

            return result;
        }
    }
}
