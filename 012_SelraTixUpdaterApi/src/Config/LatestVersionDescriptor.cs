/*
 * Holds the [LatestVersionDescriptor] section: the address of the latest-version metadata and the
 * regular expressions that LatestVersionInfoResolver runs over that response to pull out each
 * field. As in App, every value is read once through Lazy<string> and cached for the life of the
 * instance, so edits to the file after the first read are not seen.
 */
using System;

namespace SelraTix.Updater.Api.Config
{
    public class LatestVersionDescriptor : IniFileSection
    {
        private readonly Lazy<string> _url;

        /// <summary>
        /// Each matcher is a regex pattern. Its whole first match in the response body, not a
        /// capture group, becomes the field value.
        /// </summary>
        private readonly Lazy<string> _appNameMatcher;
        private readonly Lazy<string> _publisherMatcher;
        private readonly Lazy<string> _publisherUrlMatcher;
        private readonly Lazy<string> _versionMatcher;
        private readonly Lazy<string> _versionUrlMatcher;
        private readonly Lazy<string> _tncUrlMatcher;
        private readonly Lazy<string> _descriptionMatcher;
        private readonly Lazy<string> _installerUrlMatcher;
        private readonly Lazy<string> _checkSumMatcher;

        public LatestVersionDescriptor(string file) : base(file)
        {
            // Url must be an absolute https address; the resolver rejects anything else with
            // InvalidLatestVersionInfo before making a request.
            _url = new Lazy<string>(() => ReadAsString("Url"));

            _appNameMatcher = new Lazy<string>(() => ReadAsString("AppNameMatcher"));
            _publisherMatcher = new Lazy<string>(() => ReadAsString("PublisherMatcher"));
            _publisherUrlMatcher = new Lazy<string>(() => ReadAsString("PublisherUrlMatcher"));

            // Only VersionMatcher, InstallerUrlMatcher and CheckSumMatcher must produce a
            // non-empty match, or the resolver fails the request. The other matchers may match
            // nothing and simply leave their field empty.
            _versionMatcher = new Lazy<string>(() => ReadAsString("VersionMatcher"));
            _versionUrlMatcher = new Lazy<string>(() => ReadAsString("VersionUrlMatcher"));
            _tncUrlMatcher = new Lazy<string>(() => ReadAsString("TncUrlMatcher"));
            _descriptionMatcher = new Lazy<string>(() => ReadAsString("DescriptionMatcher"));

            _installerUrlMatcher = new Lazy<string>(() => ReadAsString("InstallerUrlMatcher"));

            _checkSumMatcher = new Lazy<string>(() => ReadAsString("CheckSumMatcher"));
        }

        public string Url
        {
            get { return _url.Value; }
        }

        public string AppNameMatcher
        {
            get { return _appNameMatcher.Value; }
        }

        public string PublisherMatcher
        {
            get { return _publisherMatcher.Value; }
        }

        public string PublisherUrlMatcher
        {
            get { return _publisherUrlMatcher.Value; }
        }

        public string VersionMatcher
        {
            get { return _versionMatcher.Value; }
        }

        public string VersionUrlMatcher
        {
            get { return _versionUrlMatcher.Value; }
        }

        public string TncUrlMatcher
        {
            get { return _tncUrlMatcher.Value; }
        }

        public string DescriptionMatcher
        {
            get { return _descriptionMatcher.Value; }
        }

        public string InstallerUrlMatcher
        {
            get { return _installerUrlMatcher.Value; }
        }

        public string CheckSumMatcher
        {
            get { return _checkSumMatcher.Value; }
        }
    }
}
