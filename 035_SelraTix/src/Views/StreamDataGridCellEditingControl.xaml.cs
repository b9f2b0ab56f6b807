/*
 * Places a text box with square Load and Save buttons over a data grid cell. The buttons' commands
 * come through two attached properties that the constructor binds to LoadStreamCommand and
 * SaveStreamCommand on the control's DataContext. Each click runs its command while the
 * Deactivated handler is detached, so the window losing activation during the command does not
 * reach OnDeactivated. BeforeShow sizes the window from the cell, and AfterShow leaves focus and
 * selection unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace SelraTix.Views
{
    public partial class StreamDataGridCellEditingControl : BaseDataGridCellEditingControl
    {
        /// <summary>
        /// Both commands are stored in attached properties whose default is null, and the click
        /// handlers check for that null before running anything.
        /// </summary>
        protected static DependencyProperty LoadStreamCommandProperty =
            DependencyProperty.RegisterAttached("LoadStreamCommand", typeof(ICommand),
                typeof(StreamDataGridCellEditingControl),
                    new FrameworkPropertyMetadata(null));

        protected static DependencyProperty SaveStreamCommandProperty =
            DependencyProperty.RegisterAttached("SaveStreamCommand", typeof(ICommand),
                typeof(StreamDataGridCellEditingControl),
                    new FrameworkPropertyMetadata(null));

        public StreamDataGridCellEditingControl()
        {
            InitializeComponent();
            // A path-only binding with no Source resolves against the DataContext, so the commands
            // follow whatever object is set as this control's DataContext.
            Binding loadStreamBinding = new Binding("LoadStreamCommand");
            BindingOperations.SetBinding(this, LoadStreamCommandProperty, loadStreamBinding);
            Binding saveStreamBinding = new Binding("SaveStreamCommand");
            BindingOperations.SetBinding(this, SaveStreamCommandProperty, saveStreamBinding);
        }

        protected override void BeforeShow(Control cell, string inputText = null)
        {
            var presentationSource = PresentationSource.FromVisual(cell);
            var location = cell.PointToScreen(new Point(0, 0));
            // Device-pixel coordinates are divided by the DPI scale to get device-independent Left
            // and Top, with Top shifted up 2 pixels.
            Left = location.X / presentationSource.CompositionTarget.TransformToDevice.M11;
            Top = (location.Y - 2) / presentationSource.CompositionTarget.TransformToDevice.M22;

            var height = Math.Ceiling(cell.ActualHeight) + HeightIncrement;

            EditingTextBox.MinHeight = 0;
            EditingTextBox.Height = height;
            EditingTextBox.FontSize = cell.FontSize;

            SaveStreamBtn.Height = height;
            SaveStreamBtn.Width = height;
            SaveStreamBtn.FontSize = cell.FontSize;

            LoadStreamBtn.Height = height;
            LoadStreamBtn.Width = height;
            LoadStreamBtn.FontSize = cell.FontSize;

            // Example: cell width 100.4, both buttons 20 wide with 1-pixel borders: 101 + (20 + 1
            // + 1) + (20 + 1 + 1) = 145.
            MinWidth = Math.Ceiling(cell.ActualWidth) + LoadStreamBtn.Width + LoadStreamBtn.BorderThickness.Left + LoadStreamBtn.BorderThickness.Right
                + SaveStreamBtn.Width + SaveStreamBtn.BorderThickness.Left + SaveStreamBtn.BorderThickness.Right;
        }

        protected override void AfterShow(Control cell, string inputText = null)
        {

        }

        private void LoadStreamBtn_Click(object sender, RoutedEventArgs e)
        {
            // The handler is detached for the duration of the command and re-attached afterwards.
            Deactivated -= OnDeactivated;

            var cmd = GetLoadStreamCommand(this);
            // The command runs only when the binding supplied one and CanExecute(null) allows it;
            // otherwise the click just re-attaches the handler.
            if (cmd != null && cmd.CanExecute(null))
            {
                cmd.Execute(null);
            }

            Deactivated += OnDeactivated;
        }

        private void SaveStreamBtn_Click(object sender, RoutedEventArgs e)
        {
            // The same detach, run and re-attach sequence as the load button.
            Deactivated -= OnDeactivated;

            var cmd = GetSaveStreamCommand(this);
            if (cmd != null && cmd.CanExecute(null))
            {
                cmd.Execute(null);
            }

            Deactivated += OnDeactivated;
        }

        protected override string GetSelectedText()
        {
            return EditingTextBox.SelectedText;
        }

        /// <summary>
        /// Returns the command the binding put on the given object, or null when no value was set.
        /// </summary>
        protected static ICommand GetLoadStreamCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(LoadStreamCommandProperty);
        }

        protected static ICommand GetSaveStreamCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(SaveStreamCommandProperty);
        }
    }
}
