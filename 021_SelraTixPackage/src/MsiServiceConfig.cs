/*
 * Declares Windows service settings specific to MSI packages, plus two string-backed enum types
 * that those settings use. MsiServiceErrorControl and MsiServiceType derive from EnumString and
 * expose their allowed names as static readonly instances built through a public constructor. The
 * config properties use those types, with attributes that supply range checks and type-specific
 * defaults.
 */
using System.Collections.Generic;
using SelraTix.Package.Defaults;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata("MSI package-specific Windows service application configuration.")]
    public class MsiServiceConfig : PackageObject
    {
        [PropertyMetadata("Load ordering group to which this service belongs.")]
        public string LoadOrderGroup { get; set; }

        /// <summary>
        /// Takes one of the string-backed instances declared below rather than a C# enum. The range
        /// attribute and the type-specific default attribute take the place of enum semantics.
        /// </summary>
        [ValidEnumStringRange]
        [DefaultMsiServiceErrorControl]
        [PropertyMetadata("Action taken by the startup program if the service fails to start during startup.")]
        public MsiServiceErrorControl ErrorControl { get; set; }

        [ValidEnumStringRange]
        [DefaultMsiServiceType]
        [PropertyMetadata("Specifies whether the service runs in its own process or shares a process with other services.")]
        public MsiServiceType ServiceType { get; set; }

        /// <summary>
        /// Nullable, so an omitted value can be told apart from an explicit false.
        /// </summary>
        [DefaultValue(false)]
        [PropertyMetadata("Additional property to specify the service type. Indicates whether the service interacts with the desktop. It can be used in conjunction with any value of the $.serviceType field. The $.startAccount must be set to \"LocalSystem\" when using this flag.")]
        public bool? Interactive { get; set; }

        [ValidServiceStartAccountPassword]
        [PropertyMetadata("Password to the account name specified in the $.startAccount property.")]
        public string StartAccountPassword { get; set; }
    }

    /// <summary>
    /// The three instances carry the names Ignore, Normal and Critical. Because the constructor is
    /// public, values outside these three can also be built in code.
    /// </summary>
    public class MsiServiceErrorControl : EnumString
    {
        public MsiServiceErrorControl(string name) : base(name) { }

        public static readonly MsiServiceErrorControl Ignore = new("Ignore");

        public static readonly MsiServiceErrorControl Normal = new("Normal");

        public static readonly MsiServiceErrorControl Critical = new("Critical");
    }

    public class MsiServiceType : EnumString
    {
        public MsiServiceType(string name) : base(name) { }

        public static readonly MsiServiceType OwnProcess = new("OwnProcess");

        public static readonly MsiServiceType ShareProcess = new("ShareProcess");

        /// <summary>
        /// A fixed list of the two instances above. AsReadOnly wraps it in a ReadOnlyCollection, so
        /// no entries can be added or removed through this reference.
        /// </summary>
        public static readonly IReadOnlyCollection<MsiServiceType> AllowedValues = new List<MsiServiceType>() { OwnProcess, ShareProcess }.AsReadOnly();
    }
}
