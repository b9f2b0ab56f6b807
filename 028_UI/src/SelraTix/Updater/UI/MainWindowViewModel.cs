/*
 * Supplies the data an updater window binds to: the header text, the application's name,
 * publisher, logo path and offered version, and the page currently shown. The constructor fills
 * these from the updater config and the version it is given, then starts on a landing page. The
 * view model listens to its own change notifications, so that when Content is replaced by a
 * success or failure page, Title follows.
 */
using SelraTix.Updater.Api.Config;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;

namespace SelraTix.Updater.UI
{
    class MainWindowViewModel : BaseViewModel
    {
        private readonly UpdaterConfig _config;

        private string _title;
        private string _appName;
        private string _appPublisher;
        private string _appVersion;
        private string _appLogo;

        private BaseViewModel _content;

        public MainWindowViewModel(UpdaterConfig config, string newVersion)
        {
            _config = config;
            _title = "Update available";
            _appName = config.General.AppName;
            _appPublisher = config.General.AppPublisher;
            // The version shown is the one passed in, not one read from the config.
            _appVersion = newVersion;
            // The logo is resolved against the entry assembly's folder, not the working directory;
            // an absolute AppLogo is returned unchanged by Path.Combine.
            _appLogo = Path.Combine(
                Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),
                config.General.AppLogo);

            _content = new LandingPageViewModel(this);

            // Any other page leaves Title as it was, so going from a failure page back to the
            // landing page keeps "Update failed".
            PropertyChanged += OnPropertyChanged;
        }

        public UpdaterConfig Config => _config;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
        public string AppName
        {
            get => _appName;
            set => SetProperty(ref _appName, value);
        }

        public string AppPublisher
        {
            get => _appPublisher;
            set => SetProperty(ref _appPublisher, value);
        }

        public string AppVersion
        {
            get => _appVersion;
            set => SetProperty(ref _appVersion, value);
        }

        public string AppLogo
        {
            get => _appLogo;
            set => SetProperty(ref _appLogo, value);
        }

        public BaseViewModel Content
        {
            get => _content;
            set => SetProperty(ref _content, value);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Content))
            {
                if (Content is SuccessPageViewModel)
                {
                    Title = "Update successful";
                }
                else if (Content is FailurePageViewModel)
                {
                    Title = "Update failed";
                }
            }
        }
    }
}
