using SelraTix.WinUI.Commons.Dialogs;
using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.Processes
{
    public partial class EditProcessDialog : Page
    {
        /// <summary>
        /// Initializes as new instance of the <see cref="EditProcessDialog"/> class.
        /// </summary>
        public EditProcessDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is null unless DataContext is a Process. All the XAML x:Bind paths read through it.
        /// </summary>
        internal Process? ViewModel => DataContext as Process;
    }
}
