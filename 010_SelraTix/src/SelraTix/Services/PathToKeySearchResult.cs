/*
 * One path found in text, with the package key it maps to. The flags tell ConvertPaths whether to
 * write it as a directory, short-path or full-file reference.
 */
using System.IO;

using SelraTix.Database;
using SelraTix.Commons;

namespace SelraTix.Services
{
	public class PathToKeySearchResult
	{
		public PathToKeySearchResult(string key, string path, bool isDirectory = false, bool isShortPath = false)
		{
			Key = key;
			Path = path;
			IsDirectory = isDirectory;
			IsShortPath = isShortPath;
		}

		public string Key { get; }
		public string Path { get; }
		public bool IsDirectory { get; }
		public bool IsShortPath { get; }
	}
}
