namespace SelraTix.Msi.UI
{
	/// <summary>
	/// The installer window: the installer pane with its current page, and the update settings.
	/// </summary>
	public class InstallerWindowViewModel : ObservableObject
	{
		private bool _canChangeSettings;

		public InstallerViewModel Installer { get; } = new();

		public SettingsViewModel Settings { get; } = new();

		public bool CanChangeSettings
		{
			get => _canChangeSettings;
			set => SetProperty(ref _canChangeSettings, value);
		}
	}
}
