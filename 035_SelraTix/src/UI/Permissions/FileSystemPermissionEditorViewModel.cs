using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using SelraTix.Database;

namespace SelraTix.UI.Permissions
{
    /// <summary>
    /// Base of the folder and file permission editors: their rules are FileSystemAccessRules shown
    /// as FileSystemAccessRuleModels.
    /// </summary>
    internal abstract class FileSystemPermissionEditorViewModel<T> : BasePermissionEditorViewModel<T, FileSystemAccessRule>
        where T : FileSystemSecurity
    {
        protected FileSystemPermissionEditorViewModel(string lockObject, string tableName) : base(lockObject, tableName)
        {
        }

        protected override IAccessRuleModel NewRuleModel(FileSystemAccessRule rule)
        {
            return new FileSystemAccessRuleModel(rule);
        }

        protected override IEnumerable<FileSystemAccessRule> GetAccesRules(T securityObject)
        {
            return securityObject.GetAccessRules(true, false, typeof(SecurityIdentifier)).Cast<FileSystemAccessRule>();
        }
    }

    /// <summary>
    /// Permissions of one installed file (MsiLockPermissionsEx rows on the File table).
    /// </summary>
    internal class FilePermissionEditorViewModel : FileSystemPermissionEditorViewModel<FileSecurity>
    {
        private const string DefaultSddl = "O:BAG:SYD:" +
            "AI(A;;FA;;;SY)" +          // SYSTEM: Full control
            "(A;;FA;;;BA)" +            // ADMINISTRATORS: Full control
            "(A;;0x1200a9;;;BU)" +      // USERS: Read and execute
            "(A;;0x1200a9;;;AC)";       // ALL APPLICATION PACKAGES: Read and execute

        private const string DefaultAndUserSddl = "O:BAG:SYD:" +
            "AI(A;;0x1301bf;;;BU)" +    // USERS: Modify
            "(A;;FA;;;SY)" +            // SYSTEM: Full control
            "(A;;FA;;;BA)" +            // ADMINISTRATORS: Full control
            "(A;;0x1200a9;;;AC)";       // ALL APPLICATION PACKAGES: Read and execute

        public FilePermissionEditorViewModel(string fileKey, string componentKey) : base(fileKey, "File")
        {
            FileKey = fileKey;
            ComponentKey = componentKey;
        }

        public string FileKey { get; }

        public string ComponentKey { get; }

        public IReadOnlyDictionary<PATRuleCode, string> AppliesToRules => PermissionAppliesToRules.DirectoryPATDescriptions;

        protected override FileSecurity NewSecurityObject() => new FileSecurity();

        protected override FileSystemAccessRule NewRule(IAccessRuleModel ruleModel)
        {
            return new FileSystemAccessRule(new SecurityIdentifier(ruleModel.Sid), (FileSystemRights)ruleModel.AccessMask, ruleModel.Type);
        }

        protected override IAccessRuleModel NewRuleModel(string sid)
        {
            return new FileSystemAccessRuleModel(new FileSystemAccessRule(new SecurityIdentifier(sid), FileSystemRights.ReadAndExecute, AccessControlType.Allow));
        }

        protected override void OnConfirmed()
        {
            AddOrUpdateMsiLockPermissionTable(FileKey, Sddl, MsiDatabaseManager.GetDatabase().FindTable("File"));
        }

        protected override string GetDefaultSDDL() => DefaultSddl;

        protected override string GetDefaultAndUserSDDL() => DefaultAndUserSddl;
    }
}
