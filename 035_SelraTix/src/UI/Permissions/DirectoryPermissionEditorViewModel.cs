/*
 * Edits the permissions of one installer directory, identified by its key, and on confirm writes
 * them into the MSI database. The generic base class runs the editor, and this subclass supplies
 * the directory-specific parts: a DirectorySecurity object, conversion between rule models and
 * FileSystemAccessRule objects with directory inheritance flags, two default SDDL templates, and
 * the database writes. OnConfirmed first makes sure a Component row and then a CreateFolder row
 * exist for the directory, in that order. It then passes the current SDDL to the lock-permission
 * table update.
 */
using SelraTix.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace SelraTix.UI.Permissions
{
    class DirectoryPermissionEditorViewModel : FileSystemPermissionEditorViewModel<DirectorySecurity>
    {
        /// <summary>
        /// Both templates make Administrators the owner and SYSTEM the group, and mark the DACL
        /// auto-inherited (AI). Every entry is object- and container-inherit (OICI), so it reaches
        /// files and subfolders.
        /// </summary>
        private const string DefaultSddl = "O:BAG:SYD:" +
            "AI(A;OICI;GA;;;SY)" +                                                      // SYSTEM: Full control
            "(A;OICI;GA;;;BA)" +                                                        // ADMINISTRATORS: Full control
            "(A;OICI;GXGR;;;BU)" +                                                      // USERS: Read and execute
            "(A;OICI;GA;;;CO)" +                                                        // CREATOR OWNER: Full contrl
            "(A;OICI;GXGR;;;AC)";                                                       // ALL APPLICATION PACKAGES: read and execute

        /// <summary>
        /// Same as DefaultSddl, except that Users get the modify mask instead of generic read and
        /// execute, and that entry comes first.
        /// </summary>
        private const string DefaultAndUserSddl = "O:BAG:SYD:" +
            "AI(A;OICI;0x1301bf;;;BU)" +                    // USERS: Modify
            "(A;OICI;GA;;;SY)" +                                                        // SYSTEM: Full control
            "(A;OICI;GA;;;BA)" +                                                        // ADMINISTRATORS: Full control
            "(A;OICI;GA;;;CO)" +                                                        // CREATOR OWNER: Full contrl
            "(A;OICI;GXGR;;;AC)";                                                       // ALL APPLICATION PACKAGES: read and execute

        public DirectoryPermissionEditorViewModel(string directoryKey) : base(directoryKey, AppResources.Tables.CreateFolder.Name)
        {
            // FirstOrDefault leaves the selection null when the base loaded no rules.
            this.SelectedAccessRule = this.AccessRules.FirstOrDefault();

            this.DirectoryKey = directoryKey;
        }

        protected override DirectorySecurity NewSecurityObject() => new DirectorySecurity();

        /// <summary>
        /// Turns an edited model back into a rule. AppliesTo and NoPropagateInherit become
        /// inheritance and propagation flags, and AccessMask is cast straight to FileSystemRights.
        /// The SecurityIdentifier constructor throws if Sid is not a valid SID string.
        /// </summary>
        protected override FileSystemAccessRule NewRule(IAccessRuleModel ruleModel)
        {
            var flags = PermissionAppliesToRules.ToDirectoryFlags(ruleModel.AppliesTo, ruleModel.NoPropagateInherit);

            var rule = new FileSystemAccessRule(
                identity: new SecurityIdentifier(ruleModel.Sid),
                fileSystemRights: (FileSystemRights)ruleModel.AccessMask,
                inheritanceFlags: flags.InheritanceFlags,
                propagationFlags: flags.PropagationFlags,
                type: ruleModel.Type);

            return rule;
        }

        /// <summary>
        /// Default for a newly added principal: allow read and execute, inherited by subfolders and
        /// files, with no propagation limit.
        /// </summary>
        protected override IAccessRuleModel NewRuleModel(string sid)
        {
            var rule = new FileSystemAccessRule(
                identity: new SecurityIdentifier(sid),
                fileSystemRights: FileSystemRights.ReadAndExecute,
                inheritanceFlags: InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                propagationFlags: PropagationFlags.None,
                type: AccessControlType.Allow);

            return new FileSystemAccessRuleModel(rule);
        }

        protected override void OnConfirmed()
        {
            var createFolderTable = MsiDatabaseUtils.FindOrInitPredefinedTable(AppResources.Tables.CreateFolder.Name);
            var componentTable = MsiDatabaseUtils.FindOrInitPredefinedTable(AppResources.Tables.Component.Name);
            
            // Reuses the component of this directory whose KeyPath is null, if there is one.
            var componentRow = componentTable.FindRows()
                    .Where(AppResources.Mappings.Component.KeyPath, null)
                            .Where(AppResources.Mappings.Component.Directory_, this.DirectoryKey)
                                    .GetSingleResult();

            if (componentRow == null)
            {
                // The new component's key is built from DirectoryKey with a "_C" suffix and made
                // unique within the table. It gets a fresh ComponentId GUID and zero attributes,
                // and is connected to the main feature.
                componentRow = componentTable.CreateRow();
                componentRow[AppResources.Mappings.Component.Component].Value = MsiDatabaseUtils.GenerateUniqueKey(table: componentTable, columnName: AppResources.Mappings.Component.Component, value: this.DirectoryKey, suffix: "_C");
                componentRow[AppResources.Mappings.Component.ComponentId].Value = MsiDatabaseUtils.GenerateGuid();
                componentRow[AppResources.Mappings.Component.Directory_].Value = this.DirectoryKey;
                componentRow[AppResources.Mappings.Component.Attributes].Value = 0;

                componentTable.AddRow(componentRow, null);

                MsiDatabaseUtils.ConnectComponentToMainFeature(componentRow[AppResources.Mappings.Component.Component].ValueAsString());
            }

            // An existing CreateFolder row for the directory is kept as it is, even if it names
            // another component. Only a missing row is created and pointed at componentRow.
            var createFolderRow = createFolderTable.FindRows().Where(AppResources.Mappings.CreateFolder.Directory_, this.DirectoryKey).GetSingleResult();

            if (createFolderRow == null)
            {
                createFolderRow = createFolderTable.CreateRow();
                createFolderRow[AppResources.Mappings.CreateFolder.Directory_].Value = this.DirectoryKey;
                // componentRow cannot be null here, because the block above creates one when the
                // lookup finds nothing.
                createFolderRow[AppResources.Mappings.CreateFolder.Component_].Value = componentRow[AppResources.Mappings.Component.Component].ValueAsString();

                createFolderTable.AddRow(createFolderRow, null);
            }

            // Runs only after both rows are in place. It receives the directory key, the SDDL
            // built by the base and the CreateFolder table.
            this.AddOrUpdateMsiLockPermissionTable(
                    this.DirectoryKey,
                    this.Sddl,
                    createFolderTable);
        }

        protected override string GetDefaultSDDL() => DefaultSddl;

        protected override string GetDefaultAndUserSDDL() => DefaultAndUserSddl;

        public string DirectoryKey { get; }

        /// <summary>
        /// Directory-specific applies-to choices for the UI. FileSystemAccessRuleModel uses the
        /// same dictionary for its descriptions and its fallback code.
        /// </summary>
        public IReadOnlyDictionary<PATRuleCode, string> AppliesToRules => PermissionAppliesToRules.DirectoryPATDescriptions;
    }
}
