/*
 * Window view model contract. The Show, ShowModal, Hide, Close and Activate methods sit beside
 * request events of matching intent that a view can subscribe to. The OnWindow methods receive the
 * window's activation and closing lifecycle.
 */
using System;

namespace SelraTix.Presentation
{
	public interface IWindowViewModel
	{
		event EventHandler ShowWindowRequest;
		event EventHandler ShowModalWindowRequest;
		event EventHandler HideEventRequest;
		event EventHandler CloseWindowRequest;
		event EventHandler ActivateWindowRequest;
		string WindowTitle { get; set; }
		bool IsModal { get; }
		void ShowWindow();
		void ShowModalWindow();
		void HideWindow();
		void CloseWindow();
		void ActivateWindow();
		void OnWindowActivated();
		void OnWindowClosing();
		void OnWindowClosed();
	}
}
