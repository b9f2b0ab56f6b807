/*
 * Edits one MSI AppSearch entry together with the RegLocator, DrLocator and Signature rows that
 * share its signature key, exposing their columns as validated, change-notifying properties. On
 * construction and on Refresh, Init asks the app search service for the search kind and resolves
 * each companion row by the current Signature value, creating a missing table or row when none is
 * found. Registry properties read and write regLocatorRow, directory properties drLocatorRow and
 * file properties signatureRow, while Signature and Property live on the AppSearch row itself.
 * Per-kind Validate methods run only the validators relevant to that kind, and SetPath defers
 * adding the chosen directory to the Directory table until a scheduled commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Database.Config;
using SelraTix.Presentation;
using SelraTix.Services;
using SelraTix.Shared;
using PropertyValidator = SelraTix.Presentation.PropertyValidator;

namespace SelraTix.Models
{
    public class AppSearchModel : GenericSmartUIEditorModel
    {
        /// <summary>
        /// Added to the stored RegLocator Type value to mark a 64-bit search; Is64BitType detects
        /// it with a threshold test and the Type getter masks it off.
        /// </summary>
        private const int LocatorType64Bit = 16;

        /// <summary>
        /// The keys serve both as the selectable type ids and as bit masks in the Type getter,
        /// which tries them from highest to lowest.
        /// </summary>
        private static readonly IDictionary<int, string> RegLocatorTypes =
            new SafeKeyAccessDictionary<int, string> {[0] = "Directory",
                [1] = "File Name",
                [2] = "Registry Value"};

        /// <summary>
        /// Each list names the properties checked by the matching Validate method, so a search of
        /// one kind is not failed by required fields that belong to another kind.
        /// </summary>
        private static readonly IReadOnlyCollection<string> DirectoryAppSearchProperties =
            new List<string> {"Path", "Depth", "Property"}.AsReadOnly();

        private static readonly IReadOnlyCollection<string> RegistryAppSearchProperties =
            new List<string> {"Root", "Key", "Type", "Property"}.AsReadOnly();

        private static readonly IReadOnlyCollection<string> FileAppSearchProperties =
            new List<string> {"FileName", "Path", "Property"}.AsReadOnly();

        private AppSearchType appSearchType;
        /// <summary>
        /// Resolved from Signature in Init; each is either the existing matching row or a newly
        /// created one, and none is looked up again until Init runs again.
        /// </summary>
        private MsiDataRow drLocatorRow;

        private MsiDataRow regLocatorRow;
        private MsiDataRow signatureRow;

        /// <summary>
        /// Init reads Signature through Row, so it can only run after the base constructor has
        /// received the row.
        /// </summary>
        public AppSearchModel(MsiDataRow row) : base(row)
        {
            Init();
        }

        private void Init()
        {
            // The search kind comes from the service keyed by Signature, not from which companion
            // rows happen to exist.
            appSearchType = DependencyManager.Find<IAppSearchService>().GetAppSearchType(Signature);
            regLocatorRow = GetRowRowForSignature("RegLocator", "Signature_", Signature);
            drLocatorRow = GetRowRowForSignature("DrLocator", "Signature_", Signature);
            // The Signature table keys its rows by a column named Signature, while both locator
            // tables use Signature_.
            signatureRow = GetRowRowForSignature("Signature", "Signature", Signature);
        }

        public override void Refresh()
        {
            // Init runs first, so the type and the three companion rows reflect the current
            // Signature before the base refresh.
            Init();
            base.Refresh();
        }

        /// <summary>
        /// Runs ValidateProperty for the directory search fields only; the registry and file
        /// variants below do the same over their own lists.
        /// </summary>
        public void ValidateDirectoryAppSearch()
        {
            foreach (var prop in DirectoryAppSearchProperties)
            {
                ValidateProperty(prop);
            }
        }

        public void ValidateRegistryAppSearch()
        {
            foreach (var prop in RegistryAppSearchProperties)
            {
                ValidateProperty(prop);
            }
        }

        public void ValidateFileAppSearch()
        {
            foreach (var prop in FileAppSearchProperties)
            {
                ValidateProperty(prop);
            }
        }

        /// <summary>
        /// Finds the table or creates a predefined one when it is absent, then returns the single
        /// row whose column equals the signature value, or a new row from that table if there is
        /// none.
        /// </summary>
        private MsiDataRow GetRowRowForSignature(string tableName, string columnName, string signatureValue)
        {
            var signatureTable = MsiDatabaseManager.GetDatabase().FindTable(tableName);

            if (signatureTable == null)
            {
                signatureTable = MsiDatabaseManager.GetDatabase().CreatePredefinedTable(tableName);
            }

            // A null from GetSingleResult falls through to CreateRow, so callers always receive a
            // row and property getters never have to check for null.
            var row = signatureTable.FindRows().Where(columnName, signatureValue).GetSingleResult()
                      ?? signatureTable.CreateRow();

            return row;
        }

        public string Signature
        {
            get => Row["Signature_"].ValueAsString();
            // Writing Signature only changes the AppSearch row; the companion rows and search kind
            // stay bound to the old value until Refresh runs Init again.
            set
            {
                Row["Signature_"].Value = value;
                OnPropertyChanged(nameof(Signature));
            }
        }

        [PropertyValidator(nameof(Property), Validator = typeof(AreAllCapsValidator),
            Error = "Property name must contain only capital letters")]
        [PropertyValidator(nameof(Property), Validator = typeof(FieldRequiredValidator), Error = "Property is required")]
        public string Property
        {
            get => Row["Property"].ValueAsString();
            set => SetPropertyWithValidaton(val => { Row["Property"].Value = val; }, value, nameof(Property));
        }

        /// <summary>
        /// Passes when the model's current Property is empty, leaving emptiness to
        /// FieldRequiredValidator, or when the value holds no lowercase letter, so "MY_PROP1"
        /// passes and "MyProp" fails.
        /// </summary>
        private class AreAllCapsValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                return !((AppSearchModel) sender).Property.IsNotEmpty() ||
                       !objectToValidate.SafeToString().Any(char.IsLower);
            }
        }

        public AppSearchType AppSearchType => appSearchType;

        #region RegLocator

        [PropertyValidator(nameof(Root), Validator = typeof(FieldRequiredValidator), Error = "Root is required")]
        public int? Root
        {
            get => regLocatorRow["Root"].Value.ToNullableInt();
            set => SetPropertyWithValidaton(val => { regLocatorRow["Root"].Value = value; }, value, nameof(Root));
        }

        [PropertyValidator(nameof(Key), Validator = typeof(FieldRequiredValidator), Error = "Key is required")]
        public string Key
        {
            get => regLocatorRow["Key"].ValueAsString();
            set => SetPropertyWithValidaton(val => { regLocatorRow["Key"].Value = value; }, value, nameof(Key));
        }

        public string Name
        {
            get => regLocatorRow["Name"].ValueAsString();
            set
            {
                regLocatorRow["Name"].Value = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        [PropertyValidator(nameof(Type), Validator = typeof(FieldRequiredValidator), Error = "Type is required")]
        public int? Type
        {
            get
            {
                // The stored value may carry the 64-bit flag, so the base type is found by
                // masking: 18 gives 18 & 2 = 2 and returns 2; 17 fails on 2, then 17 & 1 = 1
                // returns 1; 16 fails on 2 and 1 and matches 0.
                var type = regLocatorRow["Type"].Value.ToNullableInt();

                foreach (var registryType in RegLocatorTypes.Keys.OrderByDescending(x => x))
                {
                    var pureType = type & registryType;

                    if (pureType == registryType)
                        return registryType;
                }

                // Reached when the stored value is null, because null & key is null and never
                // equals a key, including 0.
                return null;
            }
            set
            {
                SetPropertyWithValidaton(val =>
                {
                    var newType = value;

                    // Keeps the existing 64-bit flag: with 16 stored, setting Type to 1 writes 17;
                    // a null value stays null after the addition.
                    if (Is64BitType)
                        newType += LocatorType64Bit;

                    regLocatorRow["Type"].Value = newType;
                }, value, nameof(Type));
            }
        }

        public bool Is64BitType
        {
            // Any stored value of 16 or more counts as 64-bit, which holds because the plain types
            // only go up to 2.
            get => regLocatorRow["Type"].Value.ToInt() >= LocatorType64Bit;
            set
            {
                // Adds or subtracts the flag from the stored number, e.g. 2 becomes 18 when set to
                // true and 18 becomes 2 when set to false.
                var type = regLocatorRow["Type"].Value.ToInt();
                if (value)
                    type += LocatorType64Bit;
                else
                    type -= LocatorType64Bit;

                regLocatorRow["Type"].Value = type;
            }
        }

        /// <summary>
        /// The same dictionary the Type getter masks against; apart from null, its keys are the
        /// only values Type can return.
        /// </summary>
        public IDictionary<int, string> AllRegLocatorTypes => RegLocatorTypes;

        #endregion

        #region DrLocator

        [PropertyValidator(nameof(Path), Validator = typeof(FieldRequiredValidator), Error = "Directory is required")]
        public string Path
        {
            get => drLocatorRow["Path"].ValueAsString();
            set => SetPropertyWithValidaton(val => { drLocatorRow["Path"].Value = value; }, value, nameof(Path));
        }

        /// <summary>
        /// Stores the node's MSI target path right away, while adding the node's directory to the
        /// Directory table is deferred to the commit registered under the Path key.
        /// </summary>
        public void SetPath(DirectoryTreeNode selectedNode)
        {
            Path = selectedNode.MsiTargetPath;

            // Runs when the commit scheduled below fires, not at the time SetPath is called.
            void ScheduledCommit()
            {
                var dirTable = MsiDatabaseManager.GetDatabase().FindTable("Directory");
                if (dirTable == null)
                {
                    dirTable = MsiDatabaseManager.GetDatabase().CreatePredefinedTable("Directory");
                    // The created table is also added to the database so the directory row
                    // inserted below is stored with it.
                    MsiDatabaseManager.GetDatabase().AddTable(dirTable);
                }

                // A directory already present under the node's key is left untouched; otherwise a
                // new one is inserted with TARGETDIR as its parent.
                if (dirTable.FindRows().Where("Directory", selectedNode.Directory).GetSingleResult() == null)
                    InsertNewDirectory(dirTable, selectedNode.Directory,
                        "TARGETDIR", selectedNode.DefaultDir);
            }

            ScheduleCommit(nameof(Path), ScheduledCommit);
        }

        private MsiDataRow InsertNewDirectory(MsiDataTable dirTable, string key, string parentDir, string defaultDir)
        {
            var dir = dirTable.CreateRow();
            dir["Directory"].Value = key;
            dir["Directory_Parent"].Value = parentDir;
            // Predefined directory keys keep their DefaultDir as given; any other key has it
            // formatted through FormatFileName with a short-name generator built on the Directory
            // table and its Directory column.
            if (!PredefinedDirectoryConfig.Default.GetDirectoryKeys().Contains(key))
            {
                dir["DefaultDir"].Value = DbFileNameUtils.FormatFileName(defaultDir,
                    new ShortNameGenerator(dirTable, "Directory"));
            }
            else
            {
                dir["DefaultDir"].Value = defaultDir;
            }

            dirTable.AddRow(dir);
            return dir;
        }

        /// <summary>
        /// Kept as a string so that non-numeric input can reach NumbersOnlyValidator and be
        /// reported rather than rejected on conversion.
        /// </summary>
        [PropertyValidator(nameof(Depth), Validator = typeof(NumbersOnlyValidator),
            Error = "Depth accepts only numeric character.")]
        public string Depth
        {
            get => drLocatorRow["Depth"].ValueAsString();
            set => SetPropertyWithValidaton(val => { drLocatorRow["Depth"].Value = value; }, value, nameof(Depth));
        }

        #endregion

        #region Signature

        [PropertyValidator(nameof(FileName), Validator = typeof(FieldRequiredValidator),
            Error = "File Name is required")]
        public string FileName
        {
            get => signatureRow["FileName"].ValueAsString();
            set => SetPropertyWithValidaton(val => { signatureRow["FileName"].Value = value; }, value, nameof(FileName));
        }

        public int? MinVersion
        {
            get => signatureRow["MinVersion"].Value.ToNullableInt();
            set
            {
                signatureRow["MinVersion"].Value = value;
                OnPropertyChanged(nameof(MinVersion));
            }
        }

        public int? MaxVersion
        {
            get => signatureRow["MaxVersion"].Value.ToNullableInt();
            set
            {
                signatureRow["MaxVersion"].Value = value;
                OnPropertyChanged(nameof(MaxVersion));
            }
        }

        public int? MinSize
        {
            get => signatureRow["MinSize"].Value.ToNullableInt();
            set
            {
                signatureRow["MinSize"].Value = value;
                OnPropertyChanged(nameof(MinSize));
            }
        }

        public int? MaxSize
        {
            get => signatureRow["MaxSize"].Value.ToNullableInt();
            set
            {
                signatureRow["MaxSize"].Value = value;
                OnPropertyChanged(nameof(MaxSize));
            }
        }

        /// <summary>
        /// The column stores an integer in DOS date-time form; the getter and setter convert
        /// between it and DateTime.
        /// </summary>
        public DateTime MinDate
        {
            get => MsiDatabaseUtils
                .DosDateTimeToFileTime(signatureRow["MinDate"].Value.ToInt());
            set
            {
                signatureRow["MinDate"].Value = MsiDatabaseUtils
                    .FileTimeToDosDateTime(value);
                OnPropertyChanged(nameof(MinDate));
            }
        }

        public bool IsMinDateEnabled
        {
            // A null column means no lower date bound; the checkbox state is derived from the
            // column rather than from a separate field.
            get => signatureRow["MinDate"].Value != null;
            set
            {
                if (!value)
                {
                    signatureRow["MinDate"].Value = null;
                }
                else
                {
                    // Enabling the bound writes the current UTC time through MinDate, so the
                    // column always holds a valid DOS date-time once enabled.
                    MinDate = DateTime.UtcNow;
                }

                // Both notifications are raised because toggling changes the column that MinDate's
                // displayed value is read from.
                OnPropertyChanged(nameof(IsMinDateEnabled));
                OnPropertyChanged(nameof(MinDate));
            }
        }

        public DateTime MaxDate
        {
            get => MsiDatabaseUtils
                .DosDateTimeToFileTime(signatureRow["MaxDate"].Value.ToInt());
            set
            {
                signatureRow["MaxDate"].Value = MsiDatabaseUtils
                    .FileTimeToDosDateTime(value);
                OnPropertyChanged(nameof(MaxDate));
            }
        }

        /// <summary>
        /// Works like IsMinDateEnabled but against the MaxDate column.
        /// </summary>
        public bool IsMaxDateEnabled
        {
            get => signatureRow["MaxDate"].Value != null;
            set
            {
                if (!value)
                {
                    signatureRow["MaxDate"].Value = null;
                }
                else
                {
                    MaxDate = DateTime.UtcNow;
                }

                OnPropertyChanged(nameof(IsMaxDateEnabled));
                OnPropertyChanged(nameof(MaxDate));
            }
        }

        public string Languages
        {
            get => signatureRow["Languages"].ValueAsString();
            set
            {
                signatureRow["Languages"].Value = value;
                OnPropertyChanged(nameof(Languages));
            }
        }

        #endregion

        /// <summary>
        /// Expose the underlying rows, including any companion row that was newly created in Init.
        /// </summary>
        public MsiDataRow AppSearchRow => Row;
        public MsiDataRow RegLocatorRow => regLocatorRow;
        public MsiDataRow DrLocatorRow => drLocatorRow;
        public MsiDataRow SignatureRow => signatureRow;
    }
}
