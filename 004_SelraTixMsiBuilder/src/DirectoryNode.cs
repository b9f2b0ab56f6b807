/*
 * A directory tree node that holds its FileSystemEntry, a display name taken from the target path,
 * and the shortcuts and INI files collected for it.
 */
using System.Collections.Generic;
using System.IO;
using SelraTix.Commons;
using SelraTix.Package;

namespace SelraTix.Msi.Builder
{
	internal class DirectoryNode : BaseTreeNode<DirectoryNode, FileItem>
	{
		internal List<Package.Shortcut> Shortcuts { get; } = new List<Package.Shortcut>();
		internal List<MsiIniFile> IniFiles { get; } = new List<Package.MsiIniFile>();

		internal DirectoryNode(FileSystemEntry path)
		{
			this.Path = path;
			this.DirectoryName = DirectoryNode.GetDirectoryName(path.TargetPath);
		}
		
		internal FileSystemEntry Path { get; }
		
		internal string DirectoryName { get; }

		/// <summary>
		/// If GetFileName gives an empty name for a non-empty path, the whole path is used as the
		/// name, with a trailing backslash added when it is missing.
		/// </summary>
		private static string GetDirectoryName(string path)
		{
			string dirName = SelraTix.Msi.Builder.Path.GetFileName(path);
			if (dirName.IsEmpty() && path.IsNotEmpty())
			{
                if (!path.EndsWith("\\"))
                {
                    return path + "\\";
                }
                else
                {
                    return path;
                }
			}

			return dirName;
		}
	}
}
