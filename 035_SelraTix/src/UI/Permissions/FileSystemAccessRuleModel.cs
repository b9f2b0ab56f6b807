/*
 * Holds one file-system access rule as bindable state for the permission editor: principal,
 * allow/deny type, applies-to code, no-propagate option and checkbox flags derived from a
 * FileSystemRights mask. The constructor attaches ReactOnPropertyChanged before loading the rule,
 * so setting Sid and AppliesTo fills DisplayName and AppliesToDescription. Generic bits in the
 * incoming mask are first expanded to specific rights. Ticking or unticking a checkbox rewrites
 * FileSystemRights in the handler, and InitAccessControlValues then recomputes all checkboxes with
 * the handler detached. AccessMask gives the mask back as an int for building a rule.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace SelraTix.UI.Permissions
{
    class FileSystemAccessRuleModel : SelraTix.Presentation.NotifyDataErrorInfoSupport, IAccessRuleModel
    {
        /// <summary>
        /// The high generic bits of an access mask, as written GR, GW, GX and GA in SDDL. The enum
        /// is declared on Int64 so these values are positive numbers.
        /// </summary>
        [Flags]
        private enum GenericAccessRights : Int64
        {
            GENERIC_READ = 0x80000000,
            GENERIC_WRITE = 0x40000000,
            GENERIC_EXECUTE = 0x20000000,
            GENERIC_ALL = 0x10000000
        }

        private string sid;
        public string Sid
        {
            get => this.sid;
            set => this.SetProperty(ref this.sid, value);
        }

        private string displayName;
        public string DisplayName
        {
            get => this.displayName;
            set => this.SetProperty(ref this.displayName, value);
        }

        private AccessControlType type;
        public AccessControlType Type
        {
            get => this.type;
            set => this.SetProperty(ref this.type, value);
        }

        private PATRuleCode appliesTo;
        public PATRuleCode AppliesTo
        {
            get => this.appliesTo;
            set => this.SetProperty(ref this.appliesTo, value);
        }

        private string appliesToDescription;
        public string AppliesToDescription
        {
            get => this.appliesToDescription;
            set => this.SetProperty(ref this.appliesToDescription, value);
        }

        private bool noPropagateInherit;
        public bool NoPropagateInherit
        {
            get => this.noPropagateInherit;
            set => this.SetProperty(ref this.noPropagateInherit, value);
        }

        /// <summary>
        /// Whether the no-propagate option can be edited. It is computed from the rule's flags at
        /// load, and the handler never changes it.
        /// </summary>
        private bool noPropagateInheritEnabled;

        public bool NoPropagateInheritEnabled
        {
            get => this.noPropagateInheritEnabled;
            set => this.SetProperty(ref this.noPropagateInheritEnabled, value);
        }

        private bool fullControl;
        public bool FullControl
        {
            get => this.fullControl;
            set => this.SetProperty(ref this.fullControl, value);
        }

        private bool modify;
        public bool Modify
        {
            get => this.modify;
            set => this.SetProperty(ref this.modify, value);
        }

        private bool readAndExecute;
        public bool ReadAndExecute
        {
            get => this.readAndExecute;
            set => this.SetProperty(ref this.readAndExecute, value);
        }

        private bool listFolderContents;
        public bool ListFolderContents
        {
            get => this.listFolderContents;
            set => this.SetProperty(ref this.listFolderContents, value);
        }

        private bool read;
        public bool Read
        {
            get => this.read;
            set => this.SetProperty(ref this.read, value);
        }

        private bool write;
        public bool Write
        {
            get => this.write;
            set => this.SetProperty(ref this.write, value);
        }

        /// <summary>
        /// Set when the mask holds rights outside the checkbox combinations; see
        /// InitAccessControlValues.
        /// </summary>
        private bool specialPermissions;
        public bool SpecialPermissions
        {
            get => this.specialPermissions;
            set => this.SetProperty(ref this.specialPermissions, value);
        }
        public FileSystemAccessRuleModel(FileSystemAccessRule rule)
        {
            // Subscribing before InitFromRules matters, because the Sid and AppliesTo setters
            // inside it depend on the handler to fill DisplayName and AppliesToDescription.
            this.PropertyChanged += this.ReactOnPropertyChanged;
            this.InitFromRules(rule);
        }

        private void InitFromRules(FileSystemAccessRule rule)
        {
            this.Sid = rule.IdentityReference.Value;
            this.Type = rule.AccessControlType;

            this.AppliesTo = PermissionAppliesToRules.ToDirectoryRuleCode(rule.InheritanceFlags, rule.PropagationFlags);

            // A flag combination with no known code falls back to the key of the first directory
            // entry, so the model always holds a listed code.
            if (this.AppliesTo == PATRuleCode.Unkonwn)
            {
                this.AppliesTo = PermissionAppliesToRules.DirectoryPATDescriptions.First().Key;
            }

            this.NoPropagateInherit = PermissionAppliesToRules.IsNoPropagate(rule.PropagationFlags);
            this.NoPropagateInheritEnabled = PermissionAppliesToRules.IsNoPropagateAllowed(rule.InheritanceFlags, rule.PropagationFlags);
            // The int mask is widened to long. When GENERIC_READ, the sign bit, is set, the
            // widening sign-extends, but each test checks only its own bit, so the result is the
            // same.
            this.FileSystemRights = MapGenericAccessMask((int)rule.FileSystemRights);

            this.InitAccessControlValues();
        }

        /// <summary>
        /// Derives every checkbox from FileSystemRights. A box is ticked only when all bits of its
        /// combination are present, and ListFolderContents uses the same ReadAndExecute test. The
        /// handler is removed while this runs, because each setter would otherwise re-enter it and
        /// rewrite the mask from a half-updated state. The finally block restores the handler even
        /// if a setter throws.
        /// </summary>
        private void InitAccessControlValues()
        {
            try
            {
                this.PropertyChanged -= this.ReactOnPropertyChanged;

                this.Read = (this.FileSystemRights & FileSystemRights.Read) == FileSystemRights.Read;
                this.ReadAndExecute = (this.FileSystemRights & FileSystemRights.ReadAndExecute) == FileSystemRights.ReadAndExecute;
                this.ListFolderContents = (this.FileSystemRights & FileSystemRights.ReadAndExecute) == FileSystemRights.ReadAndExecute;
                this.Write = (this.FileSystemRights & FileSystemRights.Write) == FileSystemRights.Write;
                this.Modify = (this.FileSystemRights & FileSystemRights.Modify) == FileSystemRights.Modify;
                this.FullControl = (this.FileSystemRights & FileSystemRights.FullControl) == FileSystemRights.FullControl;

                var accessMask = (int)this.FileSystemRights;

                // Every checkbox combination fully contained in the mask is cleared from it, and
                // Synchronize, which every allow rule carries; whatever is left non-zero sets
                // SpecialPermissions.
                foreach (var entry in new[] { FileSystemRights.FullControl, FileSystemRights.Modify, FileSystemRights.ReadAndExecute, FileSystemRights.Read, FileSystemRights.Write, FileSystemRights.Synchronize })
                {
                    // Example: ReadAndExecute plus DeleteSubdirectoriesAndFiles contains the
                    // ReadAndExecute and Read combinations. Both are cleared, which leaves the
                    // delete bit, so SpecialPermissions becomes true. Plain Modify clears down to
                    // zero.
                    if (((int)this.FileSystemRights & (int)entry) == (int)entry)
                    {
                        accessMask &= ~(int)entry;
                    }
                }

                // This method only ever sets the flag. A mask that clears to zero leaves
                // SpecialPermissions at whatever value it already had.
                if (accessMask != 0)
                {
                    this.SpecialPermissions = true;
                }
            }
            finally
            {
                this.PropertyChanged += this.ReactOnPropertyChanged;
            }
        }

        /// <summary>
        /// Replaces generic bits with specific file rights. The read and execute branches assign
        /// rather than add, so when both bits are present, as in the GXGR entries of the default
        /// SDDL, the execute branch wins with ReadAndExecute plus Synchronize. Generic write is
        /// then OR-ed onto that result, and generic all replaces everything with FullControl. A
        /// mask with no generic bits passes through unchanged.
        /// </summary>
        private FileSystemRights MapGenericAccessMask(long accessMask)
        {
            var accessRights = (FileSystemRights)accessMask;

            if ((accessMask & (long)GenericAccessRights.GENERIC_READ) == (long)GenericAccessRights.GENERIC_READ)
            {
                accessRights = FileSystemRights.ReadData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.ReadAttributes | FileSystemRights.ReadPermissions | FileSystemRights.Synchronize;
            }

            if ((accessMask & (long)GenericAccessRights.GENERIC_EXECUTE) == (long)GenericAccessRights.GENERIC_EXECUTE)
            {
                accessRights = FileSystemRights.ReadData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.ExecuteFile | FileSystemRights.ReadAttributes | FileSystemRights.ReadPermissions | FileSystemRights.Synchronize;
            }

            if ((accessMask & (long)GenericAccessRights.GENERIC_WRITE) == (long)GenericAccessRights.GENERIC_WRITE)
            {
                accessRights |= FileSystemRights.Write | FileSystemRights.Synchronize;
            }

            if ((accessMask & (long)GenericAccessRights.GENERIC_ALL) == (long)GenericAccessRights.GENERIC_ALL)
            {
                accessRights = FileSystemRights.FullControl;
            }

            return accessRights;
        }

        private void ReactOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(this.Sid))
            {
                // A well-known SID shows its predefined name; any other SID is shown as the raw
                // string.
                this.DisplayName = PermissionConstants.PredefinedPrincipalsDict.TryGetValue(this.sid, out string name) ? name : this.sid;
            }

            if (args.PropertyName == nameof(this.AppliesTo))
            {
                // A code missing from the directory descriptions gets a null description.
                this.AppliesToDescription = PermissionAppliesToRules.DirectoryPATDescriptions.TryGetValue(this.AppliesTo, out string description) ? description : null;
            }

            // Ticking Read, ReadAndExecute, ListFolderContents or Write ORs its rights into the
            // existing mask. Every other change replaces the whole mask, which drops any rights
            // outside the new combination.
            if (args.PropertyName == nameof(this.FullControl))
            {
                if (this.FullControl)
                {
                    this.FileSystemRights = FileSystemRights.FullControl;
                }
                else
                {
                    // Unticking FullControl steps down to Modify instead of removing all rights.
                    this.FileSystemRights = FileSystemRights.Modify;
                }

                this.InitAccessControlValues();
            }
            else if (args.PropertyName == nameof(this.Modify))
            {
                if (this.Modify)
                {
                    this.FileSystemRights = FileSystemRights.Modify;
                }
                else
                {
                    // This is Modify without Delete, so after unticking Modify the Read,
                    // ReadAndExecute and Write checks still match.
                    this.FileSystemRights = FileSystemRights.ReadData | FileSystemRights.WriteData | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes | FileSystemRights.ExecuteFile | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes | FileSystemRights.ReadPermissions;
                }

                this.InitAccessControlValues();
            }
            else if (args.PropertyName == nameof(this.ReadAndExecute))
            {
                if (this.ReadAndExecute)
                {
                    this.FileSystemRights |= FileSystemRights.ReadAndExecute;
                }
                else
                {
                    // Example: starting from Modify, unticking keeps Read and also Write, because
                    // all Write bits were present. Execute and delete are dropped.
                    var keptRights = FileSystemRights.Read;

                    if ((this.FileSystemRights & FileSystemRights.Write) == FileSystemRights.Write)
                    {
                        keptRights |= FileSystemRights.Write;
                    }

                    this.FileSystemRights = keptRights;
                }

                this.InitAccessControlValues();
            }
            else if (args.PropertyName == nameof(this.ListFolderContents))
            {
                if (this.ListFolderContents)
                {
                    this.FileSystemRights |= FileSystemRights.ReadAndExecute;
                }
                else
                {
                    // Same logic as the ReadAndExecute branch, because both checkboxes test the
                    // same bits.
                    var keptRights = FileSystemRights.Read;

                    if ((this.FileSystemRights & FileSystemRights.Write) == FileSystemRights.Write)
                    {
                        keptRights |= FileSystemRights.Write;
                    }

                    this.FileSystemRights = keptRights;
                }

                this.InitAccessControlValues();
            }
            else if (args.PropertyName == nameof(this.Read))
            {
                if (this.Read)
                {
                    this.FileSystemRights |= FileSystemRights.Read;
                }
                else if ((this.FileSystemRights & FileSystemRights.Write) == FileSystemRights.Write)
                {
                    this.FileSystemRights = FileSystemRights.Write;
                }
                else
                {
                    this.FileSystemRights = 0;
                }

                this.InitAccessControlValues();
            }
            else if (args.PropertyName == nameof(this.Write))
            {
                if (this.Write)
                {
                    this.FileSystemRights |= FileSystemRights.Write;
                }
                else if ((this.FileSystemRights & FileSystemRights.ReadAndExecute) == FileSystemRights.ReadAndExecute)
                {
                    this.FileSystemRights = FileSystemRights.ReadAndExecute;
                }
                else if ((this.FileSystemRights & FileSystemRights.Read) == FileSystemRights.Read)
                {
                    this.FileSystemRights = FileSystemRights.Read;
                }
                else
                {
                    this.FileSystemRights = 0;
                }

                this.InitAccessControlValues();
            }
        }

        /// <summary>
        /// Changed only by InitFromRules and the handler. As an auto-property it raises no
        /// PropertyChanged itself; listeners see changes through the checkbox properties.
        /// </summary>
        public FileSystemRights FileSystemRights { get; private set; }
        /// <summary>
        /// Returns the predefined name for a known SID, or the SID string itself otherwise.
        /// </summary>
        private string ResolveSidDisplayName(string sid)
        {
            if (PermissionConstants.PredefinedPrincipalsDict.TryGetValue(sid, out string name))
            {
                return name;
            }

            return sid;
        }

        /// <summary>
        /// The mask reinterpreted as an int; DirectoryPermissionEditorViewModel.NewRule casts it
        /// back to FileSystemRights.
        /// </summary>
        public int AccessMask => (int)this.FileSystemRights;
    }
}
