// Stands in for WiX DTF's InstallPackage, InstallPath and InstallPathMap (Microsoft.Deployment.WindowsInstaller.Package),
// which are not served on NuGet. A Database over libmsi; the source paths are worked out here from the Directory,
// Component and File tables (DefaultDir "target:source", names "short|long", "." for the parent's folder).
namespace Microsoft.Deployment.WindowsInstaller.Package
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public class InstallPackage : Database
    {
        private InstallPathMap _directories;
        private InstallPathMap _files;

        public InstallPackage(string packagePath, DatabaseOpenMode openMode)
            : base(packagePath, openMode)
        {
            SourceDirectory = Path.GetDirectoryName(Path.GetFullPath(packagePath));
            WorkingDirectory = SourceDirectory;
            Property = new InstallPackageProperties(this);
        }

        public string SourceDirectory { get; set; }

        public string WorkingDirectory { get; set; }

        public InstallPackageProperties Property { get; }

        /// <summary>Directory key to path, SourcePath relative to the source root.</summary>
        public InstallPathMap Directories => _directories ??= BuildDirectories();

        /// <summary>File key to path, SourcePath relative to the source root.</summary>
        public InstallPathMap Files
        {
            get
            {
                if (_files == null)
                {
                    UpdateDirectories();
                }
                return _files;
            }
        }

        /// <summary>Reads the Directory, Component and File tables again.</summary>
        public void UpdateDirectories()
        {
            _directories = null;
            var componentDirs = new Dictionary<string, string>();
            _files = new InstallPathMap();
            TableCollection tables = Tables;
            if (tables.Contains("Component"))
            {
                ReadRows("SELECT `Component`, `Directory_` FROM `Component`", rec => componentDirs[rec.GetString(1)] = rec.GetString(2));
            }
            if (tables.Contains("File"))
            {
                ReadRows("SELECT `File`, `Component_`, `FileName` FROM `File`", rec =>
                {
                    componentDirs.TryGetValue(rec.GetString(2), out string dir);
                    Directories.TryGetValue(dir ?? string.Empty, out InstallPath parent);
                    _files[rec.GetString(1)] = new InstallPath(parent, PickName(rec.GetString(3)));
                });
            }
        }

        private InstallPathMap BuildDirectories()
        {
            var rows = new Dictionary<string, KeyValuePair<string, string>>();
            if (Tables.Contains("Directory"))
            {
                ReadRows("SELECT `Directory`, `Directory_Parent`, `DefaultDir` FROM `Directory`",
                    rec => rows[rec.GetString(1)] = new KeyValuePair<string, string>(rec.GetString(2), rec.GetString(3)));
            }
            var map = new InstallPathMap();
            foreach (string key in rows.Keys)
            {
                AddDirectory(key, rows, map, 0);
            }
            return map;
        }

        private InstallPath AddDirectory(string key, Dictionary<string, KeyValuePair<string, string>> rows, InstallPathMap map, int depth)
        {
            if (map.TryGetValue(key, out InstallPath known))
            {
                return known;
            }
            string parentKey = rows[key].Key;
            string defaultDir = rows[key].Value;
            bool isRoot = string.IsNullOrEmpty(parentKey) || parentKey == key || !rows.ContainsKey(parentKey) || depth > rows.Count;
            InstallPath path = isRoot
                ? new InstallPath(null, string.Empty)
                : new InstallPath(AddDirectory(parentKey, rows, map, depth + 1), PickName(SourcePart(defaultDir)));
            map[key] = path;
            return path;
        }

        /// <summary>DefaultDir is "target[:source]"; without a source part the source name is the target name.</summary>
        private static string SourcePart(string defaultDir)
        {
            int colon = defaultDir.IndexOf(':');
            return colon < 0 ? defaultDir : defaultDir.Substring(colon + 1);
        }

        /// <summary>"short|long": the long name unless the package's source uses short names (word count bit 0).</summary>
        private string PickName(string names)
        {
            int bar = names.IndexOf('|');
            if (bar < 0)
            {
                return names;
            }
            return (SummaryInfo.WordCount & 1) != 0 ? names.Substring(0, bar) : names.Substring(bar + 1);
        }

        private void ReadRows(string sql, Action<Record> read)
        {
            using View view = OpenView(sql);
            view.Execute();
            for (Record rec = view.Fetch(); rec != null; rec = view.Fetch())
            {
                read(rec);
                rec.Close();
            }
        }
    }

    public class InstallPath
    {
        private readonly InstallPath _parent;
        private readonly string _name;

        internal InstallPath(InstallPath parent, string name)
        {
            _parent = parent;
            _name = name;
        }

        /// <summary>The path relative to the package's source root ("" for the root; "." names share the parent's folder).</summary>
        public string SourcePath => _parent == null ? _name
            : _name == "." ? _parent.SourcePath
            : Path.Combine(_parent.SourcePath, _name);

        public override string ToString() => SourcePath;
    }

    public class InstallPathMap : Dictionary<string, InstallPath>
    {
    }

    /// <summary>The package's Property table by name.</summary>
    public class InstallPackageProperties
    {
        private readonly InstallPackage _package;

        internal InstallPackageProperties(InstallPackage package)
        {
            _package = package;
        }

        /// <summary>null if the property is not in the table; setting null deletes it.</summary>
        public string this[string property]
        {
            get
            {
                using Record key = new Record(1);
                key.SetString(1, property);
                using View view = _package.OpenView("SELECT `Value` FROM `Property` WHERE `Property` = ?");
                view.Execute(key);
                using Record rec = view.Fetch();
                return rec?.GetString(1);
            }
            set
            {
                using Record key = new Record(1);
                key.SetString(1, property);
                _package.Execute("DELETE FROM `Property` WHERE `Property` = ?", key);
                if (value != null)
                {
                    using Record row = new Record(2);
                    row.SetString(1, property);
                    row.SetString(2, value);
                    _package.Execute("INSERT INTO `Property` (`Property`, `Value`) VALUES (?, ?)", row);
                }
            }
        }
    }
}
