/*
 * Hosts the summary information editor and passes mouse-wheel turns over a closed ComboBox on to
 * an enclosing Grid, so scrolling the page does not change the ComboBox selection.
 */
using SelraTix.WPF.Commons;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelraTix.UI.SummaryInfo
{
    /// <summary>
    /// Interaction logic for SummaryInformationView.xaml
    /// </summary>
    public partial class SummaryInformationView : UserControl
    {
        public SummaryInformationView()
        {
            InitializeComponent();
        }

        private void ComboBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!((ComboBox)sender).IsDropDownOpen)
            {
                // Marking the original event handled stops the ComboBox from acting on it, while
                // the copy keeps the device, timestamp and delta for the Grid that
                // VisualTreeHelpers.FindAncestor returns.
                e.Handled = true;
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender
                };
                Grid parent = VisualTreeHelpers.FindAncestor<Grid>(this);
                parent.RaiseEvent(eventArg);
            }
        }
    }
}
