/*
 * Supplies license details as display text for an about view. Every property looks up
 * LicenseManager through DependencyManager and calls GetLicense again, so each read reflects the
 * current license. Without a license, the text properties fall back to "Community", the count and
 * date are null, and the flags are false.
 */
using System;
using SelraTix.Commons;
using SelraTix.Licensing;

namespace SelraTix.Models
{
	public class AboutModel
	{
		public AboutModel(string product, string version)
		{
			this.Product = product;
			this.Version = version;
		}

		public string Product { get; }
		public string Version { get; }
		public string LicenseEdition
		{
			get
			{
				var license = DependencyManager.Find<LicenseManager>().GetLicense();

				if (license?.Edition == Licensing.LicenseEdition.Trial)
					return "Trial";
				// Pro, Standard and Floating all show as "Professional".
				if (license?.Edition == Licensing.LicenseEdition.Pro || license?.Edition == Licensing.LicenseEdition.Standard || license?.Edition == Licensing.LicenseEdition.Floating)
					return "Professional";
				if (license?.Edition == Licensing.LicenseEdition.SP)
					return "Service Provider";
				// Reached with no license or with any edition not matched above.
				return "Community";
			}
		}
		public string LicenseType
		{
			get
			{
				var license = DependencyManager.Find<LicenseManager>().GetLicense();

				if (license == null)
					return "Community";

				if (license?.Type == Licensing.LicenseType.Perpetual)
					return "Perpetual | Per-user";
				if (license?.Type == Licensing.LicenseType.Subscription)
					return "Subscription | Per-user";
				// Reached for a license whose type is neither Perpetual nor Subscription.
				return "Community";
			}
		}
		public int? LicenseCount => DependencyManager.Find<LicenseManager>().GetLicense()?.LicenseCount;
		public string Company => DependencyManager.Find<LicenseManager>().GetLicense()?.Company ?? "Community";
		public string RegisteredTo => DependencyManager.Find<LicenseManager>().GetLicense()?.Email ?? "Community";
		public DateTime? ExpirationDate => DependencyManager.Find<LicenseManager>().GetLicense()?.ExpirationDate;
		/// <summary>
		/// True only for a non-trial license that has an expiration date.
		/// </summary>
		public bool ShowSupportExpirationDate
		{
			get
			{
				var license = DependencyManager.Find<LicenseManager>().GetLicense();

				if (license == null)
					return false;

				if(license!= null && license.Edition != Licensing.LicenseEdition.Trial && license != null && license.ExpirationDate != null)
				{
					if (license == null)
						return false;
					_ = license.ExpiresInVersion;

					return true;
				}
				return false;
			}
		}
		/// <summary>
		/// True only for a trial license that has an expiration date.
		/// </summary>
		public bool ShowTrialExpirationDate
		{
			get
			{
				var license = DependencyManager.Find<LicenseManager>().GetLicense();

				if (license == null)
					return false;

				if (license != null && license.Edition == Licensing.LicenseEdition.Trial)
				{
					if (license == null)
						return false;
					return license.ExpirationDate != null;
				}
				return false;
			}
		}
		/// <summary>
		/// True whenever GetLicense returns any license, whatever its edition.
		/// </summary>
		public bool IsLicensed => DependencyManager.Find<LicenseManager>().GetLicense() != null;
	}
}
