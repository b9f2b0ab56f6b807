using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Presentation;

namespace SelraTix.UI.Permissions
{
    /// <summary>
    /// Permissions of one registry key. MsiLockPermissionsEx locks Registry rows, so the key's
    /// permissions are stored on a row of the key (the first of its rows that has permissions, or
    /// its first row).
    /// </summary>
    internal class RegistryPermissionEditorViewModel : BasePermissionEditorViewModel<RegistrySecurity, RegistryAccessRule>
    {
        private const string DefaultSddl = "O:BAG:SYD:" +
            "AI(A;CI;KA;;;SY)" +        // SYSTEM: Full control
            "(A;CI;KA;;;BA)" +          // ADMINISTRATORS: Full control
            "(A;CI;KR;;;BU)" +          // USERS: Read
            "(A;CI;KR;;;AC)";           // ALL APPLICATION PACKAGES: Read

        private const string DefaultAndUserSddl = "O:BAG:SYD:" +
            "AI(A;CI;KA;;;BU)" +        // USERS: Full control
            "(A;CI;KA;;;SY)" +          // SYSTEM: Full control
            "(A;CI;KA;;;BA)" +          // ADMINISTRATORS: Full control
            "(A;CI;KR;;;AC)";           // ALL APPLICATION PACKAGES: Read

        public RegistryPermissionEditorViewModel(string rootHive, string registryKey, IList<string> keyPaths) : base(keyPaths, "Registry")
        {
            RootHive = rootHive;
            RegistryKey = registryKey;
            KeyPaths = keyPaths;
        }

        public string RootHive { get; }

        public string RegistryKey { get; }

        public IList<string> KeyPaths { get; }

        public IReadOnlyDictionary<PATRuleCode, string> AppliesToRules => PermissionAppliesToRules.RegistryPATDescriptions;

        protected override RegistrySecurity NewSecurityObject() => new RegistrySecurity();

        protected override RegistryAccessRule NewRule(IAccessRuleModel ruleModel)
        {
            var flags = PermissionAppliesToRules.ToRegistryFlags(ruleModel.AppliesTo, ruleModel.NoPropagateInherit);
            return new RegistryAccessRule(new SecurityIdentifier(ruleModel.Sid), (RegistryRights)ruleModel.AccessMask, flags.InheritanceFlags, flags.PropagationFlags, ruleModel.Type);
        }

        protected override IAccessRuleModel NewRuleModel(string sid)
        {
            return new RegistryAccessRuleModel(new RegistryAccessRule(new SecurityIdentifier(sid), RegistryRights.ReadKey, InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
        }

        protected override IAccessRuleModel NewRuleModel(RegistryAccessRule rule)
        {
            return new RegistryAccessRuleModel(rule);
        }

        protected override IEnumerable<RegistryAccessRule> GetAccesRules(RegistrySecurity securityObject)
        {
            return securityObject.GetAccessRules(true, false, typeof(SecurityIdentifier)).Cast<RegistryAccessRule>();
        }

        protected override void OnConfirmed()
        {
            var lockObject = LockObject ?? KeyPaths.FirstOrDefault();
            if (lockObject.IsEmpty())
            {
                throw new AppRuntimeException("The key has no registry values to carry its permissions.");
            }

            AddOrUpdateMsiLockPermissionTable(lockObject, Sddl, MsiDatabaseManager.GetDatabase().FindTable("Registry"));
        }

        protected override string GetDefaultSDDL() => DefaultSddl;

        protected override string GetDefaultAndUserSDDL() => DefaultAndUserSddl;
    }

    /// <summary>
    /// One rule of a registry key.
    /// </summary>
    internal class RegistryAccessRuleModel : NotifyPropertyChangedSupport, IAccessRuleModel
    {
        private RegistryRights _registryRights;
        private AccessControlType _type;
        private PATRuleCode _appliesTo;
        private bool _noPropagateInherit;

        public RegistryAccessRuleModel(RegistryAccessRule rule)
        {
            Sid = rule.IdentityReference.Value;
            DisplayName = PermissionConstants.PredefinedPrincipalsDict.TryGetValue(Sid, out var name) ? name : Sid;
            _registryRights = rule.RegistryRights;
            _type = rule.AccessControlType;
            _appliesTo = PermissionAppliesToRules.ToRegistryRuleCode(rule.InheritanceFlags, rule.PropagationFlags);
            if (_appliesTo == PATRuleCode.Unkonwn)
            {
                _appliesTo = PermissionAppliesToRules.RegistryPATDescriptions.First().Key;
            }

            _noPropagateInherit = PermissionAppliesToRules.IsNoPropagate(rule.PropagationFlags);
            NoPropagateInheritEnabled = PermissionAppliesToRules.IsNoPropagateAllowed(rule.InheritanceFlags, rule.PropagationFlags);
        }

        public string Sid { get; }

        public string DisplayName { get; }

        public int AccessMask => (int)RegistryRights;

        public RegistryRights RegistryRights
        {
            get => _registryRights;
            set => SetProperty(ref _registryRights, value);
        }

        public AccessControlType Type
        {
            get => _type;
            set => SetProperty(ref _type, value);
        }

        public PATRuleCode AppliesTo
        {
            get => _appliesTo;
            set => SetProperty(ref _appliesTo, value);
        }

        public bool NoPropagateInherit
        {
            get => _noPropagateInherit;
            set => SetProperty(ref _noPropagateInherit, value);
        }

        public bool NoPropagateInheritEnabled { get; }
    }
}
