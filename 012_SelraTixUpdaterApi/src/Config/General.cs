/*
 * Exposes five string settings from an INI file section, each read by its own key through the
 * inherited ReadAsString when its property is first used.
 */
namespace SelraTix.Updater.Api.Config
{
    public class General : IniFileSection
    {
        private readonly System.Lazy<string> _id;
        private readonly System.Lazy<string> _appName;
        private readonly System.Lazy<string> _appPublisher;
        private readonly System.Lazy<string> _appVersion;
        private readonly System.Lazy<string> _appLogo;
        public General(string filePath) : base(filePath)
        {
            // Lazy runs each lookup at most once, so later edits to the file are not seen, and an
            // exception thrown by the lookup is cached and rethrown on every access.
            _id = new System.Lazy<string>(() => ReadAsString("Id"));
            _appName = new System.Lazy<string>(() => ReadAsString("AppName"));
            _appPublisher = new System.Lazy<string>(() => ReadAsString("AppPublisher"));
            _appVersion = new System.Lazy<string>(() => ReadAsString("AppVersion"));
            _appLogo = new System.Lazy<string>(() => ReadAsString("AppLogo"));
        }
        public string Id => _id.Value;
        public string AppName => _appName.Value;
        public string AppPublisher => _appPublisher.Value;
        public string AppVersion => _appVersion.Value;
        public string AppLogo => _appLogo.Value;
    }
}
