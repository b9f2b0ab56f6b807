/*
 * Groups the settings of one Intune config file into auth, upload, convert and default template
 * views. Each view holds a reference back to this object, so all of them read and write the same
 * store that AppSettingsConfig manages.
 */
using System;
using System.Collections.Generic;
using SelraTix.Commons.Config;
using System.Xml.Serialization;

namespace SelraTix.Intune.Config
{
    public class IntuneSettings : AppSettingsConfig
    {
        private readonly IntuneAuthSettings _auth;
        private readonly IntuneUploadSettings _upload;
        private readonly IntuneConvertSettings _convert;
        private readonly IntuneSharedPackageTemplateSettings _sharedDefaults;

        /// <summary>
        /// Besides the file name and its per-user path, the base receives the value types stored
        /// under keys here, such as account lists and group assignment arrays.
        /// </summary>
        public IntuneSettings() : base(null, "intune.config", "%AppData%\\SelraTix\\intune.config", typeof(string[]), typeof(byte[]), typeof(IntuneAccountSettings), typeof(List<IntuneAccountSettings>), typeof(IntuneAppTemplateSettings), typeof(IntuneAppGroupAssignmentsTemplateSettings[]))
        {
            _auth = new IntuneAuthSettings(this);
            _upload = new IntuneUploadSettings(this);
            _convert = new IntuneConvertSettings(this);
            // This constructor reads and may save settings, so it runs while this object is still
            // being built.
            _sharedDefaults = new IntuneSharedPackageTemplateSettings(this);
        }

        public IntuneAuthSettings Auth => _auth;

        public IntuneUploadSettings Upload => _upload;

        public IntuneConvertSettings Convert => _convert;

        /// <summary>
        /// Keeps the template view out of XML serialization of this object.
        /// </summary>
        [XmlIgnore]
        public IntuneSharedPackageTemplateSettings DefaultAppTemplate => _sharedDefaults;
    }
}
