/*
 * Wraps one row of the Registry or RemoveRegistry table for display and editing. The value type
 * has no column of its own. It is encoded in the Value text by a leading #, #x or #%, or by a [~]
 * marker. Type and ValueWithoutPrefix are therefore both derived from Value, and their setters
 * rewrite Value with the matching prefix. Every property reads or writes the row's cells directly,
 * with no cached copy.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;
using System.Collections.Generic;

namespace SelraTix.UI.Registry
{
    public class RegistryTreeViewItem : NotifyPropertyChangedSupport
    {
        /* Registry value type */

        public const string REG_SZ = "REG_SZ";
        public const string REG_MULTI_SZ = "REG_MULTI_SZ";
        public const string REG_BINARY = "REG_BINARY";
        public const string REG_EXPAND_SZ = "REG_EXPAND_SZ";
        public const string REG_DWORD = "REG_DWORD";


        /* Special prefix markers for different types */
        public const string REG_MULTI_SZ_IND = "[~]";
        /// <summary>
        /// # is also the first character of the binary and expandable prefixes, so every test must
        /// check #x and #% before #.
        /// </summary>
        public const string REG_DWORD_PREFIX = "#";
        public const string REG_BINARY_PREFIX = "#x";
        public const string REG_EXPAND_SZ_PREFIX = "#%";

        /// <summary>
        /// Returned by Type only for RemoveRegistry rows whose value carries no type marker.
        /// </summary>
        private const string RemovedOnInstallText = "Removed On Install";
        /// <summary>
        /// Shown by TypeIcon for every RemoveRegistry row, whatever its value.
        /// </summary>
        private const string EmptyBinIcon = @"pack://application:,,,/SelraTix;component/Resources/Icons/emptyBin.ico";

        /// <summary>
        /// List of registry value types available.
        /// </summary>
        public static readonly IReadOnlyCollection<string> SupportedTypesList = new List<string> { REG_SZ, REG_MULTI_SZ, REG_BINARY, REG_EXPAND_SZ, REG_DWORD }.AsReadOnly();

        /// <summary>
        /// List of icon paths per value type available.
        /// </summary>
        private static readonly SafeKeyAccessDictionary<string, string> IconPerType = new SafeKeyAccessDictionary<string, string>
        {
            { REG_SZ, @"pack://application:,,,/SelraTix;component/Resources/Icons/regedit_205.ico" },
            { REG_MULTI_SZ, @"pack://application:,,,/SelraTix;component/Resources/Icons/regedit_205.ico" },
            { REG_BINARY, @"pack://application:,,,/SelraTix;component/Resources/Icons/regedit_206.ico" },
            { REG_EXPAND_SZ, @"pack://application:,,,/SelraTix;component/Resources/Icons/regedit_205.ico" },
            { REG_DWORD, @"pack://application:,,,/SelraTix;component/Resources/Icons/regedit_206.ico" }
        };

        /// <summary>
        /// The table row that every property reads from and writes to.
        /// </summary>
        private MsiDataRow underliningRow;

        public RegistryTreeViewItem(MsiDataRow underliningRow)
        {
            this.underliningRow = underliningRow;
        }

        public string RegistryKey
        {
            get
            {
                // This is the row's identifier column, not a key path; the add dialog fills it
                // from GenerateUniqueKey.
                return underliningRow["Registry"].ValueAsString();
            }
        }

        public string Name
        {
            get
            {
                return underliningRow["Name"].ValueAsString();
            }
            set
            {
                underliningRow["Name"].Value = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Type
        {
            get
            {
                // Order matters: #x0A would also pass the # test, so the two-character prefixes
                // are checked first. The multi-string marker may appear anywhere and is checked
                // only when no prefix matched.
                if (Value.IsNotEmpty())
                {
                    if (Value.StartsWith(REG_BINARY_PREFIX))
                        return REG_BINARY;
                    if (Value.StartsWith(REG_EXPAND_SZ_PREFIX))
                        return REG_EXPAND_SZ;
                    if (Value.StartsWith(REG_DWORD_PREFIX))
                        return REG_DWORD;
                    if (Value.Contains(REG_MULTI_SZ_IND))
                        return REG_MULTI_SZ;
                }
                // An empty or unmarked value counts as REG_SZ for a Registry row.
                if (!IsRemoveRegistry)
                {
                    return REG_SZ;
                }
                // here it doesn't matter, will be determined in the get method
                return RemovedOnInstallText;
            }

            set
            {
                // The multi-string marker is kept only when the new type is multi-string.
                string plainValue = REG_MULTI_SZ.Equals(value) ? ValueWithoutPrefix : ValueWithoutPrefix?.Replace(REG_MULTI_SZ_IND, string.Empty);
                // Example: choosing REG_BINARY for #123 gives ValueWithoutPrefix 123 and stores
                // #x123. Choosing REG_SZ for [~]a[~]b strips every marker and stores ab.
                if (REG_BINARY.Equals(value))
                {
                    Value = REG_BINARY_PREFIX + plainValue;
                }
                else if (REG_EXPAND_SZ.Equals(value))
                {
                    Value = REG_EXPAND_SZ_PREFIX + plainValue;
                }
                else if (REG_DWORD.Equals(value))
                {
                    Value = REG_DWORD_PREFIX + plainValue;
                }
                else if (REG_MULTI_SZ.Equals(value) && ValueWithoutPrefix.Contains(REG_MULTI_SZ_IND) == false)
                {
                    // The marker is added at the front only when it is absent, so abc becomes
                    // [~]abc. A value that already holds the marker falls to the last branch and
                    // keeps it.
                    Value = REG_MULTI_SZ_IND + ValueWithoutPrefix;
                }
                else
                {
                    // Reached for REG_SZ, for a multi-string value that already has its marker,
                    // and for any other type string; the text is stored with no prefix.
                    Value = plainValue;
                }
            }
        }

        public string ValueWithoutPrefix
        {
            get
            {
                // Strips only the type prefix, using the same test order as Type. For example,
                // #%%SystemRoot% gives %SystemRoot% and #1 gives 1. A [~] marker stays in the
                // returned text.
                if (Value.IsNotEmpty())
                {
                    if (Value.StartsWith(REG_BINARY_PREFIX))
                        return Value.Substring(2);
                    if (Value.StartsWith(REG_EXPAND_SZ_PREFIX))
                        return Value.Substring(2);
                    if (Value.StartsWith(REG_DWORD_PREFIX))
                        return Value.Substring(1);
                }
                return Value;
            }
            set
            {
                // Type is read from the old stored Value before that value is replaced, so the
                // text keeps its current type. For example, with type REG_BINARY, entering 0A
                // stores #x0A.
                if (Type.Equals(REG_BINARY))
                    Value = REG_BINARY_PREFIX + value;
                else if (Type.Equals(REG_EXPAND_SZ))
                    Value = REG_EXPAND_SZ_PREFIX + value;
                else if (Type.Equals(REG_DWORD))
                    Value = REG_DWORD_PREFIX + value;
                else
                    Value = value;

                OnPropertyChanged(nameof(ValueWithoutPrefix));
                // Type is announced as well because it is derived from the Value just written.
                OnPropertyChanged(nameof(Type));
            }
        }


        public string Value
        {
            get
            {
                // A row whose table has no Value column yields null here, and the setter ignores
                // writes to it.
                return underliningRow.Table.HasColumn("Value") ? underliningRow["Value"].ValueAsString() : null;
            }
            set
            {
                if (underliningRow.Table.HasColumn("Value"))
                {
                    underliningRow["Value"].Value = value;
                    OnPropertyChanged(nameof(Value));
                }
            }
        }

        public string Component
        {
            get
            {
                return underliningRow["Component_"].ValueAsString();
            }
            set
            {
                underliningRow["Component_"].Value = value;
                OnPropertyChanged(nameof(Component));
            }
        }

        public MsiDataObject ComponentMsiDataObject
        {
            get
            {
                // Hands out the Component_ cell object itself, for editors that need more than its
                // text.
                return underliningRow["Component_"];
            }
        }

        public string TypeIcon
        {
            get
            {
                // A RemoveRegistry row always gets the empty-bin icon. For any other row, Type is
                // one of the five keys of IconPerType, so the lookup always finds an entry.
                if (IsRemoveRegistry)
                    return EmptyBinIcon;
                return IconPerType[Type];
            }
        }

        public IEnumerable<string> SupportedTypes
        {
            get
            {
                // An instance wrapper so that bindings on an item can reach the static list.
                return SupportedTypesList;
            }
        }

        public MsiDataRow UnderliningRow { get => underliningRow; }

        /// <summary>
        /// Decided by the owning table's name alone.
        /// </summary>
        public bool IsRemoveRegistry { get => "RemoveRegistry".Equals(underliningRow.Table.TableName); }
    }
}
