using SelraTix.Commons.Config;

namespace SelraTix.Signature
{
    /// <summary>
    /// The signing choices kept between runs (signing.config beside the program, the user's copy under
    /// %AppData%\SelraTix): the signing method, the timestamp server and the Azure Artifact Signing
    /// account.
    /// </summary>
    public class SigningSettings : AppSettingsConfig
    {
        public SigningSettings()
            : base(null, "signing.config", @"%AppData%\SelraTix\signing.config")
        {
        }

        /// <summary>
        /// Config name of the chosen signing method; empty for none.
        /// </summary>
        public string SigningMethod
        {
            get => Get<string>();
            set => Set(nameof(SigningMethod), value);
        }

        public string TimeStampServerUrl
        {
            get => Get<string>();
            set => Set(nameof(TimeStampServerUrl), value);
        }

        public string TrustedSigningEndpoint
        {
            get => Get<string>();
            set => Set(nameof(TrustedSigningEndpoint), value);
        }

        public string TrustedSigningAccountName
        {
            get => Get<string>();
            set => Set(nameof(TrustedSigningAccountName), value);
        }

        public string TrustedSigningCertProfileName
        {
            get => Get<string>();
            set => Set(nameof(TrustedSigningCertProfileName), value);
        }

        public string TrustedSigningCorrelationId
        {
            get => Get<string>();
            set => Set(nameof(TrustedSigningCorrelationId), value);
        }
    }
}
