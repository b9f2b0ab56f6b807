/*
 * Exposes read-only values for an About view: a product name and version fixed at construction,
 * plus license details turned into display text. Every license property looks up the
 * LicenseManager through DependencyManager and calls GetLicense on each read, so values follow the
 * current license rather than a snapshot. A missing license shows as "Community", null or false.
 */
using SelraTix.Commons;
using SelraTix.Licensing;
using System;

namespace SelraTix.Models
{
    public class AboutModel
    {
        public AboutModel(string product, string version)
        {
            Product = product;
            Version = version;
        }

        public string Product { get; }
        public string Version { get; }

        /// <summary>
        /// Maps the license edition to a label; with no license, or an edition other than Trial,
        /// Pro or SP, the result is "Community".
        /// </summary>
        public string LicenseEdition
        {
            get
            {
                License license = DependencyManager.Find<LicenseManager>().GetLicense();
                if (license != null && license.Edition == Licensing.LicenseEdition.Trial)
                {
                    return "Trial";
                }
                else if (license?.Edition == Licensing.LicenseEdition.Pro)
                {
                    return "Professional";
                }
                else if (license?.Edition == Licensing.LicenseEdition.SP)
                {
                    return "Service Provider";
                }
                return "Community";
            }
        }

        /// <summary>
        /// Trial is checked before the license type, so a trial license reads "Trial | Per-user"
        /// whatever its LicenseType; a license that is neither trial, Perpetual nor Subscription
        /// falls through to "Community".
        /// </summary>
        public string LicenseType
        {
            get
            {
                License license = DependencyManager.Find<LicenseManager>().GetLicense();
                if (license == null)
                {
                    return "Community";
                }
                else if (license != null && license.Edition == Licensing.LicenseEdition.Trial)
                {
                    return "Trial | Per-user";
                }
                else if(license != null && license.LicenseType == Licensing.LicenseType.Perpetual)
                {
                    return "Perpetual | Per-user";
                }
                else if (license?.LicenseType == Licensing.LicenseType.Subscription)
                {
                    return "Subscription | Per-user";
                }
                return "Community";
            }
        }

        /// <summary>
        /// Null when no license is present, so a view can tell an absent count from zero.
        /// </summary>
        public int? LicenseCount
        {
            get { return DependencyManager.Find<LicenseManager>().GetLicense()?.LicenseCount; }
        }

        /// <summary>
        /// Falls back to "Community" both when there is no license and when the license has no
        /// company; RegisteredTo does the same with the email.
        /// </summary>
        public string Company
        {
            get { return DependencyManager.Find<LicenseManager>().GetLicense()?.Company ?? "Community"; }
        }

        public string RegisteredTo
        {
            get { return DependencyManager.Find<LicenseManager>().GetLicense()?.Email ?? "Community"; }
        }

        public DateTime? ExpirationDate
        {
            get { return DependencyManager.Find<LicenseManager>().GetLicense()?.ExpirationDate; }
        }

        /// <summary>
        /// True only for a non-trial license with an expiration date and a non-null
        /// ExpiresInVersion; for example, a Pro license with a date but no ExpiresInVersion gives
        /// false.
        /// </summary>
        public bool ShowSupportExpirationDate
        {
            get
            {
                License license = DependencyManager.Find<LicenseManager>().GetLicense();
                if (license == null)
                {
                    return false;
                }
                else if (license != null && license.Edition != Licensing.LicenseEdition.Trial && license.ExpirationDate.HasValue && license != null && license.ExpiresInVersion != null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True only for a Trial license that carries an expiration date, so this flag and
        /// ShowSupportExpirationDate are never both true.
        /// </summary>
        public bool ShowTrialExpirationDate
        {
            get
            {
                License license = DependencyManager.Find<LicenseManager>().GetLicense();
                if (license == null)
                {
                    return false;
                }
                else if (license != null && license.Edition == Licensing.LicenseEdition.Trial && license != null && license.ExpirationDate.HasValue)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True whenever GetLicense returns any license, trial included.
        /// </summary>
        public bool IsLicensed
        {
            get { return DependencyManager.Find<LicenseManager>().GetLicense() != null; }
        }
    }
}
