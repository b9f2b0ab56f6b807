/*
 * Edits one ODBC data source row and keeps a matching Component row in step. DoRefresh copies the
 * row's cells into private fields, which the properties then edit; the commit methods, reached
 * through the three commands, schedule writes back to the row and to the Component table. For a
 * row not yet added to its table, setting Name derives the Component and DataSource keys. The
 * 64-bit flag lives in the component's Attributes bits, not in the data source row.
 */
using SelraTix.Commons;
using SelraTix.Config;
using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Presentation;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace SelraTix.UI.ODBC
{
    internal class ODBCDataSourceEditorModel : GenericSmartUIEditorModel
    {
        /// <summary>
        /// Working copies of the row's cells, filled by DoRefresh and written back by the commit
        /// methods.
        /// </summary>
        private string _dataSource;
        private string _componentFk;
        private string _name;
        private string _driverDescription;
        private string _registration;
        private bool _is64Bit;
        /// <summary>
        /// DoRefresh runs first, so every field, including the 64-bit flag looked up in Component,
        /// holds the row's values before any command can commit them.
        /// </summary>
        public ODBCDataSourceEditorModel(MsiDataRow row) : base(row)
        {
            DoRefresh();
            CommitNameChangeCommand = new CommandDelegate(CommitNameChange);
            CommitComponentFkChangeCommand = new CommandDelegate(CommitComponentChangeFk);
            CommitIs64BitChangeCommand = new CommandDelegate(CommitIs64BitChange);
        }
        public ICommand CommitNameChangeCommand { get; }
        public ICommand CommitComponentFkChangeCommand { get; }
        public ICommand CommitIs64BitChangeCommand { get; }
        public string DataSource
        {
            get
            {
                return _dataSource;
            }
            set
            {
                SetPropertyWithValidaton(ref _dataSource, value);
            }
        }
        [PropertyValidator(nameof(Name), Validator = typeof(FieldRequiredValidator), Error = "Name is required")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetPropertyWithValidaton(ref _name, value);
                // Keys are derived only for a valid name on a row not yet in its table; renaming
                // an existing row leaves ComponentFk and DataSource as they are.
                if (GetErrors(nameof(Name)).IsNotEmpty() || Row.AddedToTable)
                {
                    return;
                }
                // The Component table is created when absent, so the key generation has a table to
                // check against.
                MsiDataTable componentTable = MsiDatabaseManager.GetDatabase().FindTable("Component") ?? MsiDatabaseManager.GetDatabase().CreatePredefinedTable("Component");
                // For the name Driver, GenerateUniqueKey is asked for a Component key from Driver
                // and _C, checked against the Component table, and a DataSource key from Driver
                // and _ODBC, checked against this row's table.
                ComponentFk = MsiDatabaseUtils.GenerateUniqueKey(componentTable, "Component", _name, "_C");
                DataSource = MsiDatabaseUtils.GenerateUniqueKey(Row.Table, "DataSource", _name, "_ODBC");
            }
        }
        [PropertyValidator(nameof(ComponentFk), Validator = typeof(FieldRequiredValidator), Error = "Component is required")]
        public string ComponentFk
        {
            get
            {
                return _componentFk;
            }
            set
            {
                SetPropertyWithValidaton(ref _componentFk, value);
            }
        }
        [PropertyValidator(nameof(DriverDescription), Validator = typeof(FieldRequiredValidator), Error = "Driver description is required")]
        public string DriverDescription
        {
            get
            {
                return _driverDescription;
            }
            set
            {
                SetPropertyWithValidaton(ref _driverDescription, value);
            }
        }
        [PropertyValidator(nameof(Registration), Validator = typeof(FieldRequiredValidator), Error = "Registration is required.")]
        public string Registration
        {
            get
            {
                return _registration;
            }
            set
            {
                SetPropertyWithValidaton(ref _registration, value);
            }
        }
        public bool Is64Bit
        {
            get
            {
                return _is64Bit;
            }
            set
            {
                SetPropertyWithValidaton(ref _is64Bit, value);
                // Commits at once. CommitIs64BitChange does nothing for a new row;
                // CommitComponentChangeFk applies that row's flag when it creates the component.
                CommitIs64BitChange();
            }
        }
        public string RegistrationDisplayValue
        {
            get
            {
                // Registration 0 maps to Per machine and 1 to Per user; a lookup result that is
                // empty is shown as ERROR.
                string Result = RegistrationTypeDictionary[Registration];
                if (Result.IsNotEmpty())
                {
                    return Result;
                }
                return "ERROR";
            }
        }
        public IDictionary<string, string> RegistrationTypes
        {
            get
            {
                return RegistrationTypeDictionary;
            }
        }
        public override void Refresh()
        {
            DoRefresh();
            base.Refresh();
        }
        /// <summary>
        /// Points the editor at another row and reloads every field from it.
        /// </summary>
        public void Replace(MsiDataRow row)
        {
            Row = row;
            Refresh();
        }
        private void DoRefresh()
        {
            _name = Row["Description"].ValueAsString();
            _dataSource = Row["DataSource"].ValueAsString();
            _componentFk = Row["Component_"].ValueAsString();
            _driverDescription = Row["DriverDescription"].ValueAsString();
            _registration = Row["Registration"].ValueAsString();
            _is64Bit = ReadIs64BitComponentValue();
        }
        /// <summary>
        /// Looks up the component named by _componentFk and reads its Attributes; returns false
        /// when the Component table, the key or the component row is missing.
        /// </summary>
        private bool ReadIs64BitComponentValue()
        {
            MsiDataTable msiComponentTable = MsiDatabaseManager.GetDatabase().FindTable("Component");
            if (msiComponentTable != null && _componentFk != null)
            {
                MsiDataRow componentRow = msiComponentTable.FindRows().Where("Component", _componentFk).GetSingleResult();
                if (componentRow != null)
                {
                    // Attributes may be empty, so it is read as a nullable int before the Group3
                    // lookup.
                    int? installAttributesValue = componentRow["Attributes"].Value.ToNullableInt();
                    var installAttribute = DependencyManager.Find<CellValueLookupConfig>().FindSingleAttributeForGroupAndValue("Group3", installAttributesValue, "Component", "Attributes");
                    // 64-bit only when the Group3 attribute found for the component's Attributes
                    // equals Is64Bit (256).
                    return installAttribute != null && installAttribute.Value == (int)MsiComponentAttributes.Is64Bit;
                }
            }
            return false;
        }
        /// <summary>
        /// Description is scheduled first, then the component link, which may insert a Component
        /// row whose KeyPath is the DataSource, then DataSource itself. An invalid Name stops all
        /// three.
        /// </summary>
        private void CommitNameChange()
        {
            ValidateProperty(nameof(Name));
            if (GetErrors(nameof(Name)).IsNotEmpty())
            {
                return;
            }
            ScheduleCommit("Description", _name);
            CommitComponentChangeFk();
            ScheduleCommit("DataSource", _dataSource);
        }
        private void CommitComponentChangeFk()
        {
            ValidateProperty(nameof(ComponentFk));
            if (GetErrors(nameof(ComponentFk)).IsNotEmpty())
            {
                return;
            }
            // The delegate sets Component_ and, when no component with that key exists, inserts
            // one flagged as an ODBC data source, adding the 64-bit bit when Is64Bit is set. With
            // an empty key it only writes Component_ and creates nothing.
            ScheduleCommit(nameof(ComponentFk), delegate
            {
                Row["Component_"].Value = _componentFk;
                if (_componentFk.IsNotEmpty())
                {
                    // A missing Component table also yields a null row here, so a new component is
                    // inserted in that case too.
                    MsiDataRow componentRow = MsiDatabaseManager.GetDatabase().FindTable("Component")?.FindRows().Where("Component", ComponentFk).GetSingleResult();
                    if (componentRow == null)
                    {
                        componentRow = MsiDatabaseUtils.InsertNewComponent(_componentFk);
                        if (_is64Bit)
                        {
                            // 288 is ODBCDataSource (32) plus the 256 64-bit bit.
                            componentRow["Attributes"].Value = (int)(MsiComponentAttributes.ODBCDataSource | MsiComponentAttributes.Is64Bit);
                        }
                        else
                        {
                            componentRow["Attributes"].Value = (int)MsiComponentAttributes.ODBCDataSource;
                        }
                        // KeyPath points the new component at the data source key when there is
                        // one.
                        if (_dataSource != null)
                        {
                            componentRow["KeyPath"].Value = DataSource;
                        }
                    }
                }
            });
        }
        private void CommitIs64BitChange()
        {
            // For a row not yet in its table, CommitComponentChangeFk applies the flag instead,
            // when it inserts the component.
            if (!Row.AddedToTable)
            {
                return;
            }
            ScheduleCommit(nameof(Is64Bit), delegate
            {
                MsiDataTable msiComponentTable = MsiDatabaseManager.GetDatabase().FindTable("Component");
                if (msiComponentTable != null && ComponentFk != null)
                {
                    MsiDataRow componentRow = msiComponentTable.FindRows().Where("Component", ComponentFk).GetSingleResult();
                    if (componentRow != null)
                    {
                        // Only the 64-bit bit changes: Attributes 32 becomes 288 in this branch,
                        // 288 becomes 32 in the else branch, and other bits stay as they are.
                        if (_is64Bit)
                        {
                            componentRow["Attributes"].Value = componentRow["Attributes"].Value.ToInt() | (int)MsiComponentAttributes.Is64Bit;
                        }
                        else
                        {
                            componentRow["Attributes"].Value = componentRow["Attributes"].Value.ToInt() & ~(int)MsiComponentAttributes.Is64Bit;
                        }
                    }
                }
            });
        }
        /// <summary>
        /// Static and shared by every instance; the keys are stored Registration values and the
        /// values are the text shown for them.
        /// </summary>
        private static readonly IDictionary<string, string> RegistrationTypeDictionary = new SafeKeyAccessDictionary<string, string>
        {
            ["0"] = "Per machine",
            ["1"] = "Per user"
        };
    }
}
