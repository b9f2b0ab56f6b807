using System;
using System.IO;
using SelraTix.Commons.Config;
using SelraTix.Intune.Config;
using SelraTix.WinUI.Commons;

namespace SelraTix.Toolbox.Config
{
    /// <summary>
    /// Settings of the Toolbox ("mpt.config" beside the program, the user's copy under
    /// %AppData%\SelraTix). The Intune and Patch My PC sections are stores of their own, handed in
    /// so that every user of MptAppSettings shares the same instances.
    /// </summary>
    public class MptAppSettings : AppSettingsConfig
    {
        /// <summary>
        /// The user's folder of the suite (%AppData%\SelraTix): JIT profile, token caches, licence.
        /// </summary>
        public static readonly string AppDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SelraTix");

        /// <summary>
        /// Where an activated licence is written; the main window reads this file first at start.
        /// </summary>
        public static string UserLicensePath => MpFilesAndDirectories.AppDataLicensePath;

        private readonly MptUISettings _ui;
        private readonly IntuneSettings _intune;
        private readonly PMPCSettings _pmpc;

        public MptAppSettings(IntuneSettings intuneSettings, PMPCSettings pmpcSettings)
            : base(null, "mpt.config", @"%AppData%\SelraTix\mpt.config", typeof(WindowState))
        {
            _ui = new MptUISettings(this);
            _intune = intuneSettings;
            _pmpc = pmpcSettings;
        }

        public MptUISettings UI => _ui;

        public IntuneSettings Intune => _intune;

        public PMPCSettings PMPC => _pmpc;
    }
}
