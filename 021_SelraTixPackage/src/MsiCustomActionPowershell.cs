/*
 * Describes one custom action that runs a PowerShell script at a chosen point of an MSI
 * installation. Only FilePath is required; there is no Name or Arguments property, unlike the DLL
 * and executable actions. Sequence defaults to EndOfExecution, and ContinueOnError defaults to
 * false.
 */
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Serialization;
using SelraTix.Package.Validation;
using System.Text.Json.Serialization;

namespace SelraTix.Package
{
    [ObjectMetadata("Defines an MSI custom action that triggers the execution of a Powershell file at particular stage of the installation.")]
    public class MsiCustomActionPowershell : PackageObject
    {
        /// <summary>
        /// Per its description, the script's contents are embedded into the MSI. That is why the
        /// source file must exist on disk (ValidPathOnDisk) when the package is built, and why it
        /// is serialized through PathConverter.
        /// </summary>
        [Required]
        [ValidPathOnDisk]
        [ValidFileType(".ps1")]
        [JsonConverter(typeof(PathConverter))]
        [PropertyMetadata("Path to the <code>.ps1</code> file in package. This path is the source path and must exist on a disk before building the MSI package, as the contents of the script file will be embedded into the MSI.")]
        public string FilePath { get; set; }

        /// <summary>
        /// Per the description, a null or empty condition runs the script every time.
        /// </summary>
        [PropertyMetadata("Custom action invocation condition. Some common conditions are: <ul><li>Always execute - <code>null</code> or <code>empty</code>.</li><li>During installation - <code>NOT Installed</code></li><li>During repair - <code>Installed and NOT REMOVE</code></li><li>During uninstallation - <code>REMOVE~=\"ALL\"</code></li><li>Windows 10 - <code>(VersionNT = 1100 AND MsiNTProductType = 1)</code></li><li>Windows 11 - <code>(VersionNT = 1100 AND MsiNTProductType = 1)</code></li><li>x86 OS - <code>NOT VersionNT64</code></li><li>x64 OS - <code>VersionNT64</code></li></ul>For more information on MSI conditions, please refer to the <a href=\"https://learn.microsoft.com/en-us/windows/win32/msi/conditional-statement-syntax\">Conditional Statement Syntax</a> guidelines.")]
        public string Condition { get; set; }

        /// <summary>
        /// Takes StartOfExecution, EndOfExecution or a short integer. EndOfExecution applies when
        /// nothing is set.
        /// </summary>
        [ValidMsiCustomActionSeqeuence]
        [DefaultMsiCustomActionSequenceEndOfExecution]
        [PropertyMetadata("Execution sequence of the custom action. This property accepts 3 types of values:<ul><li><code>StartOfExecution</code> - Custom action will be executed at the start of the installation process, before the install/uninstall/repair operations take place.</li><li><code>EndOfExecution</code> -  Custom action will be executed at the end of the installation process, after the install/uninstall/repair operations have taken place.</li><li><code>Any short integer (-32768/32768)</code> - Sequence value can be any short integer. The custom action will be executed at the specified sequence.</li></ul>")]
        public MsiCustomActionSequence Sequence { get; set; }

        /// <summary>
        /// With the false default, a failing script stops the installation.
        /// </summary>
        [DefaultValue(false, false)]
        [PropertyMetadata("Specifies whether the installation should proceed in case an error occurs during the execution of the custom action.")]
        public bool ContinueOnError { get; set; }
    }
}
