using System.Collections;
using System.Windows.Input;

namespace SelraTix.Msi.UI
{
	public class SuccessViewModel : ObservableObject
	{
		private string? _message;
		private IEnumerable? _appsToStart;
		private ICommand? _startAppCommand;

		public string? Message
		{
			get => _message;
			set => SetProperty(ref _message, value);
		}

		/// <summary>
		/// The apps the user may start now that the install has succeeded, each shown by its DisplayName.
		/// </summary>
		public IEnumerable? AppsToStart
		{
			get => _appsToStart;
			set => SetProperty(ref _appsToStart, value);
		}

		/// <summary>
		/// Starts the app of AppsToStart it is given.
		/// </summary>
		public ICommand? StartAppCommand
		{
			get => _startAppCommand;
			set => SetProperty(ref _startAppCommand, value);
		}
	}
}
