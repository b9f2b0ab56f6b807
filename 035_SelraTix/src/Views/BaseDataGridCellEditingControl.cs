using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Linq;
using SelraTix.WPF.Commons;
using SelraTix.Presentation;
using System.Windows.Threading;
using SelraTix.Commons;

namespace SelraTix.Views
{
    /// <summary>
    /// Defines a window that displays on top of a <see cref="DataGridCell"/> at its location and size providing an editing control for the cell.
    /// </summary>
    public abstract class BaseDataGridCellEditingControl : Window
    {
        public const double HeightIncrement = 4;

        protected static readonly DependencyProperty FinishEditingCommandProperty = DependencyProperty.RegisterAttached("FinishEditingCommand", typeof(ICommand), typeof(BaseDataGridCellEditingControl), new FrameworkPropertyMetadata(null));
        protected static readonly DependencyProperty CancelEditingCommandProperty = DependencyProperty.RegisterAttached("CancelEditingCommand", typeof(ICommand), typeof(BaseDataGridCellEditingControl), new FrameworkPropertyMetadata(null));
        protected static readonly DependencyProperty SearchRequestedCommandProperty = DependencyProperty.RegisterAttached("SearchRequestedCommand", typeof(ICommand), typeof(BaseDataGridCellEditingControl), new FrameworkPropertyMetadata(null));

        private DataGridCell _cell;
        private bool _mouseDownHappened;

        public BaseDataGridCellEditingControl()
        {
            PreviewKeyDown += OnPreviewKeyDown;
            // A mouse-up with no earlier mouse-down in this window is swallowed, so the click that
            // opened the pop-up from the grid does not act on the control under the pointer.
            PreviewMouseDown += ((o, e) =>
            {
                _mouseDownHappened = true;
            });
            PreviewMouseUp += ((o, e) =>
            {
                if (!_mouseDownHappened)
                {
                    e.Handled = true;
                }
            });

            // Paths are resolved against the DataContext; if it has no such command the property
            // stays null and that action is skipped.
            BindingOperations.SetBinding(this, FinishEditingCommandProperty, new Binding("FinishEditingCommand"));
            BindingOperations.SetBinding(this, CancelEditingCommandProperty, new Binding("CancelEditingCommand"));
            BindingOperations.SetBinding(this, SearchRequestedCommandProperty, new Binding("SearchRequestedCommand"));
        }

        /// <summary>
        /// <see cref="Window.Show"/> as well as event handling for the <see cref="BaseDataGridCellEditingControl" />.
        /// </summary>
        /// <param name="cell"><see cref="DataGridCell"/> that is being edited. <b>Required</b>.</param>
        /// <param name="inputText">Any text that was typed that started the editing, which will then replace the cell's existing value.</param>
        public void Show(Control cell, string inputText = null)
        {
            if (cell is DataGridCell)
            {
                this._cell = cell as DataGridCell;
            }
            // Owned by the active window so it stays above it; Owner may be null if no window is
            // active.
            Owner = WindowManager.GetWindows().FirstOrDefault(x => x.IsActive);

            BeforeShow(cell, inputText);

            Show();

            AfterShow(cell, inputText);

            // Handlers are attached only after showing, so activation changes during Show do not
            // commit the edit at once.
            Deactivated += OnDeactivated;
            Closing += OnClosing;
        }

        protected abstract void BeforeShow(Control cell, string inputText = null);

        protected abstract void AfterShow(Control cell, string inputText = null);

        /// <summary>
        /// To be executed after edits are complete but before window closes.
        /// Triggers execution of the command for FinishEditingCommand if defined.
        /// </summary>
        public virtual void FinishEditing()
        {
            try
            {
                // Handlers are removed first so Close below does not run OnClosing and cancel the
                // edit that was just committed.
                Deactivated -= OnDeactivated;
                Closing -= OnClosing;
                var command = GetFinishEditingCommand(this);
                if (command != null && command.CanExecute(null))
                {
                    command.Execute(null);
                }
                // Committed only after the command ran; if the command throws, the grid edit is
                // cancelled and the exception passed on, but the window still closes.
                CommitDGEdit();
            }
            catch
            {
                CancelDGEdit();
                throw;
            }
            finally
            {
                Close();
            }
        }

