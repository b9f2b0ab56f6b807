namespace BriroVex.Models
{
    using System.Drawing;
    using SelraTix.Presentation;

    /// <summary>
    /// One application found among the captured changes, as the build step shows and edits it: the
    /// values the package is built with beside the ones captured (Captured*), which telemetry reports.
    /// Name, Version and Vendor become the product name, version and manufacturer, so they are
    /// required.
    /// </summary>
    public class ApplicationInfoModel : NotifyDataErrorInfoSupport
    {
        private string _name;
        private string _packageName;
        private string _packageDisplayName;
        private string _version;
        private string _vendor;
        private Icon _icon;

        [PropertyValidator(Validator = typeof(FieldRequiredValidator), Error = "Name is required.", UpdateSourceOnError = true)]
        public string Name
        {
            get => _name;
            set => SetPropertyWithValidaton(ref _name, value);
        }

        public string CapturedName { get; set; }

        public string PackageName
        {
            get => _packageName;
            set => SetProperty(ref _packageName, value);
        }

        public string PackageDisplayName
        {
            get => _packageDisplayName;
            set => SetProperty(ref _packageDisplayName, value);
        }

        [PropertyValidator(Validator = typeof(FieldRequiredValidator), Error = "Version is required.", UpdateSourceOnError = true)]
        public string Version
        {
            get => _version;
            set => SetPropertyWithValidaton(ref _version, value);
        }

        public string CapturedVersion { get; set; }

        [PropertyValidator(Validator = typeof(FieldRequiredValidator), Error = "Vendor is required.", UpdateSourceOnError = true)]
        public string Vendor
        {
            get => _vendor;
            set => SetPropertyWithValidaton(ref _vendor, value);
        }

        public string CapturedVendor { get; set; }

        public bool IsMsix { get; set; }

        public Icon Icon
        {
            get => _icon;
            set => SetProperty(ref _icon, value);
        }
    }
}
