/*
 * Runs a bound command when a control loses keyboard focus or when Return is pressed without
 * modifiers, and passes along a property name and value. Both events lead into Commit, which reads
 * Command, PropertyName and PropertyValue at that moment and guards against being re-entered.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelraTix.Behaviors
{
    public class SignalDataCapturedBehavior : Behavior<Control>
    {
        /// <summary>
        /// True only while Commit runs, so a nested Commit returns at once; for example, a
        /// LostKeyboardFocus raised while the command executes does not run the command a second
        /// time.
        /// </summary>
        private bool _committing = false;

        #region Methods
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(SignalDataCapturedBehavior));
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.RegisterAttached("PropertyName", typeof(string), typeof(SignalDataCapturedBehavior));
        public string PropertyName
        {
            get { return (string)GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }

        public static readonly DependencyProperty PropertyValueProperty =
            DependencyProperty.RegisterAttached("PropertyValue", typeof(object), typeof(SignalDataCapturedBehavior));
        public object PropertyValue
        {
            get { return GetValue(PropertyValueProperty); }
            set { SetValue(PropertyValueProperty, value); }
        }

        protected override void OnAttached()
        {
            AssociatedObject.LostKeyboardFocus += AssociatedObject_LostKeyboardFocus;
            AssociatedObject.KeyDown += AssociatedObject_KeyDown;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.LostKeyboardFocus -= AssociatedObject_LostKeyboardFocus;
            AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
        }

        private void AssociatedObject_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            Commit();
        }

        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            // Shift+Return, Ctrl+Return and other keys do nothing here, and the key event is not
            // marked handled, so it keeps routing.
            if (e.Key == Key.Return && Keyboard.Modifiers == ModifierKeys.None)
            {
                TextBox box = AssociatedObject as TextBox;
                if (box is not null)
                {
                    // For a TextBox the caret index is saved before the command runs, and focus
                    // and caret are restored afterwards, so pressing Return leaves the user where
                    // they were typing.
                    int caretIndex = box.CaretIndex;
                    Commit();
                    box.Focus();
                    box.CaretIndex = caretIndex;
                }
                else
                {
                    Commit();
                }
            }
        }

        private void Commit()
        {
            if (_committing)
                return;

            _committing = true;
            try
            {
                ICommand command = Command;
                string propertyName = PropertyName;
                object propertyValue = PropertyValue;

                // A null Command makes the commit do nothing, and Execute is called without first
                // asking CanExecute.
                if (command is not null)
                {
                    // When a name is set, the parameter is a two-element array of name and value,
                    // e.g. {"Price", 12}, and the value may be null; without a name the parameter
                    // is null.
                    if (!string.IsNullOrEmpty(propertyName))
                    {
                        command.Execute(new object[] { propertyName, propertyValue });
                    }
                    else
                    {
                        command.Execute(null);
                    }
                }
            }
            finally
            {
                // This is reset in finally, so an exception thrown by the command does not leave
                // later commits blocked.
                _committing = false;
            }
        }
        #endregion
    }
}