        /// <summary>
        /// To be executed after edits are cancelled but before window closes.
        /// Triggers execution of the command for CancelEditingCommand if defined.
        /// </summary>
        public virtual void CancelEditing()
        {
            try
            {
                // Removed before Close so the cancel command is not executed a second time by
                // OnClosing.
                Deactivated -= OnDeactivated;
                Closing -= OnClosing;
                var command = GetCancelEditingCommand(this);
                if (command != null && command.CanExecute(null))
                {
                    command.Execute(null);
                }
            }
            finally
            {
                CancelDGEdit();
                Close();
            }
        }

        protected static ICommand GetFinishEditingCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(FinishEditingCommandProperty);
        }

        protected static ICommand GetCancelEditingCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(CancelEditingCommandProperty);
        }

        protected static ICommand GetSearchRequestedCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(SearchRequestedCommandProperty);
        }

        /// <summary>
        /// Losing focus commits the edit. Owner is cleared first so closing does not bring the
        /// owner forward too early; the owner is activated once the window has closed.
        /// </summary>
        protected void OnDeactivated(object sender, EventArgs e)
        {
            var parent = Owner;
            Owner = null;
            Topmost = true;
            Closed += (o, e2) => {
                PresentationExtensions.RunOnUIThreadAsync(() =>
                {
                    parent?.Activate();
                }, DispatcherPriority.Send);
            };
            FinishEditing();
        }

        /// <summary>
        /// Removes events and executes CancelEditingCommand if defined.
        /// </summary>
        /// <param name="sender"><inheritdoc cref="Window.Close"/></param>
        /// <param name="e"><inheritdoc cref="Window.Close"/></param>
        protected virtual void OnClosing(object sender, EventArgs e)
        {
            // Closing by any other way, such as the system close button, counts as cancel.
            try
            {
                Deactivated -= OnDeactivated;
                var command = GetCancelEditingCommand(this);
                if (command != null && command.CanExecute(null))
                {
                    command.Execute(null);
                }
            }
            finally
            {
                CancelDGEdit();
            }
        }

        /// <summary>
        /// Listens for Enter, Escape, and key presses, applying defined functions and executing command if defined.
        /// Override for more specific behavior.
        /// </summary>
        /// <param name="sender"><inheritdoc cref="UIElement.PreviewKeyDown"/></param>
        /// <param name="e"><inheritdoc cref="UIElement.PreviewKeyDown"/></param>
        protected virtual void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                FinishEditing();
                return;
            }
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                CancelEditing();
                return;
            }
            // Ctrl+F cancels the edit first, then passes the current text to the search command;
            // only the left Ctrl key is checked.
            if (e.KeyboardDevice.IsKeyDown(Key.F) && e.KeyboardDevice.IsKeyDown(Key.LeftCtrl))
            {
                ICommand command = GetSearchRequestedCommand(this);
                if (command != null && command.CanExecute(null))
                {
                    e.Handled = true;
                    CancelEditing();
                    command.Execute(GetSelectedText());
                }
            }
        }

        protected abstract string GetSelectedText();

        /// <summary>
        /// Focuses the <paramref name="textBox"/>, then either replaces its text with <paramref name="text"/> or selects all of it,
        /// and lets the height grow when the text contains newlines.
        /// </summary>
        /// <param name="textBox"></param>
        /// <param name="text"></param>
        protected void SelectTextInEditingTextBox(TextBox textBox, string text)
        {
            textBox.Focus();
            if (text.IsNotEmpty())
            {
                textBox.Text = text;
                // Caret after the first character, the usual one typed to start the edit; text of
                // length one leaves it at the end.
                textBox.CaretIndex = 1;
            }
            else
            {
                textBox.SelectAll();
            }
            if (textBox.Text?.Contains(Environment.NewLine) == true)
            {
                // NaN means auto height, so multi-line text grows the box.
                textBox.Height = double.NaN;
            }
        }

        protected double CalculateHeight(double fontSize)
        {
            // Two lines of font height plus 2; font size 12 gives 26.
            return fontSize*2 + 2;
        }

        protected double CalculateHeightOffset(double cellActualHeight, double editingElementHeight)
        {
            double result = (cellActualHeight - editingElementHeight) / 2;
            // Absolute half-difference; cell 20, element 26 gives 3.
            result = result < 0 ? result * -1 : result;
            return result;
        }

        private void CommitDGEdit()
        {
            if (_cell != null)
            {
                _cell.FindAncestor<DataGrid>()?.CommitEdit();
                // Cleared after use so commit or cancel reaches the grid only once per edit.
                _cell = null;
            }
        }

        private void CancelDGEdit()
        {
            if (_cell != null)
            {
                _cell.FindAncestor<DataGrid>()?.CancelEdit();
                _cell = null;
            }
        }
    }
}
