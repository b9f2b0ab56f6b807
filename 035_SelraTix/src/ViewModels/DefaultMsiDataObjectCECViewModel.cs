using System.Windows.Input;

using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    /// <summary>
    /// The plain cell editor: Value starts as the cell's value and is written to the cell when the
    /// edit finishes. A changed value goes through the cascade update, which also updates the rows
    /// that reference the cell (confirmed by the user), unless SuppressCascadeUpdate is set.
    /// </summary>
    public class DefaultMsiDataObjectCECViewModel : NotifyPropertyChangedSupport, IDataGridCECViewModel, ICECViewModel
    {
        private object _value;

        public DefaultMsiDataObjectCECViewModel(MsiDataObject dataObject)
        {
            DataObject = dataObject;
            _value = dataObject.Value;

            FinishEditingCommand = new CommandDelegate(FinishEditing);
            CancelEditingCommand = new CommandDelegate(CancelEditing);
            SearchRequestedCommand = new CommandDelegate<object>(text => DependencyManager.Find<FindAndReplaceViewModel>()?.ShowFind(text.SafeToString()));
        }

        public MsiDataObject DataObject { get; }

        public virtual object Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        public bool SuppressCascadeUpdate { get; set; }

        public ICommand FinishEditingCommand { get; }

        public ICommand CancelEditingCommand { get; }

        public ICommand SearchRequestedCommand { get; }

        public virtual void FinishEditing()
        {
            // Compared as text, since the editors hand back text for number columns.
            if (Value.SafeToString().Equals(DataObject.ValueAsString()))
            {
                return;
            }

            if (SuppressCascadeUpdate)
            {
                DataObject.Value = Value;
            }
            else
            {
                _ = DependencyManager.Find<CascadeActionViewModel>().UpdateAsync(DataObject, Value);
            }
        }

        public virtual void CancelEditing()
        {
            _value = DataObject.Value;
        }
    }
}
