using SelraTix.Database;
using SelraTix.Models;
using SelraTix.Presentation;

namespace SelraTix.UI.Property
{
    /// <summary>
    /// Edits one Property table row; IsVisible is the editor's text filter.
    /// </summary>
    public class PropertyEditorModel : GenericSmartUIEditorModel
    {
        private bool _isVisible = true;

        public PropertyEditorModel(MsiDataRow row) : base(row)
        {
        }

        [PropertyValidator(nameof(Property), Validator = typeof(FieldRequiredValidator), Error = "Property is required.")]
        public string Property
        {
            get => Row["Property"].ValueAsString();
            set => SetPropertyWithValidaton(val => Row["Property"].Value = val, value);
        }

        [PropertyValidator(nameof(Value), Validator = typeof(FieldRequiredValidator), Error = "Value is required.")]
        public string Value
        {
            get => Row["Value"].ValueAsString();
            set => SetPropertyWithValidaton(val => Row["Value"].Value = val, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }
    }
}
