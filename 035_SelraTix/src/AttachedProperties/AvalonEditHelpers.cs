/*
 * Mirrors a TextEditor's document text into a two-way bindable attached string property, and
 * mirrors the property back into the document. Coercion hooks the editor's TextChanged event, so
 * each edit copies the document text into the property. A property change writes the new value
 * into the document, with that handler unhooked during the write. A null value is shown as an
 * empty document.
 */
using System.Windows;
using ICSharpCode.AvalonEdit;

namespace SelraTix.AttachedProperties
{
	public sealed class AvalonEditHelpers
	{
		public static readonly DependencyProperty BindableTextProperty =
			DependencyProperty.RegisterAttached("BindableText", typeof(string), typeof(AvalonEditHelpers),
				new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBindableTextChanged, CoerceBindableText));

		/// <summary>
		/// Coercion runs on every set, including the first. Removing the handler before adding it
		/// leaves one subscription per editor however often this runs. Casting to TextEditor means
		/// attaching to any other element type throws.
		/// </summary>
		private static object CoerceBindableText(DependencyObject d, object baseValue)
		{
			TextEditor textEditor = (TextEditor) d;
			textEditor.TextChanged -= SetBindableTextOnTextChangeEvent;
			textEditor.TextChanged += SetBindableTextOnTextChangeEvent;
			return baseValue;
		}

		public static string GetBindableText(DependencyObject dp)
		{
			return (string) dp.GetValue(BindableTextProperty);
		}

		public static void SetBindableText(DependencyObject dp, string value)
		{
			dp.SetValue(BindableTextProperty, value);
		}

		/// <summary>
		/// Event handler to enable the binding of text for this avalon editor
		/// </summary>
		/// <param name="d"></param>
		/// <param name="e"></param>
		private static void OnBindableTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TextEditor textEditor = (TextEditor) d;

			// Break circular reference and update text.
			textEditor.TextChanged -= SetBindableTextOnTextChangeEvent;
			// When the value came from typing, it already equals the document text, so the
			// document is not rewritten.
			if (textEditor.Document.Text != (GetBindableText(textEditor) ?? string.Empty))
			{
				textEditor.Document.Text = GetBindableText(textEditor) ?? string.Empty;
			}
			textEditor.TextChanged += SetBindableTextOnTextChangeEvent;
		}

		private static void SetBindableTextOnTextChangeEvent(object sender, System.EventArgs e)
		{
			TextEditor textEditor = (TextEditor) sender;
			SetBindableText(textEditor, textEditor.Document.Text);
		}
	}
}
