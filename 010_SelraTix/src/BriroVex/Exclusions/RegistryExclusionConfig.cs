/*
 * Holds a list of registry exclusions loaded through AbstractConfig and compiles each entry's Path
 * into one matcher delegate. It then answers whether a key path, optionally together with a value
 * name, is excluded. Init recompiles the entries after construction, reload, add, remove and
 * replace. It also builds ExcludeAtCapture, which leaves out capture-flagged entries under four
 * uninstall and installer key roots. Entries with a Name apply only when names are being matched,
 * and entries without one apply to the key path alone.
 */
using SelraTix.Commons;
using SelraTix.Commons.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace BriroVex.Exclusions
{
    [XmlRoot("Exclusions")]
    public class RegistryExclusionsXml : IConfigRoot
    {
        [XmlElement("Exclusion")]
        public List<RegistryExclusion> Exclusions { get; set; }
    }

    public class RegistryExclusionConfig : AbstractConfig<RegistryExclusionsXml, string>
    {
        public static readonly string DefaultAppPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Exclusions", "RegistryExclusions.xml");
        public static readonly string DefaultUserPath = Path.Combine("%AppData%", "SelraTix", "Exclusions", "RegistryExclusions.xml");

        public RegistryExclusionConfig()
            : base(DependencyManager.Find<MrpFilesAndDirectories>().RegistryExclusionsPath.ExpandEnvVars(), DefaultAppPath.ExpandEnvVars(), new OnDiskXmlSerializer<RegistryExclusionsXml>())
        {
            // Compiles every entry before any IsExcluded call can reach an unset matcher.
            Init();
        }

        public IReadOnlyCollection<RegistryExclusion> Exclusions { get; private set; }
        public IReadOnlyCollection<RegistryExclusion> ExcludeAtCapture { get; private set; }

        public void Add(RegistryExclusion exclusion)
        {
            Config.Exclusions.Add(exclusion);
            Init();
            Save();
        }

        public void Remove(RegistryExclusion exclusion)
        {
            // Matches by ordinal, case-sensitive Path; only the first equal entry is removed, and
            // Save runs only when one is found.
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

        public void ReplaceExclusions(IEnumerable<RegistryExclusion> newExclusions)
        {
            // Replaces the list and recompiles it without calling Save.
            Config.Exclusions = newExclusions.ToList();
            Init();
        }

        public bool IsExcludedAtCapture(string path, string name, bool matchName)
        {
            // Checks only the capture subset that Init built, and returns true on the first hit.
            foreach (var exc in ExcludeAtCapture)
            {
                if (exc.IsExcluded(path, name, matchName))
                    return true;
            }
            return false;
        }

        public bool IsExcluded(string path, string name, bool matchName)
        {
            foreach (var exc in Exclusions)
            {
                if (exc.IsExcluded(path, name, matchName))
                    return true;
            }
            return false;
        }

        private void Init()
        {
            // An invalid regex in any entry throws here.
            Config.Exclusions.ForEach(exc => exc.Compile());
            // Exposes the live Config list itself; ExcludeAtCapture below is a separate copy that
            // only Init rebuilds.
            Exclusions = Config.Exclusions;
            // Entries under the listed uninstall and installer roots stay in Exclusions but are
            // kept out of the capture subset even when flagged; a null Path passes these filters
            // and still never matches.
            ExcludeAtCapture = (from e in Exclusions
                                where e.ExcludeAtCapture
                                where e.Path == null || !e.Path.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall", StringComparison.OrdinalIgnoreCase)
                                where e.Path == null || !e.Path.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", StringComparison.OrdinalIgnoreCase)
                                where e.Path == null || !e.Path.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Installer", StringComparison.OrdinalIgnoreCase)
                                where e.Path == null || !e.Path.StartsWith(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", StringComparison.OrdinalIgnoreCase)
                                select e).ToList().AsReadOnly();
        }
    }

    [XmlType("Exclusion")]
    public class RegistryExclusion
    {
        private Func<string, bool> _pathMatcher;

        [XmlAttribute("Path")]
        public string Path { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("IsRegex")]
        public bool IsRegex { get; set; }

        [XmlAttribute("ExcludeAtCapture")]
        public bool ExcludeAtCapture { get; set; }

        [XmlIgnore]
        public string ExpandedPath => Path?.ExpandEnvVars();

        public void Compile()
        {
            string ep = ExpandedPath;
            if (ep == null)
            {
                // An entry without a Path never matches.
                _pathMatcher = _ => false;
            }
            else if (IsRegex)
            {
                // Case-sensitive and unanchored unless the pattern itself says otherwise.
                var rx = new Regex(ep, RegexOptions.Compiled);
                _pathMatcher = path => rx.IsMatch(path);
            }
            else if (ep.EndsWith("*"))
            {
                // Uses a case-insensitive StartsWith on the RemoveLast result, with no check for a
                // key separator after it.
                var prefix = ep.RemoveLast();
                _pathMatcher = path => path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                var prefix = ep;
                // Example: HKEY_CURRENT_USER\Software\Foo matches itself and
                // HKEY_CURRENT_USER\Software\Foo\Bar, but not HKEY_CURRENT_USER\Software\FooBar.
                var keyPrefix = ep.TrimEnd('\\') + "\\";
                _pathMatcher = path => path.Equals(prefix, StringComparison.OrdinalIgnoreCase) || path.StartsWith(keyPrefix, StringComparison.OrdinalIgnoreCase);
            }
        }

        public bool IsExcluded(string path, string name, bool matchName)
        {
            // An entry with a Name never excludes a bare key check, so it only excludes that value
            // when names are matched.
            if (!matchName && Name != null)
                return false;

            var pathResult = _pathMatcher(path);

            // Compares names ordinally and case-sensitively; a null name is replaced before the
            // compare, and an entry without a Name accepts any name.
            var nameResult =
                matchName && Name != null ? Name.Equals(name ?? string.Empty) : true;

            return pathResult && nameResult;
        }
    }
}
