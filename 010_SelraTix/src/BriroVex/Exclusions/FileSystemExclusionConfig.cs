/*
 * Loads a list of file-system exclusions through AbstractConfig and turns each entry into compiled
 * matcher delegates. It then answers whether a given path is excluded. Init recompiles all entries
 * and rebuilds both exposed collections after construction, reload, add, remove and replace. Each
 * entry picks one of three matchers from its Path: a regex, a star wildcard, or a plain path that
 * also covers everything beneath it. Entries marked ExcludeOnlyIfEmpty match only an exactly named
 * directory that has no entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using SelraTix.Commons;
using SelraTix.Commons.Config;

namespace BriroVex.Exclusions
{
    public class FileSystemExclusionConfig : AbstractConfig<FileSystemExclusionsXml, string>
    {
        public static readonly string DefaultAppPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Exclusions", "FileSystemExclusions.xml");
        public static readonly string DefaultUserPath = Path.Combine("%AppData%", "SelraTix", "Exclusions", "FileSystemExclusions.xml");

        public FileSystemExclusionConfig()
            : base(DependencyManager.Find<MrpFilesAndDirectories>().FileExclusionsPath.ExpandEnvVars(), DefaultAppPath.ExpandEnvVars(), new OnDiskXmlSerializer<FileSystemExclusionsXml>())
        {
            // Compiles the matchers right after the base constructor, so IsExcluded never calls an
            // unset delegate.
            Init();
        }

        /// <summary>
        /// Wraps the live Config list without copying it, while ExcludeAtCapture is a copied subset
        /// that only Init refreshes.
        /// </summary>
        public IReadOnlyCollection<FileSystemExclusion> Exclusions { get; private set; }
        public IReadOnlyCollection<FileSystemExclusion> ExcludeAtCapture { get; private set; }

        public void Add(FileSystemExclusion exclusion)
        {
            Config.Exclusions.Add(exclusion);
            Init();
            Save();
        }

        public void Remove(FileSystemExclusion exclusion)
        {
            // Matches by ordinal, case-sensitive Path equality and removes only the first hit;
            // entries with a null Path are never removed, and nothing is saved when no entry
            // matches.
            var inList = Config.Exclusions.Where(exc => exc.Path != null && exc.Path.Equals(exclusion.Path)).FirstOrDefault();
            if (inList != null)
            {
                Config.Exclusions.Remove(inList);
                Init();
                Save();
            }
        }

        public override void ReloadFromSource()
        {
            base.ReloadFromSource();
            Init();
        }

        public void ReplaceExclusions(IEnumerable<FileSystemExclusion> newExclusions)
        {
            // Unlike Add and Remove, this does not call Save.
            Config.Exclusions = newExclusions.ToList();
            Init();
        }

        public bool IsExcludedAtCapture(string path, bool isDirectory)
        {
            // Returns true on the first matching entry, and false for an empty list.
            foreach (var exc in ExcludeAtCapture)
            {
                if (exc.IsExcluded(path, isDirectory))
                    return true;
            }
            return false;
        }

        public bool IsExcluded(string path, bool isDirectory)
        {
            foreach (var exc in Exclusions)
            {
                if (exc.IsExcluded(path, isDirectory))
                    return true;
            }
            return false;
        }

        private void Init()
        {
            // An invalid regex in any entry throws here, from the constructor or the mutating call
            // that ran Init.
            Config.Exclusions.ForEach(exc => exc.Compile());
            Exclusions = Config.Exclusions.AsReadOnly();
            ExcludeAtCapture = (from e in Exclusions
                                where e.ExcludeAtCapture
                                select e).ToList().AsReadOnly();
        }
    }

    [XmlRoot("Exclusions")]
    public class FileSystemExclusionsXml : IConfigRoot
    {
        [XmlElement("Exclusion")]
        public List<FileSystemExclusion> Exclusions { get; set; }
    }

    [XmlType("Exclusion")]
    public class FileSystemExclusion
    {
        /// <summary>
        /// Set only by Compile; until it runs, both matchers are null.
        /// </summary>
        private Func<string, bool> _pathMatcher;
        private Func<string, bool> _excludeOnlyIfEmptyMatcher;

        [XmlAttribute("Path")]
        public string Path { get; set; }

        [XmlAttribute("IsRegex")]
        public bool IsRegex { get; set; }

        [XmlAttribute("ExcludeAtCapture")]
        public bool ExcludeAtCapture { get; set; }

        [XmlAttribute("ExcludeOnlyIfEmpty")]
        public bool ExcludeOnlyIfEmpty { get; set; }

        [XmlIgnore]
        public string ExpandedPath => Path?.ExpandEnvVars();

        public void Compile()
        {
            string ep = ExpandedPath;
            if (ep == null)
            {
                // An entry without a Path never matches anything.
                _pathMatcher = _ => false;
                _excludeOnlyIfEmptyMatcher = _ => false;
            }
            else if (IsRegex)
            {
                // The match is case-sensitive and unanchored unless the pattern itself says
                // otherwise, so it can hit anywhere in the path.
                var rx = new Regex(ep, RegexOptions.Compiled);
                _pathMatcher = path => rx.IsMatch(path);
                _excludeOnlyIfEmptyMatcher = _pathMatcher;
            }
            else if (ep.Contains("*"))
            {
                // Example: C:\Temp\*.log becomes ^C:\\Temp\\.*\.log$, which matches
                // c:\temp\a\b.log, because the match ignores case and .* crosses separators.
                var regexPattern = "^" + Regex.Escape(ep).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
                var wildcardRegex = new Regex(regexPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                _pathMatcher = path => wildcardRegex.IsMatch(path);
                _excludeOnlyIfEmptyMatcher = _pathMatcher;
            }
            else
            {
                var prefix = ep;
                // Example: C:\Data\ gives dirPrefix C:\Data, so C:\data\x matches, since the
                // character after the prefix is a separator, while C:\DataOld does not.
                var dirPrefix = ep.TrimEnd('\\', '/');
                // A plain path excludes itself and everything beneath it, but the
                // empty-directory test requires an exact match.
                _pathMatcher = path => path.Equals(prefix, StringComparison.OrdinalIgnoreCase)
                    || (path.Length > dirPrefix.Length
                        && (path[dirPrefix.Length] == '\\' || path[dirPrefix.Length] == '/')
                        && path.StartsWith(dirPrefix, StringComparison.OrdinalIgnoreCase));
                _excludeOnlyIfEmptyMatcher = path => path.Equals(prefix, StringComparison.OrdinalIgnoreCase);
            }
        }

        public bool IsExcluded(string path, bool isDirectory)
        {
            // A file is never excluded by an only-if-empty entry; a directory needs the exact
            // match and an empty listing.
            if (!isDirectory && ExcludeOnlyIfEmpty)
                return false;

            return ExcludeOnlyIfEmpty
                 ? _excludeOnlyIfEmptyMatcher(path) && IsDirectoryEmpty(path)
                 : _pathMatcher(path);
        }

        private static bool IsDirectoryEmpty(string path)
        {
            try
            {
                return Directory.EnumerateFileSystemEntries(path).IsEmpty();
            }
            catch
            {
                // Any failure while listing, such as a missing or unreadable directory, counts as
                // not empty, so the directory is not excluded.
                return false;
            }
        }
    }
}
