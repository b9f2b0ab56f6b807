/*
 * Hosts the AvalonEdit script editor, loading a PowerShell highlighting definition from an
 * embedded .xshd resource and applying it at construction. A two-second dispatcher timer calls
 * UpdateFoldings, which acts only when HighlightingComboBox_SelectionChanged has chosen an XML
 * folding strategy; that handler also installs or removes the FoldingManager to match.
 * TextEntering commits the selected completion item when a non-alphanumeric character is typed,
 * and CompletionData items replace the typed segment with their text.
 */
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using ICSharpCode.AvalonEdit.Indentation;
using System;
using System.IO;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;

namespace MasterWrapper.UI.ScriptEditor
{
    /// <summary>
    /// Interaction logic for ScriptEditorView.xaml
    /// </summary>
    public partial class ScriptEditorView : UserControl
    {
        private CompletionWindow _completionWindow;
        private FoldingManager _foldingManager;
        /// <summary>
        /// Typed as object; UpdateFoldings acts only on an XmlFoldingStrategy, which the selection
        /// handler sets only together with an installed _foldingManager.
        /// </summary>
        private object _foldingStrategy;

        public ScriptEditorView()
        {
            InitializeComponent();

            // Add event handlers for typing
            AvalonTextEditor.TextArea.TextEntering += TextEditor_TextArea_TextEntering;
            AvalonTextEditor.TextArea.TextEntered += TextEditor_TextArea_TextEntered;

            // A missing resource throws InvalidOperationException, so the view cannot be
            // constructed.
            using (Stream stream = typeof(ScriptEditorView).Assembly.GetManifestResourceStream("MasterWrapper.UI.ScriptEditor.PowerShell.xshd"))
            {

                if (stream == null)
                    throw new InvalidOperationException("Could not find embedded resource");

                using (XmlReader xmlReader = new XmlTextReader(stream))
                {
                    IHighlightingDefinition customHighlighting =
                        HighlightingLoader.Load(xmlReader, HighlightingManager.Instance);
                    // and register it in the HighlightingManager
                    HighlightingManager.Instance.RegisterHighlighting("PowerShell", new string[] { ".ps1" }, customHighlighting);
                }
            }

            AvalonTextEditor.SyntaxHighlighting = HighlightingManager.Instance.GetDefinition("PowerShell");

            // Start a timer that refreshes the foldings
            var updateTimer = new System.Windows.Threading.DispatcherTimer();
            // DispatcherTimer ticks on the UI thread, where the editor document is accessed.
            updateTimer.Interval = TimeSpan.FromSeconds(2);
            updateTimer.Tick += (sender, e) => UpdateFoldings();
            updateTimer.Start();
        }

        private void TextEditor_TextArea_TextEntering(object sender, TextCompositionEventArgs e)
        {
            if (e.Text.Length > 0 && _completionWindow != null)
            {
                // The selected item is completed before the typed character is inserted, e.g. with
                // "Get-Item" selected, typing "(" yields "Get-Item(".
                if (!char.IsLetterOrDigit(e.Text[0]))
                {
                    // Whenever a non-letter is typed while the completion window is open,
                    // insert the currently selected element.
                    _completionWindow.CompletionList.RequestInsertion(e);
                }
            }
        }

        private void TextEditor_TextArea_TextEntered(object sender, TextCompositionEventArgs e)
        {
        }

        private void HighlightingComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AvalonTextEditor.SyntaxHighlighting == null)
            {
                _foldingStrategy = null;
            }
            else
            {
                // Only "XML" gets a folding strategy; "PowerShell", set in the constructor, falls
                // to the default case with no folding.
                switch (AvalonTextEditor.SyntaxHighlighting.Name)
                {
                    case "XML":
                        _foldingStrategy = new XmlFoldingStrategy();
                        AvalonTextEditor.TextArea.IndentationStrategy = new DefaultIndentationStrategy();
                        break;
                    default:
                        AvalonTextEditor.TextArea.IndentationStrategy = new DefaultIndentationStrategy();
                        _foldingStrategy = null;
                        break;
                }
            }
            if (_foldingStrategy != null)
            {
                // Installed once and reused; when no strategy applies it is uninstalled so
                // existing fold markers are removed.
                if (_foldingManager == null)
                    _foldingManager = FoldingManager.Install(AvalonTextEditor.TextArea);
                UpdateFoldings();
            }
            else
            {
                if (_foldingManager != null)
                {
                    FoldingManager.Uninstall(_foldingManager);
                    _foldingManager = null;
                }
            }
        }

        private void UpdateFoldings()
        {
            // A null or non-XML strategy leaves existing foldings as they are.
            if (_foldingStrategy is XmlFoldingStrategy)
            {
                ((XmlFoldingStrategy)_foldingStrategy).UpdateFoldings(_foldingManager, AvalonTextEditor.Document);
            }
        }

        class CompletionData : ICompletionData
        {
            public CompletionData(string text)
            {
                Text = text;
            }

            public System.Windows.Media.ImageSource Image
            {
                get { return null; }
            }

            public string Text { get; private set; }

            // Use this property if you want to show a fancy UIElement in the list.
            public object Content
            {
                get { return Text; }
            }

            public object Description
            {
                // Generated from the text, e.g. "Get-Item" shows "Description for Get-Item".
                get { return "Description for " + Text; }
            }

            public double Priority { get { return 0; } }

            public void Complete(TextArea textArea, ISegment completionSegment,
                EventArgs insertionRequestEventArgs)
            {
                // The segment covers the text typed so far, so the full item text replaces it
                // rather than being appended.
                textArea.Document.Replace(completionSegment, Text);
            }
        }
    }
}
