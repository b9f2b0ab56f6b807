/*
 * Edits one AppSearch row together with the RegLocator, DrLocator and Signature rows that share
 * its signature value. Init asks IAppSearchService for the search kind and fetches the matching
 * row from each related table, so the registry, directory and file properties read and write
 * columns on those rows directly. Refresh reruns Init before the base refresh so the cached rows
 * follow any change to the signature. Each Validate method checks the property set that belongs to
 * one search kind. SetPath stores a directory path at once and defers creation of the Directory
 * table entry to a scheduled pre-commit step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.Models;
using SelraTix.Msi.Builder;
using SelraTix.Presentation;
using SelraTix.UI.FileEditor;

namespace SelraTix.UI.AppSearch
{
    public class AppSearchModel : GenericSmartUIEditorModel
    {
        /// <summary>
        /// Keys serve as display choices and as bit masks in the Type getter, which tests them from
        /// highest to lowest.
        /// </summary>
        private static readonly IDictionary<int, string> RegLocatorTypes = new SafeKeyAccessDictionary<int, string>
        {
            [0] = "Directory",
            [1] = "File Name",
            [2] = "Registry Value"
        };

        /// <summary>
        /// Property names checked by ValidateDirectoryAppSearch; the two lists below serve the
        /// registry and file validators in the same way.
        /// </summary>
        private static readonly IReadOnlyCollection<string> DirectoryAppSearchProperties = new List<string>
        {
            nameof(Path),
            nameof(Depth),
            nameof(Property)
        }.AsReadOnly();

        private static readonly IReadOnlyCollection<string> RegistryAppSearchProperties = new List<string>
        {
            nameof(Root),
            nameof(Key),
            nameof(Type),
            nameof(Property)
        }.AsReadOnly();

        private static readonly IReadOnlyCollection<string> FileAppSearchProperties = new List<string>
        {
            nameof(FileName),
            nameof(Path),
            nameof(Property)
        }.AsReadOnly();

        /// <summary>
        /// Set only by Init, so it reflects the signature as it was at construction or at the last
        /// Refresh.
        /// </summary>
        private AppSearchType _appSearchType;

        private MsiDataRow _regLocatorRow;
        private MsiDataRow _drLocatorRow;

        private MsiDataRow _signatureRow;

        /// <summary>
        /// The base constructor stores Row first, which Init needs because Signature reads from it.
        /// </summary>
        public AppSearchModel(MsiDataRow row) : base(row)
        {
            Init();
        }

        public string Signature
        {
            get => Row["Signature_"].ValueAsString();
            set
            {
                Row["Signature_"].Value = value;
                OnPropertyChanged(nameof(Signature));
            }
        }

        [PropertyValidator(nameof(Property), Validator = typeof(FieldRequiredValidator), Error = "Property is required")]
        [PropertyValidator(nameof(Property), Validator = typeof(AreAllCapsValidator), Error = "Property name must contain only capital letters")]
        public string Property
        {
            get => Row[nameof(Property)].ValueAsString();
            set => SetPropertyWithValidaton(val => Row[nameof(Property)].Value = val, value, nameof(Property));
        }

        public AppSearchType AppSearchType => _appSearchType;


        [PropertyValidator(nameof(Root), Validator = typeof(FieldRequiredValidator), Error = "Root is required")]
        public int? Root
        {
            get => _regLocatorRow[nameof(Root)].Value.ToNullableInt();
            set => SetPropertyWithValidaton(val => _regLocatorRow[nameof(Root)].Value = value, value, nameof(Root));
        }

        [PropertyValidator(nameof(Key), Validator = typeof(FieldRequiredValidator), Error = "Key is required")]
        public string Key
        {
            get => _regLocatorRow[nameof(Key)].ValueAsString();
            set => SetPropertyWithValidaton(val => _regLocatorRow[nameof(Key)].Value = value, value, nameof(Key));
        }

        public string Name
        {
            get => _regLocatorRow[nameof(Name)].ValueAsString();
            set
            {
                _regLocatorRow[nameof(Name)].Value = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        [PropertyValidator(nameof(Type), Validator = typeof(FieldRequiredValidator), Error = "Type is required")]
        public int? Type
        {
            get
            {
                // The stored value may carry the 64-bit flag (16) on top of the base type, so the
                // base type is found by masking.
                var fieldType = _regLocatorRow[nameof(Type)].Value.ToNullableInt();

                // Order 2, 1, 0: stored 18 gives 18 & 2 = 2 and returns 2; stored 17 fails on 2
                // and returns 1; stored 16 fails on 2 and 1 and matches 0, since x & 0 is always
                // 0. A null column makes every test null and falls through to null.
                foreach (int key in RegLocatorTypes.Keys.OrderByDescending(x => x))
                {
                    int? baseType = fieldType & key;

                    if (baseType == key)
                    {
                        return key;
                    }
                }

                return null;
            }
            set => SetPropertyWithValidaton(val =>
            {
                int? valueToSet = value;
                // Keeps the 64-bit flag across a type change by reading the current stored value
                // before overwriting it, e.g. choosing type 1 while 18 is stored writes 17.
                if (Is64BitType)
                {
                    valueToSet = valueToSet + 16;
                }

                _regLocatorRow[nameof(Type)].Value = valueToSet;
            }, value, nameof(Type));
        }

        public bool Is64BitType
        {
            // Any stored value of 16 or more counts as 64-bit, which matches the flag added by the
            // setter below and by the Type setter.
            get => _regLocatorRow[nameof(Type)].Value.ToInt() >= 16;
            set
            {
                // Adds or removes 16 from the stored value as it stands, e.g. 2 becomes 18 when
                // set true and 18 becomes 2 when set false. No change notification is raised here.
                int fieldType = _regLocatorRow[nameof(Type)].Value.ToInt();
                if (value)
                {
                    fieldType += 16;
                }
                else
                {
                    fieldType -= 16;
                }

                _regLocatorRow[nameof(Type)].Value = fieldType;
            }
        }

        public IDictionary<int, string> AllRegLocatorTypes => RegLocatorTypes;

        [PropertyValidator(nameof(Path), Validator = typeof(FieldRequiredValidator), Error = "Directory is required")]
        public string Path
        {
            get => _drLocatorRow[nameof(Path)].ValueAsString();
            set => SetPropertyWithValidaton(val => _drLocatorRow[nameof(Path)].Value = value, value, nameof(Path));
        }

        [PropertyValidator(nameof(Depth), Validator = typeof(NumbersOnlyValidator), Error = "Depth accepts only numeric characters.")]
        public string Depth
        {
            get => _drLocatorRow[nameof(Depth)].ValueAsString();
            set => SetPropertyWithValidaton(val => _drLocatorRow[nameof(Depth)].Value = val, value, nameof(Depth));
        }

        [PropertyValidator(nameof(FileName), Validator = typeof(FieldRequiredValidator), Error = "File Name is required")]
        public string FileName
        {
            get => _signatureRow[nameof(FileName)].ValueAsString();
            set => SetPropertyWithValidaton(val => _signatureRow[nameof(FileName)].Value = val, value, nameof(FileName));
        }

        public string MinVersion
        {
            get => _signatureRow[nameof(MinVersion)].ValueAsString();
            set
            {
                _signatureRow[nameof(MinVersion)].Value = value;
                OnPropertyChanged(nameof(MinVersion));
            }
        }

        public string MaxVersion
        {
            get => _signatureRow[nameof(MaxVersion)].ValueAsString();
            set
            {
                _signatureRow[nameof(MaxVersion)].Value = value;
                OnPropertyChanged(nameof(MaxVersion));
            }
        }

        public int? MinSize
        {
            get => _signatureRow[nameof(MinSize)].Value.ToNullableInt();
            set
            {
                _signatureRow[nameof(MinSize)].Value = value;
                OnPropertyChanged(nameof(MinSize));
            }
        }

        public int? MaxSize
        {
            get => _signatureRow[nameof(MaxSize)].Value.ToNullableInt();
            set
            {
                _signatureRow[nameof(MaxSize)].Value = value;
                OnPropertyChanged(nameof(MaxSize));
            }
        }

        public DateTime MinDate
        {
            // The column holds a packed DOS date-time integer, converted to a DateTime on read and
            // packed back on write.
            get => MsiDatabaseUtils.DosDateTimeToFileTime(_signatureRow[nameof(MinDate)].Value.ToInt());
            set
            {
                _signatureRow[nameof(MinDate)].Value = MsiDatabaseUtils.FileTimeToDosDateTime(value);
                OnPropertyChanged(nameof(MinDate));
            }
        }

        public bool IsMinDateEnabled
        {
            // A null column means the minimum date is unused, so the checkbox state is derived
            // from the column rather than stored separately.
            get => _signatureRow[nameof(MinDate)].Value != null;
            set
            {
                // Disabling clears the column; enabling seeds it with the current UTC time through
                // MinDate so it is packed the same way. Both notifications fire because the date
                // shown depends on the flag.
                if (!value)
                    _signatureRow[nameof(MinDate)].Value = null;
                else
                    MinDate = DateTime.UtcNow;

                OnPropertyChanged(nameof(IsMinDateEnabled));
                OnPropertyChanged(nameof(MinDate));
            }
        }

        public DateTime MaxDate
        {
            get => MsiDatabaseUtils.DosDateTimeToFileTime(_signatureRow[nameof(MaxDate)].Value.ToInt());
            set
            {
                _signatureRow[nameof(MaxDate)].Value = MsiDatabaseUtils.FileTimeToDosDateTime(value);
                OnPropertyChanged(nameof(MaxDate));
            }
        }

        public bool IsMaxDateEnabled
        {
            get => _signatureRow[nameof(MaxDate)].Value != null;
            set
            {
                // Same pattern as IsMinDateEnabled, applied to the MaxDate column.
                if (!value)
                    _signatureRow[nameof(MaxDate)].Value = null;
                else
                    MaxDate = DateTime.UtcNow;

                OnPropertyChanged(nameof(IsMaxDateEnabled));
                OnPropertyChanged(nameof(MaxDate));
            }
        }

        // languages

        public string Languages
        {
            get => _signatureRow[nameof(Languages)].ValueAsString();
            set
            {
                _signatureRow[nameof(Languages)].Value = value;
                OnPropertyChanged(nameof(Languages));
            }
        }

        public MsiDataRow AppSearchRow => Row;

        public MsiDataRow RegLocatorRow => _regLocatorRow;

        public MsiDataRow DrLocatorRow => _drLocatorRow;

        public MsiDataRow SignatureRow => _signatureRow;

        public override void Refresh()
        {
            // Init runs first so the related rows and search kind are up to date before the base
            // refresh.
            Init();
            base.Refresh();
        }

        public void ValidateDirectoryAppSearch()
        {
            foreach (var property in DirectoryAppSearchProperties)
            {
                ValidateProperty(property);
            }
        }

        public void ValidateRegistryAppSearch()
        {
            foreach (var property in RegistryAppSearchProperties)
            {
                ValidateProperty(property);
            }
        }

        public void ValidateFileAppSearch()
        {
            foreach (var property in FileAppSearchProperties)
            {
                ValidateProperty(property);
            }
        }

        public void SetPath(DirectoryTreeNode selectedNode)
        {
            Path = selectedNode.MsiTargetPath;
            // Runs later, when the Path change is committed, so the Directory table is only
            // touched if the edit is actually kept.
            void PreCommit()
            {
                // Creates and registers the Directory table if the database has none, so the
                // lookup below always has a table.
                var directoryTable = MsiDatabaseManager.GetDatabase().FindTable("Directory");
                if (directoryTable == null)
                {
                    directoryTable = MsiDatabaseManager.GetDatabase().CreatePredefinedTable("Directory");
                    MsiDatabaseManager.GetDatabase().AddTable(directoryTable);
                }

                // Only inserts when no row with this Directory key exists; an existing entry is
                // left unchanged.
                var dir = directoryTable.FindRows()
                    .Where("Directory", selectedNode.Directory).GetSingleResult();
                if (dir == null)
                {
                    InsertNewDirectory(directoryTable, selectedNode.Directory, "TARGETDIR", selectedNode.DefaultDir);
                }
            }

            // Keyed by the property name, so the pre-commit step is tied to the Path edit.
            ScheduleCommit(nameof(Path), PreCommit);

        }

        private void Init()
        {
            _appSearchType = DependencyManager.Find<IAppSearchService>().GetAppSearchType(Signature);

            // RegLocator and DrLocator use the Signature_ column, while the Signature table keys
            // on Signature, hence the differing column names.
            _regLocatorRow = GetRowRowForSignature("RegLocator", "Signature_", Signature);
            _drLocatorRow = GetRowRowForSignature("DrLocator", "Signature_", Signature);
            _signatureRow = GetRowRowForSignature("Signature", "Signature", Signature);
        }

        private MsiDataRow GetRowRowForSignature(string tableName, string columnName, string signatureValue)
        {
            // When the table is missing, a predefined one is created here so the lookup can
            // proceed; it is not added to the database in this method.
            var table = MsiDatabaseManager.GetDatabase().FindTable(tableName);
            if (table == null)
            {
                table = MsiDatabaseManager.GetDatabase().CreatePredefinedTable(tableName);
            }

            // With no match, a new row from CreateRow is returned so the property getters always
            // have a row to read; the row is not added to the table here.
            var row = table.FindRows().Where(columnName, signatureValue).GetSingleResult();
            if (row == null)
            {
                row = table.CreateRow();
            }

            return row;
        }

        private class AreAllCapsValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                // Passes when the model's Property is empty, leaving that case to
                // FieldRequiredValidator, or when the value has no lowercase letter. Only
                // lowercase is rejected, so "INSTALLDIR_1" passes and "InstallDir" fails.
                return !((AppSearchModel)sender).Property.IsNotEmpty() || !objectToValidate.SafeToString().Any(char.IsLower);
            }
        }

        private MsiDataRow InsertNewDirectory(MsiDataTable dirTable, string key, string parentDir, string defaultDir)
        {
            var insertedRow = dirTable.CreateRow();
            insertedRow["Directory"].Value = key;
            // Each directory inserted from here is parented to TARGETDIR.
            insertedRow["Directory_Parent"].Value = parentDir;
            // Keys listed in PredefinedDirectoryConfig keep DefaultDir as given; any other key
            // gets a name formatted by DbFileNameUtils with a short name generated against the
            // Directory table's existing rows.
            if (!PredefinedDirectoryConfig.Default.GetDirectoryKeys().Contains(key))
            {
                insertedRow["DefaultDir"].Value = DbFileNameUtils.FormatFileName(defaultDir, new ShortNameGenerator(dirTable, "Directory"));
            }
            else
            {
                insertedRow["DefaultDir"].Value = defaultDir;
            }

            // The row is added to the table and also returned to the caller.
            dirTable.AddRow(insertedRow, null);
            return insertedRow;
        }
    }
}
