/*
 * Code-behind for a user control that stops a closed combo box from taking mouse-wheel scrolling
 * and re-raises the wheel event on a Grid ancestor of this view, so the surrounding content
 * scrolls instead.
 */
using SelraTix.ReverseEngineering.MetadataJson;
using SelraTix.WPF.Commons;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelraTix.UI.GeneralInfo
{
    /// <summary>
    /// Interaction logic for GeneralInformationView.xaml
    /// </summary>
    public partial class GeneralInformationView : UserControl
    {
        public GeneralInformationView()
        {
            InitializeComponent();
        }

        private void ComboBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // See https://stackoverflow.com/a/1356269
            var isControlInFocus = ((ComboBox)sender).IsDropDownOpen;

            // The wheel is forwarded only while the drop-down is closed. Marking the original
            // event handled stops the combo box itself from acting on it.
            if (!isControlInFocus)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender
                };
                var parent = this.FindAncestor<Grid>();
                parent.RaiseEvent(eventArg);
            }
        }
    }
}
