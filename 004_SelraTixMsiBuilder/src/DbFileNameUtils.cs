using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Database;

namespace SelraTix.Msi.Builder
{
	public static class DbFileNameUtils
	{
		/// <summary>
		/// 8.3 rule: a stem of up to 7 characters is accepted as is. Anything longer, or any
		/// extension over 3 characters, gets a generated short name.
		/// </summary>
		private const int MaxFileNameLength = 7;

		private const int MaxFileExtensionLength = 3;

		private static readonly string PredefinedDatabasePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Default.msi");

		private static readonly IReadOnlyCollection<char> NotAllowedFileNameChars = new List<char> {'.', '+', '?', '[', ']', ' ' }.AsReadOnly();

		public static string GetPredefinedDatabasePath()
		{
			return DbFileNameUtils.PredefinedDatabasePath;
		}

		public static string GetTargetName(string fileName, bool useShortNames = false)
		{
			return MsiDatabaseUtils.GetTargetName(fileName, useShortNames);
		}

		public static string GetSourceName(string fileName, bool useShortNames = false)
		{
			return MsiDatabaseUtils.GetSourceName(fileName, useShortNames);
		}

		/// <summary>
		/// Returns "&lt;short&gt;|&lt;long&gt;" when the name does not fit 8.3 or its stem contains
		/// a disallowed character. For example, "readme.md" is kept, while "LongName.txt" becomes
		/// "&lt;generated&gt;|LongName.txt". A null name is returned unchanged.
		/// </summary>
		public static string FormatFileName(string fileName, ShortNameGenerator shortNameGenerator)
		{
			if (fileName != null)
			{
				string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
				// RemoveFirst drops the leading dot, so ".txt" is compared as "txt".
				string fileExtension = Path.GetExtension(fileName).RemoveFirst();
				// For file extension we do not check long/short names. If file extension is longer then 3 chars it will be alias as <PK>|<FileName>
				if (fileNameWithoutExtension.Length > DbFileNameUtils.MaxFileNameLength || fileExtension.Length > DbFileNameUtils.MaxFileExtensionLength || fileNameWithoutExtension.ToCharArray().ContainsAtLeastOne(DbFileNameUtils.NotAllowedFileNameChars))
				{
					return shortNameGenerator.GenerateNewName() + "|" + fileName;
				}
			}
			return fileName;
		}

        /// <summary>
        /// Cleanup file path and expand environment variables
        /// </summary>
        /// <param name="filePath">Full path that may contain environment variables</param>
        /// <returns>Expanded file path string</returns>
        public static string ExpandPath(string filePath)
        {
            // Any failure during expansion or normalisation returns the input unchanged instead of
            // throwing.
            try
            {
                if (filePath.IsEmpty())
                {
                    return filePath;
                }

                return new FileInfo(Environment.ExpandEnvironmentVariables(filePath)).FullName;
            }
            catch
            {
                return filePath;
            }            
        }

        /// <summary>
        /// Cleanup file path and expand environment variables.        
        /// If path has no extension try to find file with any extension.
        /// </summary>
        /// <param name="filePath">Full path that may contain environment variables</param>
        /// <returns>Expanded file path string</returns>
        public static string ExpandAndHandlePathsWithoutExtensions(string filePath)
        {
            try
            {
                if (filePath.IsEmpty())
                {
                    return filePath;
                }

                string expandedPath = ExpandPath(filePath);

                if (Directory.Exists(expandedPath))
                {
                    return expandedPath;
                }

                // For a path with no extension, returns the first file in the parent directory
                // whose stem matches case-insensitively, for example "tool" resolves to
                // "tool.exe". If there is no match, the result is null, not the input.
                if (!Path.HasExtension(expandedPath)) 
                {
                    expandedPath = Directory.GetFiles(Directory.GetParent(expandedPath).ToString(),
                                            Path.GetFileName(expandedPath) + ".*")
                                    ?.Where(path => Path.Combine(Path.GetDirectoryName(expandedPath), Path.GetFileNameWithoutExtension(expandedPath)).Equals(Path.Combine(Path.GetDirectoryName(expandedPath), Path.GetFileNameWithoutExtension(path)), StringComparison.OrdinalIgnoreCase))
                                    ?.FirstOrDefault();
                }

                return expandedPath;
            }
            catch
            {
                return filePath;
            }
        }
	}
}
