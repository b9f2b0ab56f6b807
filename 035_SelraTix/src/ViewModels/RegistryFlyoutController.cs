/*
 * Holds the open or closed state of the registry flyout as a bindable property, with one command
 * to open it and one to close it.
 */
using System.Runtime.CompilerServices;
using SelraTix.Presentation;
using MahApps.Metro.IconPacks;
using SelraTix.Models;
using SelraTix.Commons;
using System.Windows.Input;

namespace SelraTix.ViewModels
{
	public class RegistryFlyoutController : NotifyPropertyChangedSupport
	{
		public RegistryFlyoutController()
		{
			OpenFlyoutCommand = new CommandDelegate(OpenFlyout);
			CloseFlyoutCommand = new CommandDelegate(CloseFlyout);
		}

		#region properties

		private bool isFlyoutOpened;

		public bool IsFlyoutOpened
		{
			get => isFlyoutOpened;
			// SetProperty stores the value and handles the change notification for bindings.
			set => SetProperty(ref isFlyoutOpened, value, nameof(IsFlyoutOpened));
		}

		#endregion

		#region methods

		private void OpenFlyout()
		{
			IsFlyoutOpened = true;
		}

		/// <summary>
		/// This method is public, so code can close the flyout directly as well as through
		/// CloseFlyoutCommand.
		/// </summary>
		public void CloseFlyout()
		{
			IsFlyoutOpened = false;
		}

		#endregion

		#region commands

		public ICommand OpenFlyoutCommand { get; private set; }
		public ICommand CloseFlyoutCommand { get; private set; }

		#endregion
	}
}
