using System.Security;

using SelraTix.Commons.Config;

namespace SelraTix.Signature
{
    /// <summary>
    /// The signing choices kept between runs (signing.config beside the program, the user's copy
    /// under %AppData%\SelraTix): whether packages are signed on save, the signing method and its
    /// values. The certificate password is kept in memory only.
    /// </summary>
    public class SigningSettings : AppSettingsConfig
    {
        private SecureString _certificatePassword;

        public SigningSettings()
            : base(null, "signing.config", @"%AppData%\SelraTix\signing.config")
        {
        }

        public bool? EnableSigning
        {
            get => Get<bool?>();
            set => Set(value);
        }

        /// <summary>
        /// Type name of the signing method view model chosen last; empty for none.
        /// </summary>
        public string SelectedSigningMethod
        {
            get => Get<string>();
            set => Set(value);
        }

        public string CertificatePath
        {
            get => Get<string>();
            set => Set(value);
        }

        public SecureString CertificatePassword
        {
            get => _certificatePassword;
            set => _certificatePassword = value;
        }

        public string CertificateThumbprint
        {
            get => Get<string>();
            set => Set(value);
        }

        public string TimeStampServerUrl
        {
            get => Get<string>();
            set => Set(value);
        }

        public string TrustedSigningEndpoint
        {
            get => Get<string>();
            set => Set(value);
        }

        public string TrustedSigningAccountName
        {
            get => Get<string>();
            set => Set(value);
        }

        public string TrustedSigningCertProfileName
        {
            get => Get<string>();
            set => Set(value);
        }

        public string TrustedSigningCorrelationId
        {
            get => Get<string>();
            set => Set(value);
        }
    }
}
