using System.Windows.Input;

namespace SelraTix.Msi.UI
{
	/// <summary>
	/// The success page shown when the computer must restart to finish the update.
	/// </summary>
	public class SuccessRestartViewModel : ObservableObject
	{
		private ICommand? _restartCommand;
		private ICommand? _restartLaterCommand;

		public ICommand? RestartCommand
		{
			get => _restartCommand;
			set => SetProperty(ref _restartCommand, value);
		}

		public ICommand? RestartLaterCommand
		{
			get => _restartLaterCommand;
			set => SetProperty(ref _restartLaterCommand, value);
		}
	}
}
