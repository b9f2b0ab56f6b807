/*
 * Exposes a TableEditorColumn as a String property of TableEditorRow objects, so component-model
 * data binding can show each row's cells as columns. Reads index the row by the column's current
 * name. IsReadOnly reports false, while SetValue and ResetValue leave the row unchanged. Two
 * descriptors are equal when they wrap the same column instance, and the hash code follows that
 * column.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace SelraTix.Models
{
    public sealed class TableEditorColumnPropertyDescriptor : PropertyDescriptor
    {
        private TableEditorColumn column;

        public TableEditorColumnPropertyDescriptor(TableEditorColumn column)
            : base(column.ColumnName, null)
        {
            this.column = column;
        }

        public override AttributeCollection Attributes
        {
            get
            {
                // For a list-typed property, the base attributes are copied and
                // ListBindableAttribute(false) is added at the end. Since PropertyType is String,
                // the base attributes are returned.
                if (typeof(IList).IsAssignableFrom(this.PropertyType))
                {
                    Attribute[] a = new Attribute[base.Attributes.Count + 1];
                    base.Attributes.CopyTo(a, 0);
                    a[a.Length - 1] = new ListBindableAttribute(false);
                    return new AttributeCollection(a);
                }

                return base.Attributes;
            }
        }

        public override Type ComponentType
        {
            get
            {
                return typeof(TableEditorRow);
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return typeof(String);
            }
        }

        public override bool Equals(object other)
        {
            // Compares the wrapped columns by reference, not by name, so descriptors for two
            // distinct columns with the same name are unequal.
            return other is TableEditorColumnPropertyDescriptor && ((TableEditorColumnPropertyDescriptor)other).column == column;
        }

        public override int GetHashCode()
        {
            return column.GetHashCode();
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override object GetValue(object component)
        {
            // Looks up the cell by the column's name at the time of the read, not by the name
            // given to the base constructor.
            return ((TableEditorRow)component)[column.ColumnName];
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        public override bool IsBrowsable
        {
            get
            {
                return base.IsBrowsable;
            }
        }
    }
}
