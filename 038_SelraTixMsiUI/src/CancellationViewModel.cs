using System.Windows.Input;

namespace SelraTix.Msi.UI
{
	/// <summary>
	/// The prompt that asks whether to cancel the update.
	/// </summary>
	public class CancellationViewModel : ObservableObject
	{
		private ICommand? _yesCommand;
		private ICommand? _noCommand;

		public ICommand? YesCommand
		{
			get => _yesCommand;
			set => SetProperty(ref _yesCommand, value);
		}

		public ICommand? NoCommand
		{
			get => _noCommand;
			set => SetProperty(ref _noCommand, value);
		}
	}
}
