using System.Windows.Controls;

namespace MasterWrapper.UI.Repair
{
    /// <summary>
    /// Interaction logic for RepairView.xaml
    /// </summary>
    public partial class RepairView : UserControl
    {
        /// <summary>
        /// Code-behind only initialises the component defined in XAML.
        /// </summary>
        public RepairView()
        {
            InitializeComponent();
        }
    }
}
