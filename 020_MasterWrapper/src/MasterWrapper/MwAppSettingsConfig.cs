/*
 * Typed application settings built on AppSettingsConfig, seeded from an embedded resource and a
 * per-user mw.config under %AppData%. Each property reads and writes one named key, and most use
 * nullable types so a setting can hold no value. The constructor runs a one-time migration of the
 * PSADT action path and then saves.
 */
using System;
using System.IO;
using System.Windows;
using SelraTix.Commons;
using SelraTix.Commons.Config;
using SelraTix.Database;

namespace MasterWrapper
{
	public class MwAppSettingsConfig : AppSettingsConfig
	{
		public MwAppSettingsConfig()
			: base(Properties.Resources.MwConfig, "mw.config", @"%AppData%\SelraTix\mw.config", typeof(CompressionLevel), typeof(CabBuildMethod), typeof(WindowState))
		{
			// clean-up user config after installation
			if (PSADTActionPathBCTFixed != true)
			{
				// Both paths are compared after environment-variable expansion and ignoring case.
				// If the user path equals the machine-wide path, it is moved to a per-user folder
				// under %AppData%.
				if (AppPSADTActionPath.ExpandEnvVars().Equals(UserPSADTActionPath.ExpandEnvVars(), StringComparison.OrdinalIgnoreCase))
				{
					UserPSADTActionPath = Path.Combine("%AppData%", "SelraTix", "PSADT Actions");
				}
				// Setting the flag and saving before leaving means later constructions skip this
				// block.
				PSADTActionPathBCTFixed = true;
				Save();
			}
		}

		public string ProcessesToCloseExclusion 
		{
			get => Get<string>();
			set => Set("ProcessesToCloseExclusion", value);
		}

		/// <summary>
		/// Computed on every read and never stored. It points to a folder under the machine-wide
		/// application data directory.
		/// </summary>
		public string AppPSADTActionPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SelraTix", "PSADT Actions");

		public string UserPSADTActionPath
		{
			// The key is passed explicitly because it differs from the property name.
			get => Get<string>("PSADTActionPath");
			set => Set("PSADTActionPath", value);
		}

		public double? WindowTop
		{
			get => Get<double?>();
			set => Set("WindowTop", value);
		}

		public double? WindowLeft
		{
			get => Get<double?>();
			set => Set("WindowLeft", value);
		}

		public double? WindowHeight
		{
			get => Get<double?>();
			set => Set("WindowHeight", value);
		}

		public double? WindowWidth
		{
			get => Get<double?>();
			set => Set("WindowWidth", value);
		}

		public WindowState? WindowState
		{
			get => Get<WindowState?>();
			set => Set("WindowState", value);
		}

		public bool? PSADTActionPathBCTFixed
		{
			get => Get<bool?>();
			set => Set("PSADTActionPathBCTFixed", value);
		}

		public bool? AddAppDetectionCommandOnSave
		{
			get => Get<bool?>();
			set => Set("AddAppDetectionCommandOnSave", value);
		}
	}
}
