/*
 * Typed per-user settings for support notification flags and a license expiration date, stored
 * through the base config class, which receives embedded default content, a file name and an
 * %AppData% path. Before the base constructor runs, Init carries an existing updates.config over
 * to support.config and then returns the embedded default bytes. Each property reads and writes
 * one key named after itself.
 */
using SelraTix.Commons.Config;
using System;
using System.IO;
using System.Reflection;

namespace SelraTix.Support
{
    public class SupportSettings : AppSettingsConfig
    {
        /// <summary>
        /// Init() is evaluated as a constructor argument, so any file copy finishes before the base
        /// class receives the support.config path.
        /// </summary>
        public SupportSettings() : base(Init(), "support.config", @"%AppData%\SelraTix\support.config")
        {
        }

        public bool? FirstSubscriptionNotification
        {
            get => Get<bool?>(nameof(FirstSubscriptionNotification), false);
            set => Set(nameof(FirstSubscriptionNotification), value, false);
        }

        public bool? FirstSupportNotification
        {
            get => Get<bool?>(nameof(FirstSupportNotification), false);
            set => Set(nameof(FirstSupportNotification), value, false);
        }

        public bool? SecondSupportNotification
        {
            get => Get<bool?>(nameof(SecondSupportNotification), false);
            set => Set(nameof(SecondSupportNotification), value, false);
        }

        public bool? ThirdSupportNotification
        {
            get => Get<bool?>(nameof(ThirdSupportNotification), false);
            set => Set(nameof(ThirdSupportNotification), value, false);
        }

        public bool? FourthSupportNotification
        {
            get => Get<bool?>(nameof(FourthSupportNotification), false);
            set => Set(nameof(FourthSupportNotification), value, false);
        }

        public DateTime? LicenseExpirationDate
        {
            get => Get<DateTime?>(nameof(LicenseExpirationDate), false);
            set => Set(nameof(LicenseExpirationDate), value, false);
        }

        private static byte[] Init()
        {
            var updateSettingsPath = Environment.ExpandEnvironmentVariables(@"%AppData%\SelraTix\updates.config");
            var supportSettingsPath = Environment.ExpandEnvironmentVariables(@"%AppData%\SelraTix\support.config");

            try
            {
                // The copy only happens when support.config is absent, so an existing support file
                // is never overwritten; any IO error is swallowed and construction continues with
                // whatever files exist.
                if (File.Exists(updateSettingsPath) && !File.Exists(supportSettingsPath))
                {
                    File.Copy(updateSettingsPath, supportSettingsPath);
                }
            }
            catch
            {
                // ignored
            }

            var currentAssembly = Assembly.GetExecutingAssembly();

            using (var memoryStream = new MemoryStream())
            {
                // The resource name must match the embedded resource exactly, including namespace
                // prefix and file name.
                currentAssembly.GetManifestResourceStream(@"SelraTix.Support.support.config").CopyTo(memoryStream);
                memoryStream.Seek(0, SeekOrigin.Begin);
                // ToArray returns every byte written to the stream, whatever its current position.
                return memoryStream.ToArray();
            }
        }
    }
}
