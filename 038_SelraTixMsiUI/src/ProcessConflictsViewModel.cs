using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SelraTix.Updater.Api;

namespace SelraTix.Msi.UI
{
	/// <summary>
	/// The page listing the running processes that block the update; Conflicts is the last list reported.
	/// </summary>
	public class ProcessConflictsViewModel : ObservableObject, ICancellableViewModel
	{
		private string? _message;
		private ProcessConflict[] _conflicts = Array.Empty<ProcessConflict>();
		private ICommand? _confirmCommand;
		private ICommand? _cancelCommand;

		public ObservableCollection<ProcessConflictViewModel> ProcessConflicts { get; } = new();

		public string? Message
		{
			get => _message;
			set => SetProperty(ref _message, value);
		}

		public ProcessConflict[] Conflicts
		{
			get => _conflicts;
			set => SetProperty(ref _conflicts, value);
		}

		public ICommand? ConfirmCommand
		{
			get => _confirmCommand;
			set => SetProperty(ref _confirmCommand, value);
		}

		public ICommand? CancelCommand
		{
			get => _cancelCommand;
			set => SetProperty(ref _cancelCommand, value);
		}
	}
}
