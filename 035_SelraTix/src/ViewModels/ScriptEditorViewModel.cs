using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using ICSharpCode.AvalonEdit.Highlighting;

using SelraTix.Presentation;

namespace SelraTix.ViewModels
{
    /// <summary>
    /// The script editor window (VBScript, JavaScript, PowerShell, registry or INI text): the text,
    /// the languages offered and the one whose highlighting is used. The caller reads Text back
    /// when IsConfirmed.
    /// </summary>
    public class ScriptEditorViewModel : WindowViewModel
    {
        private string _text;
        private string _language;
        private IReadOnlyList<string> _supportedLanguages = new List<string>();

        public ScriptEditorViewModel()
        {
            WindowTitle = "Script Editor";
            ConfirmCommand = new CommandDelegate(Confirm);
            CancelCommand = new CommandDelegate(CloseWindow);
        }

        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        public IReadOnlyList<string> SupportedLanguages => _supportedLanguages;

        /// <summary>
        /// Name of the highlighting definition (as registered with the highlighting manager).
        /// </summary>
        public string Language
        {
            get => _language;
            set
            {
                SetProperty(ref _language, value);
                OnPropertyChanged(nameof(Highlighting));
            }
        }

        /// <summary>
        /// Null when no definition of that name is registered.
        /// </summary>
        public IHighlightingDefinition Highlighting => _language == null ? null : HighlightingManager.Instance.GetDefinition(_language);

        public bool IsConfirmed { get; private set; }

        public ICommand ConfirmCommand { get; }

        public ICommand CancelCommand { get; }

        public void SetLanguage(string language)
        {
            Language = language;
        }

        public void SetSupportedLanguages(IEnumerable<string> languages)
        {
            _supportedLanguages = languages.ToList();
            OnPropertyChanged(nameof(SupportedLanguages));
        }

        private void Confirm()
        {
            IsConfirmed = true;
            CloseWindow();
        }
    }
}
