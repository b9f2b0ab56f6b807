using System;
using System.Linq;

namespace SelraTix.Msi.Builder
{
	/// <summary>
	/// The path functions of System.IO.Path as the builder uses them, for a build that runs on a
	/// machine other than Windows. The builder works on two kinds of paths: paths of the Windows
	/// machine the package installs on (target paths such as "C:\Program Files\App\app.exe",
	/// registry keys) and paths of the build machine (sources, output). On Windows every member is
	/// System.IO.Path's. Elsewhere a path written the Windows way (with a backslash or a drive
	/// letter) is taken apart by Windows rules, and any other path goes to System.IO.Path. Being
	/// in this namespace, the class is the "Path" the builder's files bind to.
	/// </summary>
	internal static class Path
	{
		/// <summary>
		/// The separator of target paths and registry keys.
		/// </summary>
		internal const char DirectorySeparatorChar = '\\';

		internal static readonly char PathSeparator = System.IO.Path.PathSeparator;

		/// <summary>
		/// The system folder of the Windows machine the package installs on: this machine's on
		/// Windows, otherwise the Windows default.
		/// </summary>
		internal static string SystemDirectory => OperatingSystem.IsWindows() ? Environment.SystemDirectory : @"C:\Windows\System32";

		internal static string Combine(params string[] paths)
		{
			if (OperatingSystem.IsWindows() || !paths.Any(IsWindowsPath))
			{
				return System.IO.Path.Combine(paths);
			}

			string combined = string.Empty;
			foreach (string path in paths)
			{
				if (path == null)
				{
					throw new ArgumentNullException(nameof(paths));
				}

				if (path.Length == 0)
				{
					continue;
				}

				// As on Windows, a rooted part starts the path again. Parts put under a path of
				// this machine become folders of this machine.
				if (combined.Length == 0 || GetRootLength(path) > 0)
				{
					combined = path;
				}
				else if (IsWindowsPath(combined))
				{
					combined += (IsSeparator(combined[^1]) ? string.Empty : "\\") + path;
				}
				else
				{
					combined = System.IO.Path.Combine(combined, path.Replace('\\', '/'));
				}
			}

			return combined;
		}

		internal static string GetDirectoryName(string path)
		{
			if (OperatingSystem.IsWindows() || !IsWindowsPath(path))
			{
				return System.IO.Path.GetDirectoryName(path);
			}

			int rootLength = GetRootLength(path);
			int end = path.Length;
			while (end > rootLength && !IsSeparator(path[end - 1]))
			{
				end--;
			}

			if (end <= rootLength)
			{
				// "C:\" and "C:" have no parent, while "C:\A" has "C:\".
				return end == path.Length ? null : path.Substring(0, rootLength);
			}

			while (end > rootLength && IsSeparator(path[end - 1]))
			{
				end--;
			}

			return path.Substring(0, Math.Max(end, rootLength));
		}

		internal static string GetFileName(string path)
		{
			if (OperatingSystem.IsWindows() || !IsWindowsPath(path))
			{
				return System.IO.Path.GetFileName(path);
			}

			int start = path.Length;
			while (start > 0 && !IsSeparator(path[start - 1]) && path[start - 1] != ':')
			{
				start--;
			}

			return path.Substring(start);
		}

		internal static string GetFileNameWithoutExtension(string path)
		{
			return System.IO.Path.GetFileNameWithoutExtension(GetFileName(path));
		}

		internal static string GetExtension(string path)
		{
			return System.IO.Path.GetExtension(GetFileName(path));
		}

		internal static bool HasExtension(string path)
		{
			return System.IO.Path.HasExtension(GetFileName(path));
		}

		internal static string ChangeExtension(string path, string extension)
		{
			if (OperatingSystem.IsWindows() || !IsWindowsPath(path))
			{
				return System.IO.Path.ChangeExtension(path, extension);
			}

			string fileName = GetFileName(path);
			return path.Substring(0, path.Length - fileName.Length) + System.IO.Path.ChangeExtension(fileName, extension);
		}

		internal static string GetPathRoot(string path)
		{
			if (OperatingSystem.IsWindows() || !IsWindowsPath(path))
			{
				return System.IO.Path.GetPathRoot(path);
			}

			return path.Substring(0, GetRootLength(path));
		}

		/// <summary>
		/// A Windows path names no folder of this machine, so it is returned as written.
		/// </summary>
		internal static string GetFullPath(string path)
		{
			if (OperatingSystem.IsWindows() || !IsWindowsPath(path))
			{
				return System.IO.Path.GetFullPath(path);
			}

			return path;
		}

		private static bool IsWindowsPath(string path)
		{
			return path != null && (path.Contains('\\') || (path.Length >= 2 && path[1] == ':' && char.IsAsciiLetter(path[0])));
		}

		private static bool IsSeparator(char c)
		{
			return c == '\\' || c == '/';
		}

		/// <summary>
		/// "C:\" and "\\server\share\" have a root of that length, "C:" of 2 and "\" of 1; a
		/// relative path has none.
		/// </summary>
		private static int GetRootLength(string path)
		{
			if (path.Length >= 2 && path[1] == ':' && char.IsAsciiLetter(path[0]))
			{
				return path.Length >= 3 && IsSeparator(path[2]) ? 3 : 2;
			}

			if (path.Length >= 2 && IsSeparator(path[0]) && IsSeparator(path[1]))
			{
				int share = path.IndexOfAny(new[] { '\\', '/' }, 2);
				share = share < 0 ? -1 : path.IndexOfAny(new[] { '\\', '/' }, share + 1);
				return share < 0 ? path.Length : share + 1;
			}

			return path.Length >= 1 && IsSeparator(path[0]) ? 1 : 0;
		}
	}
}
