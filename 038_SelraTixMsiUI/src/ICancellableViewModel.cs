using System.Windows.Input;

namespace SelraTix.Msi.UI
{
	/// <summary>
	/// A page that can be cancelled; closing the window on it runs its cancel command.
	/// </summary>
	public interface ICancellableViewModel
	{
		ICommand? CancelCommand { get; }
	}
}
