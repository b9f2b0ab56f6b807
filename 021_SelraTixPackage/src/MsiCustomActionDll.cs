/*
 * Describes one custom action that calls an exported function of a DLL at a chosen point of an MSI
 * installation. Name and FilePath are required, and the path must end in .dll. The path is also
 * checked with ValidPathOnDisk and serialized through PathConverter. When unset, Sequence takes
 * EndOfExecution from its default attribute and ContinueOnError defaults to false.
 */
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Serialization;
using SelraTix.Package.Validation;
using System.Text.Json.Serialization;

namespace SelraTix.Package
{
    [ObjectMetadata("Defines an MSI custom action that triggers the execution of a DLL file at particular stage of the installation.")]
    public class MsiCustomActionDll : PackageObject
    {
        [Required]
        [PropertyMetadata("Name of the custom action.")]
        public string Name { get; set; }

        /// <summary>
        /// The file is checked on disk, so it must be reachable where the package is built, not
        /// only inside the package.
        /// </summary>
        [Required]
        [ValidPathOnDisk]
        [ValidFileType(".dll")]
        [JsonConverter(typeof(PathConverter))]
        [PropertyMetadata("Path to the DLL file.")]
        public string FilePath { get; set; }

        /// <summary>
        /// Not marked Required, so it may be left empty. Per its description, a value must match an
        /// exported function name exactly.
        /// </summary>
        [PropertyMetadata("DLL entry point. Value must match the name of the exported function in the DLL.")]
        public string EntryPoint { get; set; }

        [PropertyMetadata("Arguments provided when invoking the executable file.")]
        public string Arguments { get; set; }

        /// <summary>
        /// Per the description, a null or empty condition runs the action every time.
        /// </summary>
        [PropertyMetadata("Custom action invocation condition. Some common conditions are: <ul><li>Always execute - <code>null</code> or <code>empty</code>.</li><li>During installation - <code>NOT Installed</code></li><li>During repair - <code>Installed and NOT REMOVE</code></li><li>During uninstallation - <code>REMOVE~=\"ALL\"</code></li><li>Windows 10 - <code>(VersionNT = 1100 AND MsiNTProductType = 1)</code></li><li>Windows 11 - <code>(VersionNT = 1100 AND MsiNTProductType = 1)</code></li><li>x86 OS - <code>NOT VersionNT64</code></li><li>x64 OS - <code>VersionNT64</code></li></ul>For more information on MSI conditions, please refer to the <a href=\"https://learn.microsoft.com/en-us/windows/win32/msi/conditional-statement-syntax\">Conditional Statement Syntax</a> guidelines.")]
        public string Condition { get; set; }

        /// <summary>
        /// Accepts one of the two named MsiCustomActionSequence values or a short integer.
        /// EndOfExecution applies when nothing is set.
        /// </summary>
        [ValidMsiCustomActionSeqeuence]
        [DefaultMsiCustomActionSequenceEndOfExecution]
        [PropertyMetadata("Execution sequence of the custom action. This property accepts 3 types of values:<ul><li><code>StartOfExecution</code> - Custom action will be executed at the start of the installation process, before the install/uninstall/repair operations take place.</li><li><code>EndOfExecution</code> -  Custom action will be executed at the end of the installation process, after the install/uninstall/repair operations have taken place.</li><li><code>Any short integer (-32768/32768)</code> - Sequence value can be any short integer. The custom action will be executed at the specified sequence.</li></ul>")]
        public MsiCustomActionSequence Sequence { get; set; }

        /// <summary>
        /// With the false default, an error in the action stops the installation unless this is set
        /// to true.
        /// </summary>
        [DefaultValue(false, false)]
        [PropertyMetadata("Specifies whether the installation should proceed in case an error occurs during the execution of the custom action.")]
        public bool ContinueOnError { get; set; }
    }
}
