/*
 * A plain settings class that describes one MSI custom action running an embedded VBS script: its
 * name, script source path, run condition, sequence, error handling and bitness. Validation rules,
 * defaults and descriptive text are all declared through attributes on the properties, so this
 * class has no logic of its own. Callers read and set the properties directly.
 */
using SelraTix.Package.Defaults;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("Defines an MSI custom action that triggers the execution of a VBS file at particular stage of the installation.")]
    public class MsiCustomActionVbs
    {
        /// <summary>
        /// Only presence is enforced here; no naming format is checked.
        /// </summary>
        [Required]
        [PropertyMetadata("Name of the custom action.")]
        public string Name { get; set; }

        /// <summary>
        /// Two separate checks apply: the value must be supplied, and it must point to an existing
        /// file at build time because the script content is read then.
        /// </summary>
        [Required]
        [ValidPathOnDisk]
        [PropertyMetadata("Path to the VBS file. This path is the source path and must exist on a disk before building the MSI package, as the contents of the script file will be embedded into the MSI.")]
        public string FilePath { get; set; }

        [PropertyMetadata("Custom action invocation condition. Some common conditions are: <ul><li>Awalys execute - <code>null</code> or <code>empty</code>.</li><li>During installation - <code>NOT Installed</code></li><li>During repair - <code>Installed and NOT REMOVE</code></li><li>During uninstallation - <code>REMOVE~=\"ALL\"</code></li><li>Windows 10 - <code>(VersionNT = 1100 AND MsiNTProductType = 1)</code></li><li>Windows 11 - <code>(VersionNT = 1100 AND MsiNTProductType = 1)</code></li><li>x86 OS - <code>NOT VersionNT64</code></li><li>x64 OS - <code>VersionNT64</code></li></ul>For more information on MSI conditions, please refer to the  <a href=\"https://learn.microsoft.com/en-us/windows/win32/msi/conditional-statement-syntax\">Conditional Statement Syntax</a> guidelines.")]
        public string Condition { get; set; }

        /// <summary>
        /// A single MsiCustomActionSequence value covers both the named stages and a raw numeric
        /// sequence, and it is both validated and given a default when unset.
        /// </summary>
        [ValidMsiCustomActionSeqeuence]
        [DefaultMsiCustomActionSequence]
        [PropertyMetadata("Execution sequence of the custom action. This property accepts 3 types of values:<ul><li><code>StartOfExecution</code> - Custom action will be executed at the start of the installation process, before the install/uninstall/repair operations take place.</li><li><code>EndOfExecution</code> -  Custom action will be executed at the end of the installation process, after the install/uninstall/repair operations have taken place.</li><li><code>Any short integer (-32768/32768)</code> - Sequence value can be any short integer. The custom action will be executed at the specified sequence.</li></ul>")]
        public MsiCustomActionSequence Sequence { get; set; }

        /// <summary>
        /// As a plain bool this is false unless set.
        /// </summary>
        [PropertyMetadata("Specifies whether the installation should proceed in case an error occurs during the execution of the custom action.")]
        public bool ContinueOnError { get; set; }

        /// <summary>
        /// Nullable, so an unset value stays distinguishable from an explicit false until the
        /// DefaultValue attribute supplies one.
        /// </summary>
        [DefaultValue(true, false)]
        [PropertyMetadata("When <code>true</code>, allows the script to access 64-bit resources.")]
        public bool? Is64Bit { get; set; }
    }
}
