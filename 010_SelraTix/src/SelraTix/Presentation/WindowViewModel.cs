/*
 * Base view model that asks its window to show, hide, close or activate by raising events instead
 * of touching the window itself. Each request method only raises its event, so nothing happens
 * until a handler is attached; the On... methods are empty hooks for subclasses.
 */
using System;
using System.Windows.Input;

namespace SelraTix.Presentation
{
    public abstract class WindowViewModel : NotifyDataErrorInfoSupport, IWindowViewModel
    {
        public event EventHandler ShowWindowRequest;
        public event EventHandler ShowModalWindowRequest;
        public event EventHandler HideEventRequest;
        public event EventHandler CloseWindowRequest;
        public event EventHandler ActivateWindowRequest;

        public WindowViewModel()
        {
            // The command calls the virtual CloseWindow, so an override also runs when the command
            // fires.
            CloseWindowCommand = new CommandDelegate(CloseWindow);
        }

        public ICommand CloseWindowCommand { get; }

        private string _windowTitle;
        public string WindowTitle
        {
            get => _windowTitle;
            set => SetProperty(ref _windowTitle, value);
        }

        public bool IsModal => _isModal;

        private bool _isModal;


        public virtual void ShowWindow() => ShowWindowRequest?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// IsModal becomes true before the event is raised so handlers already see it; nothing here
        /// sets it back to false.
        /// </summary>
        public virtual void ShowModalWindow()
        {
            _isModal = true;
            ShowModalWindowRequest?.Invoke(this, EventArgs.Empty);
        }

        public virtual void HideWindow() => HideEventRequest?.Invoke(this, EventArgs.Empty);

        public virtual void CloseWindow() => CloseWindowRequest?.Invoke(this, EventArgs.Empty);

        public virtual void ActivateWindow() => ActivateWindowRequest?.Invoke(this, EventArgs.Empty);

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
