namespace SelraTix.Msi.UI
{
	public class SuccessViewModel : ObservableObject
	{
		private string? _message;

		public string? Message
		{
			get => _message;
			set => SetProperty(ref _message, value);
		}
	}
}
