/*
 * A signing method that signs a package with a certificate file and its password. The constructor
 * copies the path and password from the shared SigningSettings. The UI edits them through
 * validated properties, and Save writes them back after the base class has saved its own fields.
 * Sign opens the certificate to choose a hash algorithm, then calls the signing tool with that
 * algorithm, the path and the password. Two nested validators check that the file exists and that
 * the password opens it.
 */
using System.IO;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Commons.Config;
using SelraTix.Presentation;
using SelraTix.Services;
using SelraTix.Signature;

namespace SelraTix.UI.MSISigning
{
    internal class CertificateFileViewModel : SigningMethodViewModel
    {
        public CertificateFileViewModel(SigningSettings signingSettingsConfig) : base(signingSettingsConfig)
        {
            _path = signingSettingsConfig.CertificatePath;
            _password = signingSettingsConfig.CertificatePassword;
            OpenBrowseWindowCommand = new CommandDelegate(OpenBrowseWindow);
        }

        public ICommand OpenBrowseWindowCommand { get; private set; }

        #region Properties

        private string _path;
        /// <summary>
        /// Both validators run on Path: an empty value fails the required check, and a value that
        /// names no existing file fails the second check.
        /// </summary>
        [PropertyValidator("Path", Validator = typeof(FieldRequiredValidator),
            Error = "Certificate path is required.", UpdateSourceOnError = true)]
        [PropertyValidator("Path", Validator = typeof(CertificatePathValidator),
            Error = "File does not exist.", UpdateSourceOnError = true)]
        public string Path
        {
            get { return _path; }
            set { SetProperty(ref _path, value); }
        }

        private SecureString _password;
        /// <summary>
        /// The second check only does a real test when Path is set, as CertificatePasswordValidator
        /// shows.
        /// </summary>
        [PropertyValidator("Password", Validator = typeof(FieldRequiredValidator),
            Error = "Certificate password is required.", UpdateSourceOnError = true)]
        [PropertyValidator("Password", Validator = typeof(CertificatePasswordValidator),
            Error = "Invalid certificate password.", UpdateSourceOnError = true)]
        public SecureString Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        public override string DisplayName
        {
            get { return "Sign with certificate (.pfx;.p12)"; }
        }
        #endregion

        internal override void Save()
        {
            // Base fields are saved first. The path and password are then copied into the shared
            // settings object, which MsiSigningViewModel.SaveSettings persists afterwards.
            base.Save();

            SigningSettings.CertificatePath = Path;
            SigningSettings.CertificatePassword = Password;
        }

        internal override void Sign(string signable)
        {
            // The certificate is opened only to read the name of its hashing algorithm. The
            // signing tool gets the path and password itself, and the using block disposes the
            // certificate after the call.
            using (X509Certificate2 certificate = CertificateHelpers.ReadCertificate(Path, Password))
            {
                SignTool.SignWithPathAndPassword(signable, CertificateHelpers.GetHashingAlgorithmName(certificate),
                    TimeStampServerUrl, Path, Password);
            }
        }

        #region Certificate File

        private void OpenBrowseWindow()
        {
            string path = OpenFileServiceHelpers.SelectFileWithDialog(".pfx;.p12",
                "Personal Information Exchange (*.pfx;*.p12)|*.pfx;*.p12|All files (*.*)|*.*");

            // Only a result that passes IsNotEmpty replaces Path, so an empty result keeps the
            // previous value.
            if (path.IsNotEmpty())
                Path = path;
        }

        private class CertificatePathValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                // A null path fails, and any exception from the existence check also counts as a
                // missing file.
                if (objectToValidate == null)
                    return false;

                try
                {
                    return File.Exists(objectToValidate.ToString());
                }
                catch
                {
                    return false;
                }
            }
        }

        private class CertificatePasswordValidator : IPropertyValidator
        {
            public bool Validate(NotifyDataErrorInfoSupport sender, object objectToValidate)
            {
                // A null value, or one that is not a SecureString, passes here, which leaves
                // emptiness to the required validator.
                SecureString password = objectToValidate as SecureString;
                if (password != null)
                {
                    CertificateFileViewModel certSigningViewModel = sender as CertificateFileViewModel;
                    // With no path there is nothing to open, so the password is accepted and the
                    // Path validators report the problem.
                    if (certSigningViewModel != null && certSigningViewModel.Path.IsNotEmpty())
                    {
                        try
                        {
                            // The password is valid exactly when it opens the certificate file.
                            // The instance is disposed at once because only the outcome matters.
                            new X509Certificate2(certSigningViewModel.Path, password).Dispose();
                            return true;
                        }
                        catch
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
        }
        #endregion
    }
}
