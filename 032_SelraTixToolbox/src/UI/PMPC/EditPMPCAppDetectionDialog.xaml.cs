/*
 * XAML user control that exposes its DataContext as a typed PMPCAppDetection view model.
 */
using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.PMPC
{
    public partial class EditPMPCAppDetectionDialog : UserControl
    {
        /// <summary>
        /// The as-cast yields null when DataContext is unset or of another type.
        /// </summary>
        internal PMPCAppDetection ViewModel => DataContext as PMPCAppDetection;

        public EditPMPCAppDetectionDialog()
        {
            InitializeComponent();
        }
    }
}
