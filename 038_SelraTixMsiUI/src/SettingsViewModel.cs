namespace SelraTix.Msi.UI
{
	/// <summary>
	/// The update settings the user can switch: automatic updates and update notifications.
	/// </summary>
	public class SettingsViewModel : ObservableObject
	{
		private bool _autoUpdates;
		private bool _notifications;

		public bool AutoUpdates
		{
			get => _autoUpdates;
			set => SetProperty(ref _autoUpdates, value);
		}

		public bool Notifications
		{
			get => _notifications;
			set => SetProperty(ref _notifications, value);
		}
	}
}
