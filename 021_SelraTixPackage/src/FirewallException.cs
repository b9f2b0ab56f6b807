using System.Collections.Generic;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    /// <summary>
    /// A Windows Firewall rule for an executable of the package, added on install and removed on
    /// uninstall.
    /// </summary>
    [ObjectMetadata("Windows Firewall exception for an application in the package.")]
    public class FirewallException : PackageObject
    {
        [Required]
        [PropertyMetadata("Name of the firewall rule.")]
        public string? Name { get; set; }

        [Required]
        [ValidPathInPackage]
        [PropertyMetadata("Executable the rule applies to.")]
        public string? Path { get; set; }

        [Required]
        [ValidEnumStringRange]
        [PropertyMetadata("Traffic directions the rule applies to.")]
        public IList<FirewallExceptionBinding>? Bound { get; set; }

        [Required]
        [ValidEnumStringRange]
        [PropertyMetadata("Protocol the rule applies to.")]
        public FirewallExceptionProtocol? Protocol { get; set; }

        [Required]
        [ValidEnumStringRange]
        [PropertyMetadata("Network profiles the rule applies to; \"Any\" stands for all three.")]
        public IList<FirewallExceptionProfile>? Profile { get; set; }
    }

    public class FirewallExceptionBinding : EnumString
    {
        public FirewallExceptionBinding(string name) : base(name) { }

        public static readonly FirewallExceptionBinding Inbound = new("Inbound");

        public static readonly FirewallExceptionBinding Outbound = new("Outbound");
    }

    public class FirewallExceptionProfile : EnumString
    {
        public FirewallExceptionProfile(string name) : base(name) { }

        public static readonly FirewallExceptionProfile Any = new("Any");

        public static readonly FirewallExceptionProfile Public = new("Public");

        public static readonly FirewallExceptionProfile Private = new("Private");

        public static readonly FirewallExceptionProfile Domain = new("Domain");
    }

    public class FirewallExceptionProtocol : EnumString
    {
        public FirewallExceptionProtocol(string name) : base(name) { }

        public static readonly FirewallExceptionProtocol Any = new("Any");

        public static readonly FirewallExceptionProtocol TCP = new("TCP");

        public static readonly FirewallExceptionProtocol UDP = new("UDP");
    }
}
