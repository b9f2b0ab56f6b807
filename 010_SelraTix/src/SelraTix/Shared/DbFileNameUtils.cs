/*
 * Parses and builds the short|long file name strings stored in the package database, and expands
 * file-system paths. GetTargetName and GetSourceName pick the short or long form from the target
 * or source part of a colon-separated value. FormatFileName prepends a generated short name when a
 * name breaks its limits. The two path helpers resolve environment variables and extension-less
 * file names, returning the input unchanged when anything throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelraTix.Commons;

namespace SelraTix.Shared {
    /// <summary>
    /// logic and order: GetTargetName --> GetSourceName
    /// FormatFileName must be invoked where a new file is added to database
    /// </summary>
    public static class DbFileNameUtils { 
        private static readonly IReadOnlyCollection<char> NotAllowedFileNameChars = new List<char> { '.', '+', '?', '[', ']', ' ' }.AsReadOnly();

        private const int MaxFileNameLength = 7;
        private const int MaxFileExtensionLength = 3;

        //$shortFileName$|$longFileName$"
        public static string GetTargetName(string fileName, bool useShortNames = false) {
            if (fileName.IsEmpty()) {
                return null;
            }

            
            // Example: "APP|Application:SRC|Source" keeps "APP|Application" and returns
            // "Application", or "APP" when short names are asked for; a value without '|' is
            // returned as it is.
            var splitNames = fileName.Split(new[] { ':' }, 3);
            //:{shortFileName}|{longFileName}| or {shortFileName}|{longFileName}|
            var targetName = splitNames[0];

            splitNames = targetName.Split(new[] { '|' }, 2);
            if (splitNames.Length == 2) {
                targetName = useShortNames ? splitNames[0] : splitNames[1];
            }
            return targetName;
        }

        public static string GetSourceName(string fileName, bool useShortNames = false) {
            if (fileName.IsEmpty()) {
                return null;
            }

            var splitNames = fileName.Split(new[] { ':' }, 3);
            // With three colon-separated parts the pieces are regrouped into two strings and the
            // second is taken below as the source part. With two parts the part after the colon is
            // used, and with one the whole value is.
            if (splitNames.Length == 3) {  // has also component id
                splitNames = fileName.Split(new[] { ':', '|' }, 4);
                if (splitNames.Length == 4) {
                    splitNames = new[] { splitNames[0] + '|' + splitNames[2], splitNames[1] + '|' + splitNames[3] };
                } else {
                    splitNames = new[] { splitNames[0] + '|' + splitNames[1], splitNames[1] + '|' + splitNames[2] };
                }
            }

            //:{shortFileName}|{longFileName}| or {shortFileName}|{longFileName}|
            var targetName = splitNames.Length == 2 ? splitNames[1] : splitNames[0];

            splitNames = targetName.Split(new[] { '|' }, 2);
            if (splitNames.Length == 2) {
                targetName = useShortNames ? splitNames[0] : splitNames[1];
            }
            return targetName;
        }

        /// <summary>
        /// Example: "Application.exe" has an 11-character name, over the limit of 7, so the result
        /// is a generated short name, '|', then "Application.exe"; "My File.txt" is renamed too
        /// because of the space. A null name is returned as null.
        /// </summary>
        public static string FormatFileName(string fileName, ShortNameGenerator shortNameGenerator) {
            if(fileName != null) {
                var fileNameOnly = Path.GetFileNameWithoutExtension(fileName);
                var extensionOnly = Path.GetExtension(fileName).RemoveFirst();
                if(fileNameOnly.Length > MaxFileNameLength || extensionOnly.Length > MaxFileExtensionLength
                    || fileNameOnly.ToCharArray().ContainsAtLeastOne(NotAllowedFileNameChars)) {
                    return shortNameGenerator.GenerateNewName() + "|" + fileName;
                }
            }
            return fileName;

        }

        public static string ExpandPath(string filePath) {
            try {
                if (filePath.IsEmpty()) {
                    return filePath;
                }
                var expandedPath = System.Environment.ExpandEnvironmentVariables(filePath);
                // FileInfo turns a relative path into an absolute one using the current directory.
                return new FileInfo(expandedPath).FullName;
            }
            catch {
                return filePath;
            }
        }

        public static string ExpandAndHandlePathsWithoutExtensions(this string filePath) {
            try {
                if (filePath.IsEmpty()) {
                    return filePath;
                }
                var expandedPath = ExpandPath(filePath);

                if (Directory.Exists(expandedPath))
                {
                    return expandedPath;
                }

                // Example: for "C:\tools\run" the pattern "run.*" may match "run.exe" and
                // "run.cfg.xml". Only names whose part before the last extension equals "run",
                // ignoring case, pass, so "run.exe" is chosen; when nothing matches the result is
                // null.
                if (!Path.HasExtension(expandedPath)) {
                    //Find correct file, only when extension is missing in original path
                    var targetPath = Directory.GetFiles(Directory.GetParent(expandedPath).ToString(), Path.GetFileName(expandedPath) + ".*").Where(path =>
                        Path.Combine(Path.GetDirectoryName(expandedPath), Path.GetFileNameWithoutExtension(expandedPath)).Equals(
                            Path.Combine(Path.GetDirectoryName(expandedPath), Path.GetFileNameWithoutExtension(path)), StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                    expandedPath = targetPath;
                }
                return expandedPath;
            }
            catch {
                // A missing parent directory or any other failure returns the caller's original,
                // unexpanded path.
                return filePath;
            }
        }
    }
}
