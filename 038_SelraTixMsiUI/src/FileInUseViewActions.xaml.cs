using System.Windows.Controls;

namespace SelraTix.Msi.UI
{
	/// <summary>
	/// Interaction logic for FileInUseViewActions.xaml
	/// </summary>
	public partial class FileInUseViewActions : UserControl
	{
		public FileInUseViewActions()
		{
			// Builds the actions declared in FileInUseViewActions.xaml; skipping it leaves nothing
			// to show.
			InitializeComponent();
		}
	}
}
