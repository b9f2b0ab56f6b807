/*
 * Exposes the [App] section of the updater INI file as read-only string properties. Each property
 * wraps a Lazy<string> that calls the inherited ReadAsString on first access and then returns the
 * cached value. A value changed in the file after that first read is not seen by the same
 * instance. UpdaterConfig creates one instance per config object.
 */
using System;

namespace SelraTix.Updater.Api.Config
{
    public class App : IniFileSection
    {
        private readonly Lazy<string> _id;
        private readonly Lazy<string> _name;
        private readonly Lazy<string> _publisher;
        private readonly Lazy<string> _publisherUrl;
        private readonly Lazy<string> _version;
        private readonly Lazy<string> _versionUrl;
        private readonly Lazy<string> _tncUrl;
        private readonly Lazy<string> _description;
        private readonly Lazy<string> _logo;
        private readonly Lazy<string> _primaryAccent;

        /// <summary>
        /// The constructor only registers the readers, so no file access happens here.
        /// Lazy&lt;T&gt; built from a delegate, in its default mode, runs that delegate once even
        /// when several threads read the property for the first time together.
        /// </summary>
        public App(string filePath) : base(filePath)
        {
            _id = new Lazy<string>(() => ReadAsString("Id"));
            _name = new Lazy<string>(() => ReadAsString("Name"));
            _publisher = new Lazy<string>(() => ReadAsString("Publisher"));
            _publisherUrl = new Lazy<string>(() => ReadAsString("PublisherUrl"));
            _version = new Lazy<string>(() => ReadAsString("Version"));
            _versionUrl = new Lazy<string>(() => ReadAsString("VersionUrl"));
            _tncUrl = new Lazy<string>(() => ReadAsString("TncUrl"));
            _description = new Lazy<string>(() => ReadAsString("Description"));
            _logo = new Lazy<string>(() => ReadAsString("Logo"));
            _primaryAccent = new Lazy<string>(() => ReadAsString("PrimaryAccent"));
        }

        /// <summary>
        /// Id feeds the named-pipe names in UpdaterClient and the application-data folder in
        /// TemporaryDirectory. Together with Version, it also forms the User-Agent sent by
        /// LatestVersionInfoResolver.
        /// </summary>
        public string Id
        {
            get { return _id.Value; }
        }

        public string Name
        {
            get { return _name.Value; }
        }

        public string Publisher
        {
            get { return _publisher.Value; }
        }

        public string PublisherUrl
        {
            get { return _publisherUrl.Value; }
        }

        public string Version
        {
            get { return _version.Value; }
        }

        public string VersionUrl
        {
            get { return _versionUrl.Value; }
        }

        public string TncUrl
        {
            get { return _tncUrl.Value; }
        }

        public string Description
        {
            get { return _description.Value; }
        }

        public string Logo
        {
            get { return _logo.Value; }
        }

        public string PrimaryAccent
        {
            get { return _primaryAccent.Value; }
        }
    }
}
