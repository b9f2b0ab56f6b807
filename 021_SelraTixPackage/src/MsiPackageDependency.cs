/*
 * Describes one dependency of an MSI package, covering how it is detected and, if wanted, how it
 * is installed. Detection uses either the name pattern with a minimum version or a script file.
 * The nested Install section leads on to the WinGet settings. Like the other package objects, its
 * rules are expressed through attributes.
 */
using System.Text.Json.Serialization;
using SelraTix.Package.Metadata;
using SelraTix.Package.Serialization;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata(@"MSI package dependency. Dependencies will be automatically detected before attempting to install the package. The default detection mechanism will read all applications under the <code>HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall</code> and <code>HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall</code> registry keys. It will then match the <code>DisplayValue</code> from the registry against the <code>$.namePattern</code> regex pattern and validate whether the <code>DisplayVersion</code> is the same or higher than <code>$.minVersion</code>. Custom dependency detection logic can be enabled by providing a PowerShell script under the <code>$.detectionScript</code> property. To completely bypass dependency detection, set the <code>MP_SKIPDEPCHECK=1</code> property when launching the installer.")]
    public class MsiPackageDependency : PackageObject
    {
        [PropertyMetadata(@"Dependency display name. Will be displayed in the installer UI and logs.")]
        [Required]
        public string DisplayName { get; set; }

        /// <summary>
        /// Marked Required with no condition tied to DetectionScript, so a pattern is needed even
        /// when a script replaces the default detection. Per the class description, it is matched
        /// as a regex against uninstall registry entries.
        /// </summary>
        [PropertyMetadata(@"Dependency name search pattern. Must be a valid regex expression.")]
        [Required]
        public string NamePattern { get; set; }

        /// <summary>
        /// Not Required. The class description accepts an installed version that is the same or
        /// higher, so a value of 2.1 accepts an installed 2.1 or 3.0 and rejects 2.0.
        /// </summary>
        [PropertyMetadata(@"Minimum version of the dependency.")]
        public string MinVersion { get; set; }

        /// <summary>
        /// The path attribute and PathConverter treat this value as a file path, so it names a
        /// script file rather than holding script text.
        /// </summary>
        [PropertyMetadata(@"Custom PowerShell script for dependency detection. Overrides the default detection mechanism. The script will receive values of <code>$.name</code>, <code>$.displayName</code>, <code>$.minVersion</code>, <code>$.optional</code> properties as arguments and should return true/false value in response where true means the dependency was detected on the machine, and false otherwise.")]
        [ValidPathOnDisk]
        [JsonConverter(typeof(PathConverter))]
        public string DetectionScript { get; set; }


        /// <summary>
        /// A null value means there is no install route. The description ties that case to failing
        /// the main install when detection does not find the dependency.
        /// </summary>
        [PropertyMetadata("This section defines how to install missing dependencies. If left empty, the main package will fail installation when a missing dependency is detected. When provided, dependencies will only get installed when launching the installer in Full (/qf) or Reduced (/qr) UI modes. In Basic (/qb) or Silent (/qn) install modes, dependencies will be checked, but not installed.")]
        [Valid]
        public MsiPackageDependencyInstall Install { get; set; }
    }
}
