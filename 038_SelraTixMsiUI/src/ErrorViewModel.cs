namespace SelraTix.Msi.UI
{
	public class ErrorViewModel : ObservableObject
	{
		private string? _error;

		public string? Error
		{
			get => _error;
			set => SetProperty(ref _error, value);
		}
	}
}
