/*
 * Exposes the application's persisted settings as typed properties over the AppSettingsConfig
 * store, with each getter and setter going through Get and Set. The constructor runs a one-time
 * template path correction and saves at once, so later reads see the corrected path and the flag.
 * Two values bypass the store: AppTemplatePath is computed from the common application data
 * folder, and CertificatePassword lives only in a field of this instance. Path settings are
 * expanded for environment variables on read but stored as written.
 */
using SelraTix.Commons;
using SelraTix.Commons.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Windows;

namespace SelraTix.Config
{
    public class MpAppSettingsConfig : AppSettingsConfig
    {
        /// <summary>
        /// This is held in memory only and is never passed to Set like the other settings.
        /// </summary>
        private SecureString _certificatePassword;

        public MpAppSettingsConfig()
            : base(Resources.MpConfig, "mp.config", @"%AppData%\SelraTix\mp.config", typeof(WindowState), typeof(List<string>), typeof(List<ValidationFile>))
        {
            // TemplatePathBCTFixed is null on a store that never had it, so this block runs until
            // the flag has been saved as true.
            if (TemplatePathBCTFixed is not true)
            {
                // A user path equal to the shared path, compared without case, is moved to a
                // per-user folder. The %AppData% token is left unexpanded here, and
                // UserTemplatePath's getter expands it.
                if (AppTemplatePath.Equals(UserTemplatePath, StringComparison.OrdinalIgnoreCase))
                {
                    UserTemplatePath = Path.Combine(@"%AppData%", "SelraTix", "Templates");
                }

                TemplatePathBCTFixed = true;
                // Saving right away makes the correction run only once for the stored settings.
                Save(true);
            }
        }

        public List<string> RecentlyOpenedFiles
        {
            get { return Get<List<string>>(); }
            set { Set(value); }
        }

        public bool UpdateFilesOnAddDefault
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool UseHexInEditor
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public List<ValidationFile> DefaultCubPaths
        {
            get { return Get<List<ValidationFile>>(); }
            set { Set(value); }
        }

        public string AppTemplatePath
        {
            get
            {
                // This is computed on each read and never stored. For a common data folder C, it
                // returns C\SelraTix\Templates.
                string commonAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                return Path.Combine(commonAppDataPath, @"SelraTix\Templates");
            }
        }

        public string UserTemplatePath
        {
            // The value is stored under the explicit key TemplatePath. The raw value may hold
            // %AppData%, which is expanded on every read.
            get { return Get<string>("TemplatePath", false).ExpandEnvVars(); }
            set { Set("TemplatePath", value, false); }
        }

        public double? WindowTop
        {
            get { return Get<double?>(); }
            set { Set(value); }
        }

        public double? WindowLeft
        {
            get { return Get<double?>(); }
            set { Set(value); }
        }

        public double? WindowHeight
        {
            get { return Get<double?>(); }
            set { Set(value); }
        }

        public double? WindowWidth
        {
            get { return Get<double?>(); }
            set { Set(value); }
        }

        public WindowState? WindowState
        {
            get { return Get<WindowState?>(); }
            set { Set(value); }
        }

        public bool? DoNotShowUpdateWindow
        {
            get { return Get<bool?>(); }
            set { Set(value); }
        }

        public string MergeModulePath
        {
            // This is expanded on read like UserTemplatePath, while the setter stores the string
            // as given.
            get { return Get<string>().ExpandEnvVars(); }
            set { Set(value); }
        }

        public DateTime LastUpdateShownDate
        {
            get { return Get<DateTime>(); }
            set { Set(value); }
        }

        public string LastUpdateVersionShown
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string CertificatePath
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public SecureString CertificatePassword
        {
            get { return _certificatePassword; }
            set { _certificatePassword = value; }
        }

        public string TimeStampServerUrl
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public bool? EnableSigning
        {
            get { return Get<bool?>(); }
            set { Set(value); }
        }

        public string SelectedSigningMethod
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string CertificateThumbprint
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string AdvancedEditorViewType
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// The constructor sets this after the template path correction. Clearing it makes the next
        /// construction rerun the correction and save again.
        /// </summary>
        public bool? TemplatePathBCTFixed
        {
            get { return Get<bool?>(); }
            set { Set(value); }
        }

        public string TrustedSigningEndpoint
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string TrustedSigningAccountName
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string TrustedSigningCertProfileName
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string TrustedSigningCorrelationId
        {
            get { return Get<string>(); }
            set { Set(value); }
        }
    }
}
