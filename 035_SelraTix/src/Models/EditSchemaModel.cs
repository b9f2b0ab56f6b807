/*
 * Wraps an MsiDataTable for a schema editing form. It holds a working copy of the table's name and
 * a list of column models. TableName edits pass through SetPropertyWithValidaton and are checked
 * by the two PropertyValidator attributes: a required-field check and a uniqueness check against
 * the open database. The underlying table is renamed only when CommitChanges is called.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;

namespace SelraTix.Models
{
    public class EditSchemaModel : NotifyDataErrorInfoSupport
    {
        /// <summary>
        /// When true, UniqueTableNameOnAddValidator accepts any name without querying the database.
        /// </summary>
        private readonly bool _isEditMode;
        private readonly MsiDataTable _underlyingTable;
        private readonly ObservableList<EditSchemaColumnModel> _columns;
        private string _tableName;

        public EditSchemaModel(MsiDataTable underlyingTable, bool isEditMode = false)
        {
            _isEditMode = isEditMode;
            _underlyingTable = underlyingTable;
            // Starts empty; the constructor does not fill it from the underlying table's columns.
            this._columns = new ObservableList<EditSchemaColumnModel>();
            this._tableName = underlyingTable.TableName;
        }

        [PropertyValidator(nameof(TableName), Validator = typeof(FieldRequiredValidator), Error = "Table Name is required.", UpdateSourceOnError = true)]
        [PropertyValidator(nameof(TableName), Validator = typeof(UniqueTableNameOnAddValidator), Error = "Table already exists.", UpdateSourceOnError = true)]
        public string TableName
        {
            get
            {
                return this._tableName;
            }
            set
            {
                SetPropertyWithValidaton((val) => { _tableName = val; }, value, nameof(TableName));
            }
        }

        public ObservableList<EditSchemaColumnModel> Columns
        {
            get
            {
                return _columns;
            }
        }

        public MsiDataTable UnderlyingTable
        {
            get
            {
                return _underlyingTable;
            }
        }

        /// <summary>
        /// Copies only the edited name onto the table; the entries in Columns are not written back
        /// here.
        /// </summary>
        public void CommitChanges()
        {
            _underlyingTable.TableName = this._tableName;
        }

        class UniqueTableNameOnAddValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object tableName)
            {
                var editSchemaModel = (EditSchemaModel)sender;
                // Passes in edit mode. Otherwise it fails when the database already has a table by
                // this name: adding "Foo" fails if FindTable("Foo") returns a table.
                return editSchemaModel._isEditMode || MsiDatabaseManager.GetDatabase().FindTable(tableName.SafeToString()) == null;
            }
        }
    }
}
