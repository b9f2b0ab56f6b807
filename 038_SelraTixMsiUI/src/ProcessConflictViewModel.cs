namespace SelraTix.Msi.UI
{
	/// <summary>
	/// One running process that blocks the update.
	/// </summary>
	public class ProcessConflictViewModel : ObservableObject
	{
		private int _processId;
		private string? _processName;
		private string? _reason;

		public int ProcessId
		{
			get => _processId;
			set => SetProperty(ref _processId, value);
		}

		public string? ProcessName
		{
			get => _processName;
			set => SetProperty(ref _processName, value);
		}

		public string? Reason
		{
			get => _reason;
			set => SetProperty(ref _reason, value);
		}
	}
}
