/*
 * Describes a custom action that sets an MSI property to a value, optionally under a condition.
 * Both the property name and the value are required. Unlike the file-based actions, the sequence
 * here defaults to StartOfExecution, and there is no ContinueOnError flag.
 */
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("Defines an MSI custom action that allows you to set conditional properties.")]
    public class MsiCustomActionSetProperty : PackageObject
    {
        /// <summary>
        /// Required, so an action that does not say which property to set fails validation.
        /// </summary>
        [Required]
        [PropertyMetadata(Description = "Property name.")]
        public string PropertyName { get; set; }

        /// <summary>
        /// Also required, so an empty assignment cannot be declared through this class.
        /// </summary>
        [Required]
        [PropertyMetadata(Description = "Property value.")]
        public string PropertyValue { get; set; }

        /// <summary>
        /// Per the description, a null or empty condition always assigns the value. Otherwise the
        /// value is assigned only when the MSI condition holds.
        /// </summary>
        [PropertyMetadata("Custom action invocation condition. Some common conditions are: <ul><li>Always execute - <code>null</code> or <code>empty</code>.</li><li>During installation - <code>NOT Installed</code></li><li>During repair - <code>Installed and NOT REMOVE</code></li><li>During uninstallation - <code>REMOVE~=\"ALL\"</code></li><li>Windows 10 - <code>(VersionNT = 1100 AND MsiNTProductType = 1)</code></li><li>Windows 11 - <code>(VersionNT = 1100 AND MsiNTProductType = 1)</code></li><li>x86 OS - <code>NOT VersionNT64</code></li><li>x64 OS - <code>VersionNT64</code></li></ul>For more information on MSI conditions, please refer to the <a href=\"https://learn.microsoft.com/en-us/windows/win32/msi/conditional-statement-syntax\">Conditional Statement Syntax</a> guidelines.")]
        public string Condition { get; set; }

        /// <summary>
        /// Defaults to StartOfExecution, not EndOfExecution. With that default, the property is set
        /// before the install, repair or uninstall work runs, which the other action kinds default
        /// to following.
        /// </summary>
        [ValidMsiCustomActionSeqeuence]
        [DefaultMsiCustomActionSequenceStartOfExecution]
        [PropertyMetadata("Execution sequence of the custom action. This property accepts 3 types of values:<ul><li><code>StartOfExecution</code> - Custom action will be executed at the start of the installation process, before the install/uninstall/repair operations take place.</li><li><code>EndOfExecution</code> -  Custom action will be executed at the end of the installation process, after the install/uninstall/repair operations have taken place.</li><li><code>Any short integer (-32768/32768)</code> - Sequence value can be any short integer. The custom action will be executed at the specified sequence.</li></ul>")]
        public MsiCustomActionSequence Sequence { get; set; }
    }
}
