/*
 * Signing method that selects a certificate by thumbprint, saves that thumbprint to the shared
 * signing settings and signs a file with SignTool. The Thumbprint validators cooperate through the
 * _certificate field. The readability check looks the certificate up and caches it, the validity
 * and private-key checks inspect the cached instance, and the existence check reports whether one
 * was cached, then disposes and clears it. The existence check can therefore pass only after the
 * readability check has run on the same value. Without that final check a looked-up certificate
 * would stay undisposed between validations.
 */
using SelraTix.Commons;
using SelraTix.Presentation;
using SelraTix.Signature;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;

namespace SelraTix.UI.MSISigning
{
    internal class CertificateThumbprintViewModel : SigningMethodViewModel
    {
        private string _thumbprint;
        /// <summary>
        /// Certificate cached by the readability validator for the later Thumbprint checks; the
        /// existence validator disposes it and resets it to null.
        /// </summary>
        private X509Certificate2 _certificate;

        public CertificateThumbprintViewModel(SigningSettings signingSettingsConfig) : base(signingSettingsConfig)
        {
            // Only the thumbprint is taken here; the timestamp URL is loaded by the base
            // constructor.
            _thumbprint = signingSettingsConfig.CertificateThumbprint;
        }

        [PropertyValidator(nameof(Thumbprint), Validator = typeof(FieldRequiredValidator), Error = "Thumbprint is required.", UpdateSourceOnError = true)]
        [PropertyValidator(nameof(Thumbprint), Validator = typeof(CertificateIsReadableValidator), Error = "Certificate with this thumbprint is unreadable.", UpdateSourceOnError = true)]
        [PropertyValidator(nameof(Thumbprint), Validator = typeof(CertificateIsValidValidator), Error = "Certificate with this thumbprint has expired, is not valid yet or is not trusted.", UpdateSourceOnError = true)]
        [PropertyValidator(nameof(Thumbprint), Validator = typeof(CertificateHasPrivateKeyValidator), Error = "Failed to resolve private key for certificate with this thumbprint.", UpdateSourceOnError = true)]
        [PropertyValidator(nameof(Thumbprint), Validator = typeof(CertificateExistsValidator), Error = "Certificate with this thumbprint does not exist in Personal store.", UpdateSourceOnError = true)]
        public string Thumbprint
        {
            get => _thumbprint;
            set => SetProperty(ref _thumbprint, value);
        }
        public override string DisplayName => "Sign with certificate thumbprint";

        internal override void Save()
        {
            // The base call stores the timestamp URL before the thumbprint is written.
            base.Save();

            SigningSettings.CertificateThumbprint = Thumbprint;
        }

        internal override void Sign(string signable)
        {
            // The certificate is looked up again on each signing rather than taken from the
            // validation cache, which the existence check clears. The store location found by the
            // lookup goes to SignTool along with a hashing algorithm chosen from the certificate
            // itself, and the using block disposes the certificate once SignTool returns.
            using (var certificate = CertificateHelpers.FindCertificateByThumbprint(Thumbprint, out _, out var storeLocation))
                SignTool.SignWithThumbprint(signable, certificate.GetHashingAlgorithmName(), TimeStampServerUrl, Thumbprint, storeLocation);
        }
        class CertificateIsReadableValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                var vm = (CertificateThumbprintViewModel)sender;

                // Empty or non-string input passes here and is left to the required-field check. A
                // lookup that throws marks the thumbprint unreadable, while a lookup that returns
                // null passes and leaves the existence check to report it.
                if (objectToValidate is string thumbprint && thumbprint.IsNotEmpty())
                {
                    try
                    {
                        var certificate = CertificateHelpers.FindCertificateByThumbprint(thumbprint, out _, out _);

                        if (certificate != null)
                            vm._certificate = certificate;

                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        class CertificateIsValidValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                var vm = (CertificateThumbprintViewModel)sender;

                try
                {
                    // With no cached certificate this passes, so a missing certificate is reported
                    // once by the existence check. Verify checks the certificate chain, and any
                    // exception counts as invalid.
                    return vm._certificate is not { } || vm._certificate.Verify();
                }
                catch
                {
                    return false;
                }
            }
        }

        class CertificateHasPrivateKeyValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                var vm = (CertificateThumbprintViewModel)sender;

                try
                {
                    // Reading PrivateKey can throw when the key cannot be opened, which counts as
                    // a failure; a null key means none is attached.
                    return vm._certificate is not { } || vm._certificate.PrivateKey != null;
                }
                catch
                {
                    return false;
                }
            }
        }

        class CertificateExistsValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                var vm = (CertificateThumbprintViewModel)sender;

                // The result is captured before the cached certificate is disposed and cleared.
                var isValid = vm._certificate != null;

                vm._certificate?.Dispose();
                vm._certificate = null;

                return isValid;
            }
        }
    }
}
