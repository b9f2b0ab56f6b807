/*
 * Shows the product name, version and current license details for an About view, using observable
 * properties generated from the annotated fields. The constructor sets the name and version, then
 * InitLicenseFields copies the LicenseManager's license into the display fields and maps its
 * edition and type to labels. ChangeLicense opens the activation dialog and then reads the license
 * again.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Licensing;
using SelraTix.WPF.Commons;
using Wpf.Ui;

namespace SelraTix.Toolbox.ViewModels
{
    internal partial class AboutApp : ObservableObject
    {
        private readonly LicenseManager _licenseManager;

        private readonly IContentDialogService _contentDialogService;

        [ObservableProperty]
        private string? _product;

        [ObservableProperty]
        private string? _version;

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

        public AboutApp(LicenseManager licenseManager, IContentDialogService contentDialogService)
        {
            _licenseManager = licenseManager;
            _contentDialogService = contentDialogService;

            Product = "SelraTix Toolbox";

            var version = Assembly.GetEntryAssembly()!.GetName().Version!;
            Version = $"{version.Major}.{version.Minor}.{version.Build}";

            InitLicenseFields();
        }

        /// <summary>
        /// When GetLicense returns null, no field is assigned and each one keeps the value it
        /// already had.
        /// </summary>
        private void InitLicenseFields()
        {
            var license = _licenseManager.GetLicense();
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

        private string FormatLicenseEdition(SelraTix.Licensing.LicenseEdition licenseEdition)
        {
            if (licenseEdition == SelraTix.Licensing.LicenseEdition.Trial)
            {
                return "Trial";
            }
            // Pro, Standard and Floating all display as Professional, and any edition not matched
            // here displays as Community.
            if (licenseEdition == SelraTix.Licensing.LicenseEdition.Pro || licenseEdition == SelraTix.Licensing.LicenseEdition.Standard || licenseEdition == SelraTix.Licensing.LicenseEdition.Floating)
            {
                return "Professional";
            }
            else if (licenseEdition == SelraTix.Licensing.LicenseEdition.SP)
            {
                return "Service Provider";
            }
            else
            {
                return "Community";
            }
        }

        /// <summary>
        /// Edition is checked before Type, so a Trial license reports "Trial | Per-user" whatever
        /// its Type is; a Type other than Perpetual or Subscription yields "Community".
        /// </summary>
        private string FormatLicenseType(License license)
        {
            if (license.Edition == SelraTix.Licensing.LicenseEdition.Trial)
            {
                return "Trial | Per-user";
            }
            else if (license.Type == SelraTix.Licensing.LicenseType.Perpetual)
            {
                return $"Perpetual | Per-user";
            }
            else if (license.Type == SelraTix.Licensing.LicenseType.Subscription)
            {
                return $"Subscription | Per-user";
            }
            else
            {
                return "Community";
            }
        }

        [RelayCommand]
        private async Task ChangeLicense()
        {
            // The fields are refreshed only after the dialog task completes, so they show a
            // license activated inside the dialog.
            await _contentDialogService.ShowActivateLicenseDialogAsync();
            InitLicenseFields();
        }
    }
}
