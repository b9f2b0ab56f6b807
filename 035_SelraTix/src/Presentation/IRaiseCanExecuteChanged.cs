/*
 * Contract for commands that can be told to raise their can-execute-changed notification.
 */
namespace SelraTix.Presentation
{
	public interface IRaiseCanExecuteChanged
	{
		void RaiseCanExecuteChanged();
	}
}
