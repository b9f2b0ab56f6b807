/*
 * Describes one column of a TableEditorTable in the table editor: its name, display width, sort
 * direction, data type, size, and flags such as primary key, required, localizable, temporary and
 * read-only. Every property except Table is settable and goes through SetProperty, so bound views
 * are notified of changes. The owning table is fixed when the column is created. No setter checks
 * its value or ties the flags to one another.
 */
using SelraTix.Presentation;

using System;

namespace SelraTix.Models
{
    public class TableEditorColumn : NotifyPropertyChangedSupport
    {
        private string columnName;
        /// <summary>
        /// Nullable, so a column can be left without an explicit width.
        /// </summary>
        private Double? width;
        private SortDirection sortDirection;
        private TableEditorTable table;
        private Type dataType;
        private Boolean isPrimaryKey;
        private Boolean isRequired;
        private Boolean isLocalizable;
        private Boolean isTemporary;
        private Int32 size;
        private Boolean isReadOnly;

        /// <summary>
        /// Only the owner table and the name are set. DataType stays null, Size stays 0,
        /// SortDirection keeps its default value and every flag stays false until assigned.
        /// </summary>
        public TableEditorColumn(TableEditorTable table, String columnName)
        {
            this.table = table;
            this.columnName = columnName;
        }

        /// <summary>
        /// A TableEditorColumnPropertyDescriptor keeps the name this column had when the descriptor
        /// was built, but it reads rows by the current ColumnName. After a rename, the two names
        /// differ.
        /// </summary>
        public String ColumnName
        {
            get
            {
                return this.columnName;
            }
            set
            {
                SetProperty(ref this.columnName, value, nameof(this.ColumnName));
            }
        }

        public Double? Width
        {
            get
            {
                return this.width;
            }
            set
            {
                SetProperty(ref this.width, value, nameof(this.Width));
            }
        }

        public SortDirection SortDirection
        {
            get
            {
                return this.sortDirection;
            }
            set
            {
                SetProperty(ref this.sortDirection, value, nameof(this.SortDirection));
            }
        }

        /// <summary>
        /// Has no setter, so a column cannot be moved to another table.
        /// </summary>
        public TableEditorTable Table
        {
            get
            {
                return this.table;
            }
        }

        public Type DataType
        {
            get
            {
                return this.dataType;
            }
            set
            {
                SetProperty(ref this.dataType, value, nameof(this.DataType));
            }
        }

        public Boolean IsPrimaryKey
        {
            get
            {
                return this.isPrimaryKey;
            }
            set
            {
                SetProperty(ref this.isPrimaryKey, value, nameof(this.IsPrimaryKey));
            }
        }

        public Boolean IsRequired
        {
            get
            {
                return this.isRequired;
            }
            set
            {
                SetProperty(ref this.isRequired, value, nameof(this.IsRequired));
            }
        }

        public Boolean IsLocalizable
        {
            get
            {
                return this.isLocalizable;
            }
            set
            {
                SetProperty(ref this.isLocalizable, value, nameof(this.IsLocalizable));
            }
        }

        public Boolean IsTemporary
        {
            get
            {
                return this.isTemporary;
            }
            set
            {
                SetProperty(ref this.isTemporary, value, nameof(this.IsTemporary));
            }
        }

        /// <summary>
        /// A plain integer with no range check; it starts at zero.
        /// </summary>
        public Int32 Size
        {
            get
            {
                return this.size;
            }
            set
            {
                SetProperty(ref this.size, value, nameof(this.Size));
            }
        }

        public Boolean IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
            set
            {
                SetProperty(ref this.isReadOnly, value, nameof(this.IsReadOnly));
            }
        }
    }
}
