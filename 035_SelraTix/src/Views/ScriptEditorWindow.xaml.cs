/*
 * Manages code folding in an AvalonEdit editor according to the selected syntax highlighting. The
 * highlighting combo box handler picks the folding strategy and installs or uninstalls the folding
 * manager, while a two-second timer keeps re-running the folding update; both paths share the
 * strategy and manager fields. Only XML highlighting gets a folding strategy.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using System.Windows.Threading;
using MahApps.Metro.Controls;

namespace SelraTix.Views
{
    /// <summary>
    /// Interaction logic for ScriptEditorWindow.xaml
    /// </summary>
    public partial class ScriptEditorWindow : MetroWindow
    {
        /// <summary>
        /// Stays null while no folding strategy is set; it is installed on the text area on first
        /// need.
        /// </summary>
        FoldingManager _foldingManager;
        object _foldingStrategy;

        public ScriptEditorWindow()
        {
            InitializeComponent();

            // The timer runs for the window's lifetime; each tick calls UpdateFoldings, which does
            // nothing unless an XML strategy is set, so foldings follow edits within about two
            // seconds.
            DispatcherTimer foldingUpdateTimer = new DispatcherTimer();
            foldingUpdateTimer.Interval = TimeSpan.FromSeconds(2);
            foldingUpdateTimer.Tick += delegate {
                UpdateFoldings();
            };
            foldingUpdateTimer.Start();
        }

        void HighlightingComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // No highlighting, or any highlighting not named XML, clears the strategy; both
            // branches with a highlighting set use the default indentation strategy.
            if (textEditor.SyntaxHighlighting == null)
            {
                _foldingStrategy = null;
            }
            else
            {
                if (textEditor.SyntaxHighlighting.Name == "XML")
                {
                    _foldingStrategy = new XmlFoldingStrategy();
                    textEditor.TextArea.IndentationStrategy = new ICSharpCode.AvalonEdit.Indentation.DefaultIndentationStrategy();
                }
                else
                {
                    textEditor.TextArea.IndentationStrategy = new ICSharpCode.AvalonEdit.Indentation.DefaultIndentationStrategy();
                    _foldingStrategy = null;
                }
            }
            // The manager is installed only while a strategy exists and uninstalled when none
            // does, so switching XML, then another language, then XML again installs a new
            // manager.
            if (_foldingStrategy != null)
            {
                if (_foldingManager == null)
                    _foldingManager = FoldingManager.Install(textEditor.TextArea);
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

        void UpdateFoldings()
        {
            // The type test also rejects a null strategy, and a set strategy always comes with an
            // installed manager, so the manager passed here is not null.
            if (_foldingStrategy is XmlFoldingStrategy xmlFoldingStrategy)
            {
                xmlFoldingStrategy.UpdateFoldings(_foldingManager, textEditor.Document);
            }
        }

        /// <summary>
        /// Completion entry whose text serves as its displayed content and replaces the completion
        /// segment when chosen; it has no image and priority 0.
        /// </summary>
        class CompletionData : ICompletionData
        {
            public CompletionData(string text)
            {
                this.Text = text;
            }

            public System.Windows.Media.ImageSource Image
            {
                get { return null; }
            }

            public string Text { get; private set; }

            public object Content
            {
                get { return this.Text; }
            }

            public object Description
            {
                get { return "Description for " + this.Text; }
            }

            public double Priority { get; } = 0.0;

            public void Complete(TextArea textArea, ISegment completionSegment,
                EventArgs insertionRequestEventArgs)
            {
                textArea.Document.Replace(completionSegment, this.Text);
            }
        }
    }
}
