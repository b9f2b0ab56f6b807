using System.Collections;
using System.ComponentModel;
using System.Windows.Input;

using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    /// <summary>
    /// Cell editor for a grid of plain items (not database cells): it edits the item's property
    /// named by the column's binding path and writes the value back when the edit finishes.
    /// </summary>
    public class DefaultDataGridCECViewModel : NotifyPropertyChangedSupport, IDataGridCECViewModel
    {
        private readonly PropertyDescriptor _property;
        private object _value;

        public DefaultDataGridCECViewModel(object item, string propertyPath)
        {
            Item = item;
            _property = TypeDescriptor.GetProperties(item)[propertyPath];
            _value = _property?.GetValue(item);

            FinishEditingCommand = new CommandDelegate(FinishEditing);
            CancelEditingCommand = new CommandDelegate(CancelEditing);
        }

        public object Item { get; }

        public object Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        public ICommand FinishEditingCommand { get; }

        public ICommand CancelEditingCommand { get; }

        public virtual void FinishEditing()
        {
            if (_property != null && !_property.IsReadOnly)
            {
                _property.SetValue(Item, _value);
            }
        }

        public virtual void CancelEditing()
        {
            _value = _property?.GetValue(Item);
        }
    }

    /// <summary>
    /// The combo box variant: the choices are the item's property named by the items-source path.
    /// </summary>
    public class DataGridComboBoxCECViewModel : DefaultDataGridCECViewModel
    {
        public DataGridComboBoxCECViewModel(object item, string propertyPath, string itemsSourcePath)
            : base(item, propertyPath)
        {
            Items = TypeDescriptor.GetProperties(item)[itemsSourcePath]?.GetValue(item) as IEnumerable;
        }

        public IEnumerable Items { get; }
    }
}
