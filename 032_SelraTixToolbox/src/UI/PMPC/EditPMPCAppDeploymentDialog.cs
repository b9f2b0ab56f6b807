/*
 * XAML user control that exposes its DataContext as a PMPCAppDeployment model.
 */
namespace SelraTix.Toolbox.UI.PMPC;

public partial class EditPMPCAppDeploymentDialog : Microsoft.UI.Xaml.Controls.UserControl
{
	public EditPMPCAppDeploymentDialog()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Null when DataContext is unset or holds another type.
	/// </summary>
	internal PMPCAppDeployment? ViewModel => DataContext as PMPCAppDeployment;
}
