/*
 * Base window for pop-up editors that edit a single data grid cell. Show stores the cell if it is
 * a DataGridCell and makes the active WindowManager window the owner. It then calls the subclass
 * hooks around the real Show and only after that subscribes to Deactivated and Closing. Enter or
 * losing activation finishes: the bound finish command runs, the grid edit is committed and the
 * window closes. Escape, or any other close, runs the bound cancel command and cancels the grid
 * edit. Because the stored cell is cleared after the first commit or cancel, only one of these
 * reaches the DataGrid.
 */
using MahApps.Metro.Controls;
using SelraTix.Presentation;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace SelraTix.Views
{
    public abstract class BaseDataGridCellMetroEditingControl : MetroWindow
    {
        public const double Height_Increment = 4D;

        /// <summary>
        /// Attached properties registered on this type that hold the three commands bound in the
        /// constructor and read back by the static getters at the end.
        /// </summary>
        protected static DependencyProperty FinishEditingCommandProperty = DependencyProperty.RegisterAttached("FinishEditingCommand", typeof(ICommand), typeof(BaseDataGridCellMetroEditingControl), new FrameworkPropertyMetadata(null));
        protected static DependencyProperty CancelEditingCommandProperty = DependencyProperty.RegisterAttached("CancelEditingCommand", typeof(ICommand), typeof(BaseDataGridCellMetroEditingControl), new FrameworkPropertyMetadata(null));
        protected static DependencyProperty SearchRequestedCommandProperty = DependencyProperty.RegisterAttached("SearchRequestedCommand", typeof(ICommand), typeof(BaseDataGridCellMetroEditingControl), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Null when Show received some other control, or once the edit has been committed or
        /// cancelled, which turns CommitDGEdit and CancelDGEdit into no-ops.
        /// </summary>
        private DataGridCell cell;

        protected abstract void BeforeShow(Control cell, string inputText = null);
        protected abstract void AfterShow(Control cell, string inputText = null);
        protected abstract string GetSelectedText();

        public BaseDataGridCellMetroEditingControl()
        {
            this.PreviewKeyDown += OnPreviewKeyDown;

            // Each binding has only a path, so it resolves against the window's DataContext. If
            // that property is missing, the command stays null and every caller skips it.
            BindingOperations.SetBinding(this, FinishEditingCommandProperty, new Binding("FinishEditingCommand"));
            BindingOperations.SetBinding(this, CancelEditingCommandProperty, new Binding("CancelEditingCommand"));
            BindingOperations.SetBinding(this, SearchRequestedCommandProperty, new Binding("SearchRequestedCommand"));
        }

        public void Show(Control cell, string inputText = null)
        {
            if (cell is DataGridCell)
            {
                this.cell = cell as DataGridCell;
            }

            // Null when no window is active at this moment.
            this.Owner = WindowManager.GetWindows().FirstOrDefault(x => x.IsActive);

            BeforeShow(cell, inputText);
            base.Show();
            AfterShow(cell, inputText);

            // Subscribed after showing, so activation changes during BeforeShow, Show and
            // AfterShow cannot trigger FinishEditing.
            this.Deactivated += OnDeactivated;
            this.Closing += OnClosing;
        }

        public virtual void FinishEditing()
        {
            try
            {
                // Detached first so that Close in the finally block does not reach OnClosing,
                // which would run the cancel command right after the finish command.
                this.Closing -= OnClosing;
                this.Deactivated -= OnDeactivated;

                var finishCommand = GetFinishEditingCommand(this);
                if ((finishCommand != null) && (finishCommand.CanExecute(null)))
                {
                    finishCommand.Execute(null);
                }

                // If the finish command or the commit throws, the grid edit is cancelled and the
                // exception is rethrown. The window is closed in either case.
                CommitDGEdit();
            }
            catch (Exception ex)
            {
                CancelDGEdit();
                throw ex;
            }
            finally
            {
                this.Close();
            }
        }

        public virtual void CancelEditing()
        {
            try
            {
                // Detached for the same reason as in FinishEditing, so Close does not run the
                // cancel command a second time.
                this.Closing -= OnClosing;
                this.Deactivated -= OnDeactivated;

                var cancelCommand = GetCancelEditingCommand(this);
                if ((cancelCommand != null) && (cancelCommand.CanExecute(null)))
                {
                    cancelCommand.Execute(null);
                }
            }
            finally
            {
                // Runs even if the cancel command throws, so the grid edit is always cancelled and
                // the window always closed.
                CancelDGEdit();
                this.Close();
            }
        }

        protected virtual void OnDeactivated(object sender, EventArgs e)
        {
            // Losing activation, for example by clicking another window, commits the edit rather
            // than cancelling it.
            this.Owner = null;
            this.Topmost = true;
            FinishEditing();
        }

        protected virtual void OnClosing(object sender, EventArgs e)
        {
            try
            {
                // Reached only for closes not started by FinishEditing or CancelEditing, since
                // both detach this handler. Deactivated is dropped so that closing cannot also
                // trigger a finish.
                this.Deactivated -= OnDeactivated;

                var cancelCommand = GetCancelEditingCommand(this);
                if ((cancelCommand != null) && (cancelCommand.CanExecute(null)))
                {
                    cancelCommand.Execute(null);
                }
            }
            finally
            {
                CancelDGEdit();
            }
        }

        private void CommitDGEdit()
        {
            if (cell != null)
            {
                var dataGrid = VisualTreeHelpers.FindAncestor<DataGrid>(cell);
                dataGrid?.CommitEdit();
                cell = null;
            }
        }

        private void CancelDGEdit()
        {
            if (cell != null)
            {
                var dataGrid = VisualTreeHelpers.FindAncestor<DataGrid>(cell);
                dataGrid?.CancelEdit();
                cell = null;
            }
        }

        protected virtual void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter finishes and Escape cancels. Both are marked handled so the keys go no
            // further.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                FinishEditing();
            }
            else if (e.Key == Key.Escape)
            {
                e.Handled = true;
                CancelEditing();
            }
            else if (e.KeyboardDevice.IsKeyDown(Key.F) && e.KeyboardDevice.IsKeyDown(Key.LeftCtrl))
            {
                var searchCommand = GetSearchRequestedCommand(this);
                if ((searchCommand != null) && (searchCommand.CanExecute(null)))
                {
                    e.Handled = true;
                    CancelEditing();
                    searchCommand.Execute(GetSelectedText());
                }
            }
        }

        protected double CalculateHeight(double fontSize)
        {
            // Twice the font size plus 2, so a font size of 12 gives 26.
            return ((fontSize * 2) + 2);
        }

        protected double CalculateHeightOffset(double cellActualHeight, double editingElementHeight)
        {
            // Half the height difference, made non-negative. A cell of 30 with an editor of 26
            // gives 2, and a cell of 20 with an editor of 26 gives -3, flipped to 3.
            double hOffset = (cellActualHeight - editingElementHeight) / 2;

            hOffset = (hOffset < 0) ? hOffset * -1 : hOffset;

            return hOffset;
        }

        protected static ICommand GetFinishEditingCommand(DependencyObject obj)
        {
            // The cast yields null when the property was never set or its binding found no value.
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
    }
}
