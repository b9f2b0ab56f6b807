/*
 * Holds MSI-specific settings for one environment variable. These are its scope and what happens
 * to it on install, on uninstall and when it already exists. Each setting is an EnumString that is
 * range-checked and filled by its own default attribute when unset.
 */
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;
using System;

namespace SelraTix.Package
{
    [ObjectMetadata("MSI package-specific environment variable configuration.")]
    public class MsiEnvVarConfig : PackageObject
    {
        [ValidEnumStringRange]
        [DefaultMsiEnvVarType]
        [PropertyMetadata("Environment variable type.")]
        public MsiEnvVarType Type { get; set; }

        [ValidEnumStringRange]
        [DefaultMsiEnvVarOnInstallAction]
        [PropertyMetadata("Actions taken with environment variable during MSI package installation.")]
        public MsiEnvVarOnInstallAction OnInstall { get; set; }

        [ValidEnumStringRange]
        [DefaultMsiEnvVarOnUninstallAction]
        [PropertyMetadata("Actions taken with environment variable during MSI package uninstallation.")]
        public MsiEnvVarOnUninstallAction OnUninstall { get; set; }

        /// <summary>
        /// Applies only when the variable already exists at install time, per its description.
        /// </summary>
        [ValidEnumStringRange]
        [DefaultMsiEnvVarValueAction]
        [PropertyMetadata("Actions taken with an existing environment variable during MSI package installation.")]
        public MsiEnvVarValueAction ValueAction { get; set; }
    }
}
