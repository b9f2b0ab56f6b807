/*
 * Holds one filter criterion as three independent settings: which installed-product property to
 * test, how to compare it, and the text to compare against; nothing here validates, combines or
 * applies them.
 */
namespace MasterWrapper.AppDeployToolkit
{
    public class RemoveMsiUsingProductNameFilterScript

    {
        public enum RemoveMsiUsingProductNameFilterProperty
        {
            DisplayName,
            DisplayVersion,
            InstallDate,
            InstallLocation,
            InstallSource,
            Is64BitApplication,
            ProductCode,
            Publisher,
            UninstallString
        }

        public enum RemoveMsiUsingProductNameFilterMatchType
        {
            Contains,
            Exact,
            RegEx,
            WildCard
        }

        /// <summary>
        /// Nullable so that an unset property stays null instead of silently becoming DisplayName,
        /// the enum's zero value.
        /// </summary>
        private RemoveMsiUsingProductNameFilterProperty? _property;
        public RemoveMsiUsingProductNameFilterProperty? Property
        {
            get { return _property; }
            set { _property = value; }
        }

        /// <summary>
        /// Nullable for the same reason: unset stays null rather than defaulting to Contains.
        /// </summary>
        private RemoveMsiUsingProductNameFilterMatchType? _matchType;
        public RemoveMsiUsingProductNameFilterMatchType? MatchType
        {
            get { return _matchType; }
            set { _matchType = value; }
        }

        private string _value;
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
