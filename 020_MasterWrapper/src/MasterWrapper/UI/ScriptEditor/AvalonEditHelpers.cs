/*
 * Attached properties that let a binding drive the text of the AvalonEdit editor inside
 * ScriptEditorView. Bound text is pushed into the editor document, and editor edits are written
 * back through a TextChanged handler that is detached during each push so the two directions do
 * not loop. ClearUndoStackOnTextChange optionally empties undo history whenever bound text
 * replaces the document.
 */
using ICSharpCode.AvalonEdit;
using SelraTix.Commons;
using System;
using System.Windows;

namespace MasterWrapper.UI.ScriptEditor
{
    public sealed class AvalonEditHelpers
    {
        public static readonly DependencyProperty BindableTextProperty = DependencyProperty.RegisterAttached(
            "BindableText",
            typeof(string),
            typeof(AvalonEditHelpers),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBindableTextChanged));

        public static readonly DependencyProperty ClearUndoStackOnTextChangeProperty = DependencyProperty.RegisterAttached(
            "ClearUndoStackOnTextChange",
            typeof(bool),
            typeof(AvalonEditHelpers),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static string GetBindableText(DependencyObject dp)
        {
            return (string)dp.GetValue(BindableTextProperty);
        }

        public static void SetBindableText(DependencyObject dp, string value)
        {
            dp.SetValue(BindableTextProperty, value);
        }

        /// <summary>
        /// Parsed with Convert.ToBoolean, so "True" or "false" work, null gives false, and other
        /// text throws FormatException.
        /// </summary>
        public static void SetClearUndoStackOnTextChange(DependencyObject dp, string value)
        {
            dp.SetValue(ClearUndoStackOnTextChangeProperty, Convert.ToBoolean(value));
        }

        public static bool GetClearUndoStackOnTextChange(DependencyObject dp)
        {
            return (bool)dp.GetValue(ClearUndoStackOnTextChangeProperty);
        }

        private static void OnBindableTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextEditor avalonTextEditor = (d as ScriptEditorView).AvalonTextEditor;
            // Detaching stops the assignment below from writing back into BindableText, and the
            // -=/+= pair leaves exactly one subscription.
            avalonTextEditor.TextChanged -= SetBindableTextOnTextChangeEvent;
            // Equal text is skipped, which ends the round trip when an edit writes its own text
            // back.
            if (avalonTextEditor.Document.Text != e.NewValue.SafeToString())
            {
                avalonTextEditor.Document.Text = e.NewValue.SafeToString();
                if (GetClearUndoStackOnTextChange(d))
                {
                    avalonTextEditor.Document.UndoStack.ClearAll();
                }
            }
            avalonTextEditor.TextChanged += SetBindableTextOnTextChangeEvent;
        }

        private static void SetBindableTextOnTextChangeEvent(object sender, EventArgs e)
        {
            TextEditor textEditor = (TextEditor)sender;
            // Writing back triggers OnBindableTextChanged, whose comparison then finds equal text.
            SetBindableText(textEditor.FindAncestor<ScriptEditorView>(), textEditor.Document.Text);
        }
    }
}
