/*
 * Attached properties let an editable ComboBox swap text with bound data in both directions,
 * mapping between an item's Value and its DisplayValue. Setting EnableTextHandler to true attaches
 * a shared TextChanged handler, which writes the selected value, or the typed text when nothing is
 * selected, into TextToSource. Setting TextFromTarget refreshes the ItemsSource binding, then
 * shows the matching item's DisplayValue, or the raw text when no item matches. The two directions
 * use separate properties, so each binding carries data only one way.
 */
using SelraTix.Commons;
using SelraTix.Config;
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SelraTix.UI.InstallExecuteSequence
{
    /// <summary>
    /// Interaction logic for InstallExecuteSequenceEditorView.xaml
    /// </summary>
    public partial class InstallExecuteSequenceEditorView : UserControl
    {
        // Using a DependencyProperty we register a "TextToSource" property, to which we 
        // can bind the Text property of the TextBox. The Property registration
        // contains the information how to deal with Text property changes ( in both directions
        // using FrameworkPropertyMetadata ).
        public static readonly DependencyProperty EnableTextHandler = DependencyProperty.RegisterAttached(
            "EnableTextHandler", typeof(bool), typeof(InstallExecuteSequenceEditorView),
            new PropertyMetadata(OnEnableTextHandlerChanged));
        /// <summary>
        /// Written only by the TextChanged handler and null until the first text change; bind it to
        /// the source that should receive the edited value.
        /// </summary>
        public static readonly DependencyProperty TextToSource = DependencyProperty.RegisterAttached(
            "TextToSource", typeof(string), typeof(InstallExecuteSequenceEditorView), new PropertyMetadata(null));
        /// <summary>
        /// Each change runs OnTextFromTargetChanged, which rewrites the ComboBox text.
        /// </summary>
        public static readonly DependencyProperty TextFromTarget = DependencyProperty.RegisterAttached(
            "TextFromTarget", typeof(string), typeof(InstallExecuteSequenceEditorView),
            new PropertyMetadata(OnTextFromTargetChanged));

        /// <summary>
        /// One shared delegate instance lets RemoveHandler detach exactly the handler that
        /// AddHandler attached.
        /// </summary>
        private static readonly TextChangedEventHandler TextChangedEventHandler =
            new TextChangedEventHandler(ComboBox_TextChanged);

        public InstallExecuteSequenceEditorView()
        {
            InitializeComponent();
        }

        public static string GetTextToSource(DependencyObject d)
        {
            return (string)d.GetValue(TextToSource);
        }

        public static void SetTextToSource(DependencyObject d, string value)
        {
            d.SetValue(TextToSource, value);
        }

        public static string GetTextFromTarget(DependencyObject d)
        {
            return (string)d.GetValue(TextFromTarget);
        }

        public static void SetTextFromTarget(DependencyObject d, string value)
        {
            d.SetValue(TextFromTarget, value);
        }

        public static bool GetEnableTextHandler(DependencyObject d)
        {
            return (bool)d.GetValue(EnableTextHandler);
        }

        public static void SetEnableTextHandler(DependencyObject d, bool value)
        {
            d.SetValue(EnableTextHandler, value);
        }

        private static void OnEnableTextHandlerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast throws InvalidCastException if the property is set on anything other than a
            // ComboBox.
            var cb = (ComboBox)d;

            if (GetEnableTextHandler(d))
                cb.AddHandler(TextBoxBase.TextChangedEvent, TextChangedEventHandler);
            else
                cb.RemoveHandler(TextBoxBase.TextChangedEvent, TextChangedEventHandler);
        }

        /// <summary>
        /// Handles TextBoxBase.TextChangedEvent routed up to the ComboBox from a text box inside
        /// it.
        /// </summary>
        private static void ComboBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var cb = (ComboBox)sender;
            // The selected item's value takes priority over display text: an item with Value "A"
            // shown as "Alpha" writes "A", while free text with no selection writes what was
            // typed.
            var selectedValue = cb.SelectedValue.SafeToString();
            if (selectedValue.IsNotEmpty())
            {
                SetTextToSource(cb, selectedValue);
            }
            else
            {
                SetTextToSource(cb, cb.Text);
            }
        }

        private static void OnTextFromTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cb = (ComboBox)d;
            var newText = e.NewValue.SafeToString();
            // The ItemsSource binding is refreshed first so the lookup below sees the current
            // items.
            var itemsSourceBinding = cb.GetBindingExpression(ItemsControl.ItemsSourceProperty);
            if (itemsSourceBinding != null)
            {
                itemsSourceBinding.UpdateTarget();
            }

            var itemsSource = cb.ItemsSource;
            // Every item must be a StaticValue or Cast throws; string.Equals here is
            // case-sensitive, and the first item whose Value matches wins.
            if (itemsSource != null
                && itemsSource.Cast<StaticValue>()
                    .Where(item => string.Equals(newText, item.Value))
                    .FirstOrDefault() is var selection
                && selection != null)
            {
                cb.Text = selection.DisplayValue;
            }
            else
            {
                // Values with no matching item, or a null ItemsSource, are shown as they are.
                cb.Text = newText;
            }
        }
    }
}
