using System.Windows.Controls;

namespace SelraTix.Msi.UI
{
	/// <summary>
	/// Interaction logic for FileInUseView.xaml
	/// </summary>
	public partial class FileInUseView : UserControl
	{
		public FileInUseView()
		{
			// Loads the layout from FileInUseView.xaml; without this call the control stays empty.
			InitializeComponent();
		}
	}
}
