/*
 * A base view model that asks its view to show, hide, close or activate the window by raising
 * events. A listening view does the actual window work. It also offers a bindable title and a
 * close command, and the On methods are empty hooks for subclasses to override.
 */
using System;
using System.Windows.Input;
using Welmevo.MwWizard.Commons;

namespace SelraTix.Presentation
{
	public abstract class WindowViewModel : NotifyDataErrorInfoSupport, IWindowViewModel
	{
		private string _windowTitle;
		private bool _isModal;

		public event EventHandler ShowWindowRequest;
		public event EventHandler ShowModalWindowRequest;
		public event EventHandler HideEventRequest;
		public event EventHandler CloseWindowRequest;
		public event EventHandler ActivateWindowRequest;

		public WindowViewModel()
			: base()
		{
			// The command calls the virtual CloseWindow, so a subclass override also applies to
			// the command.
			CloseWindowCommand = new CommandDelegate(CloseWindow);
		}

		public ICommand CloseWindowCommand { get; }


		public string WindowTitle
		{
			get => _windowTitle;
			set => SetProperty(ref _windowTitle, value);
		}

		public bool IsModal => _isModal;

		public virtual void ShowWindow()
		{
			ShowWindowRequest?.Invoke(this, EventArgs.Empty);
		}

		public virtual void ShowModalWindow()
		{
			// IsModal becomes true here and nothing in this class sets it back.
			_isModal = true;
			ShowModalWindowRequest?.Invoke(this, EventArgs.Empty);
		}

		public virtual void HideWindow()
		{
			HideEventRequest?.Invoke(this, EventArgs.Empty);
		}

		public virtual void CloseWindow()
		{
			CloseWindowRequest?.Invoke(this, EventArgs.Empty);
		}

		public virtual void ActivateWindow()
		{
			ActivateWindowRequest?.Invoke(this, EventArgs.Empty);
		}

		public virtual void OnWindowActivated()
		{
		}

		public virtual void OnWindowClosing()
		{
		}

		public virtual void OnWindowClosed()
		{
		}
	}
}
