using System.Collections.Generic;
using System.Security.AccessControl;

namespace SelraTix.UI.Permissions
{
    /// <summary>
    /// Choices of the permission editors: the rule types and the well-known principals (SID to
    /// name).
    /// </summary>
    internal static class PermissionConstants
    {
        public static readonly IReadOnlyCollection<AccessControlType> AccessControlTypeList =
            new List<AccessControlType> { AccessControlType.Allow, AccessControlType.Deny }.AsReadOnly();

        public static readonly IReadOnlyDictionary<string, string> PredefinedPrincipalsDict = new Dictionary<string, string>
        {
            ["S-1-1-0"] = "Everyone",
            ["S-1-3-0"] = "CREATOR OWNER",
            ["S-1-5-11"] = "Authenticated Users",
            ["S-1-5-18"] = "SYSTEM",
            ["S-1-5-19"] = "LOCAL SERVICE",
            ["S-1-5-20"] = "NETWORK SERVICE",
            ["S-1-5-32-544"] = "Administrators",
            ["S-1-5-32-545"] = "Users",
            ["S-1-15-2-1"] = "ALL APPLICATION PACKAGES",
        };
    }

    /// <summary>
    /// Translates between the "applies to" choices and the inheritance and propagation flags of an
    /// access rule (folders: Windows' own choices; registry keys: key, key and subkeys, subkeys).
    /// </summary>
    internal static class PermissionAppliesToRules
    {
        private static readonly Dictionary<PATRuleCode, (InheritanceFlags InheritanceFlags, PropagationFlags PropagationFlags)> Flags = new()
        {
            [PATRuleCode.ThisFolderOnly] = (InheritanceFlags.None, PropagationFlags.None),
            [PATRuleCode.ThisFolderSubfoldersAndFiles] = (InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None),
            [PATRuleCode.ThisFolderAndSubfolders] = (InheritanceFlags.ContainerInherit, PropagationFlags.None),
            [PATRuleCode.ThisFolderAndFiles] = (InheritanceFlags.ObjectInherit, PropagationFlags.None),
            [PATRuleCode.SubfoldersAndFilesOnly] = (InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly),
            [PATRuleCode.SubfoldersOnly] = (InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly),
            [PATRuleCode.FilesOnly] = (InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly),
            [PATRuleCode.ThisKeyOnly] = (InheritanceFlags.None, PropagationFlags.None),
            [PATRuleCode.ThisKeyAndSubkeys] = (InheritanceFlags.ContainerInherit, PropagationFlags.None),
            [PATRuleCode.SubkeysOnly] = (InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly),
        };

        public static readonly IReadOnlyDictionary<PATRuleCode, string> DirectoryPATDescriptions = new Dictionary<PATRuleCode, string>
        {
            [PATRuleCode.ThisFolderSubfoldersAndFiles] = "This folder, subfolders and files",
            [PATRuleCode.ThisFolderOnly] = "This folder only",
            [PATRuleCode.ThisFolderAndSubfolders] = "This folder and subfolders",
            [PATRuleCode.ThisFolderAndFiles] = "This folder and files",
            [PATRuleCode.SubfoldersAndFilesOnly] = "Subfolders and files only",
            [PATRuleCode.SubfoldersOnly] = "Subfolders only",
            [PATRuleCode.FilesOnly] = "Files only",
        };

        public static readonly IReadOnlyDictionary<PATRuleCode, string> RegistryPATDescriptions = new Dictionary<PATRuleCode, string>
        {
            [PATRuleCode.ThisKeyAndSubkeys] = "This key and subkeys",
            [PATRuleCode.ThisKeyOnly] = "This key only",
            [PATRuleCode.SubkeysOnly] = "Subkeys only",
        };

        public static (InheritanceFlags InheritanceFlags, PropagationFlags PropagationFlags) ToDirectoryFlags(PATRuleCode code, bool noPropagateInherit)
        {
            return ToFlags(code, noPropagateInherit);
        }

        public static (InheritanceFlags InheritanceFlags, PropagationFlags PropagationFlags) ToRegistryFlags(PATRuleCode code, bool noPropagateInherit)
        {
            return ToFlags(code, noPropagateInherit);
        }

        public static PATRuleCode ToDirectoryRuleCode(InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags)
        {
            return ToRuleCode(DirectoryPATDescriptions.Keys, inheritanceFlags, propagationFlags);
        }

        public static PATRuleCode ToRegistryRuleCode(InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags)
        {
            return ToRuleCode(RegistryPATDescriptions.Keys, inheritanceFlags, propagationFlags);
        }

        public static bool IsNoPropagate(PropagationFlags propagationFlags)
        {
            return (propagationFlags & PropagationFlags.NoPropagateInherit) == PropagationFlags.NoPropagateInherit;
        }

        /// <summary>
        /// Only a rule that is inherited at all can stop its inheritance below the first level.
        /// </summary>
        public static bool IsNoPropagateAllowed(InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags)
        {
            return inheritanceFlags != InheritanceFlags.None;
        }

        private static (InheritanceFlags InheritanceFlags, PropagationFlags PropagationFlags) ToFlags(PATRuleCode code, bool noPropagateInherit)
        {
            (InheritanceFlags InheritanceFlags, PropagationFlags PropagationFlags) flags = Flags.TryGetValue(code, out var value) ? value : (InheritanceFlags.None, PropagationFlags.None);
            if (noPropagateInherit && flags.InheritanceFlags != InheritanceFlags.None)
            {
                flags.PropagationFlags |= PropagationFlags.NoPropagateInherit;
            }

            return flags;
        }

        private static PATRuleCode ToRuleCode(IEnumerable<PATRuleCode> codes, InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags)
        {
            var withoutNoPropagate = propagationFlags & ~PropagationFlags.NoPropagateInherit;
            foreach (var code in codes)
            {
                if (Flags[code].InheritanceFlags == inheritanceFlags && Flags[code].PropagationFlags == withoutNoPropagate)
                {
                    return code;
                }
            }

            return PATRuleCode.Unkonwn;
        }
    }

    /// <summary>
    /// Names of the tables and columns the permission editors write.
    /// </summary>
    internal static class AppResources
    {
        public static class Tables
        {
            public static readonly TableResource Component = new TableResource("Component");
            public static readonly TableResource CreateFolder = new TableResource("CreateFolder");
        }

        public static class Mappings
        {
            public static readonly ComponentColumns Component = new ComponentColumns();
            public static readonly CreateFolderColumns CreateFolder = new CreateFolderColumns();
        }

        public sealed class TableResource
        {
            public TableResource(string name)
            {
                Name = name;
            }

            public string Name { get; }
        }

        public sealed class ComponentColumns
        {
            public string Component => "Component";
            public string ComponentId => "ComponentId";
            public string Directory_ => "Directory_";
            public string Attributes => "Attributes";
            public string KeyPath => "KeyPath";
        }

        public sealed class CreateFolderColumns
        {
            public string Directory_ => "Directory_";
            public string Component_ => "Component_";
        }
    }
}
