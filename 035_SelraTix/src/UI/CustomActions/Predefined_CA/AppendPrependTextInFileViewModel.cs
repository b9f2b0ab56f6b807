using System.Windows.Input;
using SelraTix.Presentation;

namespace SelraTix.UI.CustomActions.Predefined_CA
{
    /// <summary>
    /// One line of the append/prepend text action, as edited in its window.
    /// </summary>
    public class AppendPrependTextInFileWindowModel : NotifyDataErrorInfoSupport
    {
        private string _line;

        public AppendPrependTextInFileWindowModel(string line)
        {
            _line = line;
        }

        [PropertyValidator(nameof(Line), Validator = typeof(FieldRequiredValidator), Error = "Line is required.", UpdateSourceOnError = true)]
        public string Line
        {
            get => _line;
            set => SetPropertyWithValidaton(ref _line, value);
        }
    }

    /// <summary>
    /// The window adding or editing one line (its confirm button says ButtonText); Confirmed tells
    /// whether it was confirmed with a valid line.
    /// </summary>
    public class AppendPrependTextInFileViewModel : WindowViewModel
    {
        public AppendPrependTextInFileViewModel(AppendPrependTextInFileWindowModel model, string buttonText)
        {
            SelectedModel = model;
            ButtonText = buttonText;
            ConfirmCommand = new CommandDelegate(Confirm);
            CancelCommand = new CommandDelegate(CloseWindow);
        }

        public AppendPrependTextInFileWindowModel SelectedModel { get; }

        public string ButtonText { get; }

        public bool Confirmed { get; private set; }

        public ICommand ConfirmCommand { get; }

        public ICommand CancelCommand { get; }

        private void Confirm()
        {
            SelectedModel.Validate();
            if (SelectedModel.HasErrors)
            {
                return;
            }

            Confirmed = true;
            CloseWindow();
        }
    }
}
