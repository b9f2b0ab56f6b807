// Stand-in for AvalonEdit's TextEditor (the package is not served here). The editor's rendering and
// typing are not available in the stand-in: the control draws nothing and takes no input. It holds
// a real TextDocument, raises TextChanged when the document changes and keeps the highlighting the
// caller chose.
using System;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : Control
    {
        public static readonly DependencyProperty DocumentProperty =
            DependencyProperty.Register(nameof(Document), typeof(TextDocument), typeof(TextEditor),
                new FrameworkPropertyMetadata(null, OnDocumentChanged));

        public static readonly DependencyProperty SyntaxHighlightingProperty =
            DependencyProperty.Register(nameof(SyntaxHighlighting), typeof(IHighlightingDefinition), typeof(TextEditor));

        public TextEditor()
        {
            TextArea = new TextArea();
            Document = new TextDocument();
        }

        public event EventHandler TextChanged;

        public TextArea TextArea { get; }

        public TextDocument Document
        {
            get => (TextDocument)GetValue(DocumentProperty);
            set => SetValue(DocumentProperty, value);
        }

        public IHighlightingDefinition SyntaxHighlighting
        {
            get => (IHighlightingDefinition)GetValue(SyntaxHighlightingProperty);
            set => SetValue(SyntaxHighlightingProperty, value);
        }

        private static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (TextEditor)d;
            if (e.OldValue is TextDocument oldDocument)
            {
                oldDocument.TextChanged -= editor.OnDocumentTextChanged;
            }
            if (e.NewValue is TextDocument newDocument)
            {
                newDocument.TextChanged += editor.OnDocumentTextChanged;
            }
            editor.TextArea.Document = (TextDocument)e.NewValue;
            editor.OnDocumentTextChanged(editor, EventArgs.Empty);
        }

        private void OnDocumentTextChanged(object sender, EventArgs e)
        {
            TextChanged?.Invoke(this, e);
        }
    }
}
