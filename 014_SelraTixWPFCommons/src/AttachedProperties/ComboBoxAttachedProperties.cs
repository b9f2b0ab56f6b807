/*
 * Lets XAML attach a text-search predicate to an editable ComboBox. Setting the predicate hooks
 * the box's preview text input and drop-down-closed events. On each keystroke the handler builds
 * the text as it would look after the keystroke and opens the drop-down. It then selects the first
 * ItemsSource item the predicate accepts, keeping the typed text in the inner text box. When the
 * drop-down closes with a selection, the text box shows that item's string, fully selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelraTix.WPF.Commons.AttachedProperties
{
    public class ComboBoxAttachedProperties
    {
        /// <summary>
        /// The predicate gets the candidate search text first and an item second, and returns true
        /// when the item matches.
        /// </summary>
        public static readonly DependencyProperty TextSearchProperty =
            DependencyProperty.RegisterAttached(
            "TextSearch",
            typeof(Func<string, object, bool>),
            typeof(ComboBoxAttachedProperties),
            new PropertyMetadata(OnTextSearchPropertyChanged));

        public static Func<string, object, bool>? GetTextSearch(DependencyObject dp)
        {
            return (Func<string, object, bool>)dp.GetValue(TextSearchProperty);
        }

        public static void SetTextSearch(DependencyObject dp, Func<string, object, bool> value)
        {
            dp.SetValue(TextSearchProperty, value);
        }

        private static void OnTextSearchPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var comboBox = (ComboBox)d;

            // Removing before adding leaves exactly one subscription per event even when the
            // property is set several times; the handlers read the current predicate on each call,
            // so clearing it makes typing fall through to the normal behavior.
            comboBox.PreviewTextInput -= ComboBox_TextInput;
            comboBox.PreviewTextInput += ComboBox_TextInput;

            comboBox.DropDownClosed -= ComboBox_DropDownClosed;
            comboBox.DropDownClosed += ComboBox_DropDownClosed;
        }

        private static void ComboBox_DropDownClosed(object? sender, EventArgs e)
        {
            var comboBox = (ComboBox)sender;
            if (comboBox.SelectedItem != null)
            {
                // The text box is the editable part of the ComboBox template, reached by a
                // depth-first search of its visual children.
                var textBox = VisualTreeHelpers.FindVisualChild<TextBox>(comboBox)!;
                textBox.Text = comboBox.SelectedItem.ToString() ?? string.Empty;
                textBox.SelectAll();
            }
        }

        private static void ComboBox_TextInput(object? sender, TextCompositionEventArgs e)
        {
            var comboBox = (ComboBox)sender;

            var textBox = VisualTreeHelpers.FindVisualChild<TextBox>(comboBox)!;

            var textSearch = GetTextSearch(comboBox);
            if (textSearch == null || comboBox.ItemsSource == null || textBox == null)
            {
                return;
            }

            // The selected span is replaced by the new input at the caret. Example: text "abc"
            // with "bc" selected and "x" typed gives "ax".
            var search = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength)
                .Insert(textBox.SelectionStart, e.Text);

            if (!comboBox.IsDropDownOpen)
            {
                comboBox.IsDropDownOpen = true;
            }

            foreach (var item in comboBox.ItemsSource)
            {
                if (textSearch(search, item))
                {
                    // The match is already selected, so the keystroke is left unhandled and the
                    // text box inserts it as usual.
                    if (comboBox.SelectedItem == item)
                    {
                        break;
                    }

                    // Selecting an item can rewrite the text box, so the typed search is written
                    // back with the caret at its end; marking the event handled stops the
                    // character being inserted a second time.
                    comboBox.SelectedItem = item;
                    textBox.Text = search;
                    textBox.CaretIndex = search.Length;
                    e.Handled = true;


                    break;
                }
            }
        }
    }
}
