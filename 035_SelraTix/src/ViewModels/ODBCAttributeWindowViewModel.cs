/*
 * Backs a dialog that edits one ODBCAttributeWindowModel. Confirm and cancel both close the
 * window, and only confirm sets Confirmed, so callers read Confirmed afterwards to tell them
 * apart.
 */
using SelraTix.Models;
using SelraTix.Presentation;
using System.Windows.Input;

namespace SelraTix.ViewModels
{
	internal class ODBCAttributeWindowViewModel:WindowViewModel
	{
		public ODBCAttributeWindowViewModel( ODBCAttributeWindowModel attribute )
		{
			SelectedModel = attribute;
			ConfirmCommand = new CommandDelegate( () =>
			{
				// Set before CloseWindow so the flag is already true once the window closes.
				Confirmed = true;
				CloseWindow();
			} );
			CancelCommand = new CommandDelegate( Cancel );
		}
		public ICommand ConfirmCommand
		{
			get;
			private set;
		}

		public ICommand CancelCommand
		{
			get;
			private set;
		}

		public ODBCAttributeWindowModel SelectedModel
		{
			get;
			set;
		}

		public bool Confirmed
		{
			get;
			private set;
		}

		private void Cancel()
		{
			CloseWindow();
		}
	}
}
