using Microsoft.UI.Xaml.Controls;

namespace SelraTix.Toolbox.UI.VELVEREN
{
    public partial class EditPMPCAppDetectionDialog : UserControl
    {
        /// <summary>
        /// Returns null when DataContext is unset or not a VELVERENAppDetection.
        /// </summary>
        internal VELVERENAppDetection ViewModel => DataContext as VELVERENAppDetection;

        public EditPMPCAppDetectionDialog()
        {
            InitializeComponent();
        }
    }
}
