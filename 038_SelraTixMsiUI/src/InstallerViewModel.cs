namespace SelraTix.Msi.UI
{
	/// <summary>
	/// The app being installed and the page (view model) the window shows for it.
	/// </summary>
	public class InstallerViewModel : ObservableObject
	{
		private AppInfo? _appInfo;
		private ObservableObject? _content;

		public AppInfo? AppInfo
		{
			get => _appInfo;
			set => SetProperty(ref _appInfo, value);
		}

		public ObservableObject? Content
		{
			get => _content;
			set
			{
				if (SetProperty(ref _content, value))
				{
					OnPropertyChanged(nameof(ShowsSettings));
				}
			}
		}

		/// <summary>
		/// The settings are offered on the pages that ask for them.
		/// </summary>
		public bool ShowsSettings => _content is ISettingsViewModelAware;
	}
}
