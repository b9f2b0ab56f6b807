/*
 * Exposes update and notification preferences as typed properties over AppSettingsConfig, each
 * stored under its own property name. The constructor hands the base the bytes of an embedded
 * default config, along with a file name and a path under %AppData%. The two non-nullable flags
 * compare their stored value with true, so a missing or null value reads as false; the other
 * properties return null when unset.
 */
using System;
using System.IO;
using System.Reflection;
using SelraTix.Commons;
using SelraTix.Commons.Config;

namespace SelraTix.Updates
{
    public class UpdatesSettings : AppSettingsConfig
    {
        public UpdatesSettings() : base(Init(), "updates.config", "%AppData%\\SelraTix\\updates.config")
        {
        }

        public bool DoNotShowUpdateWindow
        {
            get
            {
                // Reads true when its own value is true; otherwise it mirrors DisableUpdates, so
                // disabling updates also puts UpdatesService into its version-based prompting
                // mode.
                return Get<bool?>(nameof(DoNotShowUpdateWindow), false) == true
                           ? true
                           : Get<bool?>(nameof(DisableUpdates), true) == true;
            }
            set => Set(nameof(DoNotShowUpdateWindow), value, false);
        }

        public bool DisableUpdates
        {
            get { return Get<bool?>(nameof(DisableUpdates), true) == true; }
            set => Set(nameof(DisableUpdates), value, true);
        }

        /// <summary>
        /// Written together with LastUpdateVersionShown when the user answers Download or Remind;
        /// null means no such answer has been saved.
        /// </summary>
        public DateTime? LastUpdateShownDate
        {
            get => Get<DateTime?>(nameof(LastUpdateShownDate), false);
            set => Set(nameof(LastUpdateShownDate), value, false);
        }

        public string LastUpdateVersionShown
        {
            get => Get<string>(nameof(LastUpdateVersionShown), false);
            set => Set(nameof(LastUpdateVersionShown), value, false);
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
            var assembly = Assembly.GetExecutingAssembly();
            using (var s = new MemoryStream())
            {
                // The resource name is built from the namespace as
                // SelraTix.Updates.updates.config; if no such resource is embedded, the stream is
                // null and CopyTo throws, failing construction.
                assembly.GetManifestResourceStream($"{nameof(SelraTix)}.{nameof(Updates)}.updates.config")
                    .CopyTo(s);
                s.Seek(0, SeekOrigin.Begin);
                return s.ToArray();
            }
        }
    }
}
