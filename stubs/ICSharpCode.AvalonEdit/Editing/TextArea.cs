// Stand-in for AvalonEdit's TextArea (the package is not served here). Typing is not available in
// the stand-in, so TextEntering/TextEntered are never raised; the area carries its document and the
// indentation strategy the caller sets.
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Indentation;

namespace ICSharpCode.AvalonEdit.Editing
{
    public class TextArea : Control
    {
        public TextArea()
        {
            IndentationStrategy = new DefaultIndentationStrategy();
        }

        public event TextCompositionEventHandler TextEntering;

        public event TextCompositionEventHandler TextEntered;

        public TextDocument Document { get; set; }

        public IIndentationStrategy IndentationStrategy { get; set; }
    }
}
