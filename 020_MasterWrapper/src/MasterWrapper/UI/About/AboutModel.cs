/*
 * Supplies the values an about view displays. Each property resolves its service from the default
 * Ioc container on every read and caches nothing. Product name and version come from MwAppInfo.
 * Every license property reads LicenseValidationManager, whose GetLicense stays null until a
 * validation has succeeded, so those values reflect the latest successful validation at the moment
 * of reading.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using System;

namespace MasterWrapper.UI.About {
    public class AboutModel {

        public String Product 
        {
            get => Ioc.Default.GetService<Base.MwAppInfo>().ProductName;
        }

        public String? Version
        {
            get
            {
                var version = Ioc.Default.GetService<Base.MwAppInfo>().Version;
                return $"{version.Major}.{version.Minor}.{version.Build}";
            }
        }

        public String LicenseEdition
        {
            get => Ioc.Default.GetService<SelraTix.Licensing.LicenseValidationManager>().GetLicenseEdition();
        }

        public String LicenseType
        {
            get => Ioc.Default.GetService<SelraTix.Licensing.LicenseValidationManager>().GetLicenseType();
        }

        public int? LicenseCount
        {
            // Null while no validation has succeeded yet.
            get => Ioc.Default.GetService<SelraTix.Licensing.LicenseValidationManager>().GetLicense()?.LicenseCount;
        }

        public String? RegisteredTo
        {
            get => Ioc.Default.GetService<SelraTix.Licensing.LicenseValidationManager>().GetLicense()?.Email;
        }

        public DateTime? ExpirationDate
        {
            get => Ioc.Default.GetService<SelraTix.Licensing.LicenseValidationManager>().GetLicense()?.ExpirationDate;
        }

        public bool ShowSupportExpirationDate
        {
            get
            {
                var license = Ioc.Default.GetService<SelraTix.Licensing.LicenseValidationManager>().GetLicense();
                // True only for a non-trial license that has both ExpirationDate and
                // ExpiresInVersion set. With no license, Type compares as null, which is not
                // Trial, but the null date check then makes the result false.
                return license?.Type != SelraTix.Licensing.LicenseTypes.Trial && license?.ExpirationDate != null && license?.ExpiresInVersion != null;
            }
        }

        public bool ShowTrialExpirationDate
        {
            get
            {
                var license = Ioc.Default.GetService<SelraTix.Licensing.LicenseValidationManager>().GetLicense();
                // Because this requires Trial and the support flag requires not Trial, at most one
                // of the two expiration flags is true.
                return license?.Type == SelraTix.Licensing.LicenseTypes.Trial && license?.ExpirationDate != null;
            }
        }

        public String? Company
        {
            get => Ioc.Default.GetService<SelraTix.Licensing.LicenseValidationManager>().GetLicense()?.Company;
        }

    }
}
