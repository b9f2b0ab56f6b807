/*
 * Read-only model of an access rule: the trustee's SID and display name, an access mask, allow or
 * deny, the scope it applies to, and the no-propagate inheritance flags.
 */
using System.Security.AccessControl;

namespace SelraTix.UI.Permissions;

internal interface IAccessRuleModel
{
	string Sid { get; }
	string DisplayName { get; }
	int AccessMask { get; }
	AccessControlType Type { get; }
	PATRuleCode AppliesTo { get; }
	bool NoPropagateInherit { get; }
	bool NoPropagateInheritEnabled { get; }
}

/// <summary>
/// Folder and file scopes are listed first, then registry key scopes. ThisFolderOnly is 1, and each
/// later member counts up from it.
/// </summary>
internal enum PATRuleCode
{
	Unkonwn = 0,
	ThisFolderOnly = 1,
	ThisFolderSubfoldersAndFiles,
	ThisFolderAndSubfolders,
	ThisFolderAndFiles,
	SubfoldersAndFilesOnly,
	SubfoldersOnly,
	FilesOnly,
	ThisKeyOnly,
	ThisKeyAndSubkeys,
	SubkeysOnly,
}
