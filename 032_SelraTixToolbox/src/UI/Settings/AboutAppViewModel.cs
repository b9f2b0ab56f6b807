/*
 * Shows the product name, the entry assembly's version and the current license details, each as an
 * observable property generated from the underscore fields below. The constructor sets product and
 * version once and then calls InitLicenseFields to load the license. The ChangeLicense command
 * opens the activation dialog and, after it closes, calls InitLicenseFields again so that a newly
 * activated license appears on the page. The license fields stay null until GetLicense returns a
 * license. If a later call returns null, the values already shown are kept.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Licensing;
using SelraTix.WinUI.Commons.Dialogs;

namespace SelraTix.Toolbox.UI.Settings
{
    internal partial class AboutAppViewModel : ObservableObject
    {
        private readonly LicenseManager _licenseManager;
        private readonly IDialogManager _dialogManager;

        /// <summary>
        /// Each field marked this way gets a generated public property, such as Product from
        /// _product, that raises PropertyChanged when its value changes.
        /// </summary>
        [ObservableProperty]
        private string _product;
        [ObservableProperty]
        private string _version;
        [ObservableProperty]
        private string? _licenseEdition;
        [ObservableProperty]
        private string? _licenseType;
        [ObservableProperty]
        private int? _licenseCount;
        [ObservableProperty]
        private string? _companyLicensedTo;
        [ObservableProperty]
        private string? _emailRegisteredTo;
        [ObservableProperty]
        private DateTime? _supportExpires;

        public AboutAppViewModel(
            LicenseManager licenseManager, 
            IDialogManager dialogManager)
        {
            _licenseManager = licenseManager;
            _dialogManager = dialogManager;

            Product = "SelraTix Toolbox";
            Version version = Assembly.GetEntryAssembly().GetName().Version;
            Version = version.Major + "." + version.Minor + "." + version.Build;

            InitLicenseFields();
        }

        /// <summary>
        /// Any edition other than Trial, Pro or SP, including values added later, is displayed as
        /// "Community".
        /// </summary>
        private static string FormatLicenseEdition(LicenseEdition licenseEdition)
        {
            switch (licenseEdition)
            {
                case SelraTix.Licensing.LicenseEdition.Trial:
                    return "Trial";
                case SelraTix.Licensing.LicenseEdition.Pro:
                    return "Professional";
                case SelraTix.Licensing.LicenseEdition.SP:
                    return "Service Provider";
                default:
                    return "Community";
            }
        }

        /// <summary>
        /// The Trial check runs first, so a trial license reads "Trial | Per-user" whatever its
        /// LicenseType is. Types other than Perpetual and Subscription fall through to "Community".
        /// </summary>
        private static string FormatLicenseType(License license)
        {
            if (license.Edition == SelraTix.Licensing.LicenseEdition.Trial)
            {
                return "Trial | Per-user";
            }
            else if (license.LicenseType == SelraTix.Licensing.LicenseType.Perpetual)
            {
                return "Perpetual | Per-user";
            }
            else if (license.LicenseType == SelraTix.Licensing.LicenseType.Subscription)
            {
                return "Subscription | Per-user";
            }
            else
            {
                return "Community";
            }
        }

        private void InitLicenseFields()
        {
            // All the properties are assigned together from one license so that they never mix
            // values from two licenses.
            License license = _licenseManager.GetLicense();
            if (license != null)
            {
                LicenseEdition = FormatLicenseEdition(license.Edition);
                LicenseType = FormatLicenseType(license);
                LicenseCount = license.LicenseCount; 
                CompanyLicensedTo = license.Company;
                EmailRegisteredTo = license.Email;
                SupportExpires = license.ExpirationDate;
            }
        }

        [RelayCommand]
        private async Task ChangeLicense()
        {
            var activateLicenseViewModel = Ioc.Default.GetService<ActivateLicenseViewModel>();
            await _dialogManager.ShowDialogAsync(activateLicenseViewModel);
            // This runs only after the awaited dialog has closed, so it reads whatever license the
            // dialog activated.
            InitLicenseFields();
        }
    }
}
