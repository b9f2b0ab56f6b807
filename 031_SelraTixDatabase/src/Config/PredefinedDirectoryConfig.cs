/*
 * Loads the predefined directory definitions from an embedded XML resource and serves lookups by
 * directory key. The constructor runs once per instance: it records every directory key and
 * expands environment variables in each path in place. Because of that, every later read sees
 * expanded paths, never the raw `%VAR%` forms from the resource. A shared instance is available as
 * Default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Commons.Config;

namespace SelraTix.Database.Config
{
    public class PredefinedDirectoryConfig : XmlStoredConfig<PredefinedDirectories>
    {
        private const string UserNameMarkup = "<username>";

        public static readonly PredefinedDirectoryConfig Default = new PredefinedDirectoryConfig();

        /// <summary>
        /// Keys are gathered in the same pass as path expansion, so GetDirectoryKeys reflects
        /// exactly the directories loaded here; a key listed twice in the XML appears once in the
        /// set.
        /// </summary>
        public PredefinedDirectoryConfig() : base(Resources.Resources.PredefinedDirectories)
        {
            DirectoryKeys = new HashSet<string>();
            foreach (var predefinedDirectory in Config.Directories)
            {
                DirectoryKeys.Add(predefinedDirectory.Directory);

                foreach (var path in predefinedDirectory.Paths)
                {
                    // This overwrites Path on the loaded config objects themselves, e.g. a stored
                    // `%ProgramFiles%\Common` becomes the expanded folder for the current process
                    // environment.
                    path.Path = Environment.ExpandEnvironmentVariables(path.Path);
                }
            }
        }

        private HashSet<string> DirectoryKeys { get; set; }

        public PredefinedDirectory GetDirectory(string msiKey)
        {
            // Matching is ordinal and case-sensitive, and only the first directory with that key
            // is used.
            var foundInstance = Config.Directories.FirstOrDefault(x => x.Directory.Equals(msiKey));
            if (foundInstance != null)
            {
                // The returned object is a new instance with its own Paths list, so adding or
                // removing paths does not touch the config; the PredefinedDirectoryPath items in
                // that list are still the shared config objects.
                return new PredefinedDirectory
                {
                    Directory = foundInstance.Directory,
                    Parent = foundInstance.Parent,
                    DefaultDir = foundInstance.DefaultDir,
                    Paths = foundInstance.Paths.ToList(),
                    IsX64 = foundInstance.IsX64,
                    SourcePath = foundInstance.SourcePath,
                };
            }

            // An unknown key yields null rather than an exception, so callers must check the
            // result.
            return null;
        }

        public IEnumerable<PredefinedDirectory> GetDirectories()
        {
            return Config.Directories.Select(x => x).AsReadOnly();
        }

        public IEnumerable<string> GetDirectoryKeys()
        {
            return DirectoryKeys.AsReadOnly();
        }
    }
}
