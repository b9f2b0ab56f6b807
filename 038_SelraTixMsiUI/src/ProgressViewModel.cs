using System.Collections.ObjectModel;
using System.Windows.Input;

namespace SelraTix.Msi.UI
{
	/// <summary>
	/// The progress page; Progress runs from 0 to 1 and counts only while IsIndeterminate is false.
	/// </summary>
	public class ProgressViewModel : ObservableObject, ICancellableViewModel
	{
		private string? _status;
		private double _progress;
		private bool _isIndeterminate;
		private bool _isError;
		private ICommand? _cancelCommand;

		public ObservableCollection<ProcessConflictViewModel> ProcessConflicts { get; } = new();

		public string? Status
		{
			get => _status;
			set => SetProperty(ref _status, value);
		}

		public double Progress
		{
			get => _progress;
			set => SetProperty(ref _progress, value);
		}

		public bool IsIndeterminate
		{
			get => _isIndeterminate;
			set => SetProperty(ref _isIndeterminate, value);
		}

		public bool IsError
		{
			get => _isError;
			set => SetProperty(ref _isError, value);
		}

		public ICommand? CancelCommand
		{
			get => _cancelCommand;
			set => SetProperty(ref _cancelCommand, value);
		}
	}
}
