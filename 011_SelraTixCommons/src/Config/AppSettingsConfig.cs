using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace SelraTix.Commons.Config
{
    /// <summary>
    /// Settings in three layers, each an AppSettingsXml: the user's file (userPath), the
    /// application's file (fileName, beside the program) and the embedded defaults. A value is
    /// read from the user's file, or with useApp from the application's (the layer Set writes with
    /// the same flag), else from the embedded defaults. Without a userPath the application's file
    /// is also the user's.
    /// </summary>
    public abstract class AppSettingsConfig
    {
        private readonly OnDiskAppSettingsSerializer _serializer;
        private readonly AppSettingsXml _defaults;
        private readonly AppSettingsXml _appSettings;
        private readonly AppSettingsXml _userSettings;
        private readonly string _appPath;
        private readonly string _userPath;

        protected AppSettingsConfig(byte[] embeddedDefaults, string fileName, string userPath = null, params Type[] knownTypes)
        {
            _serializer = new OnDiskAppSettingsSerializer(knownTypes);
            _defaults = embeddedDefaults == null
                ? new AppSettingsXml()
                : new EmbeddedAppSettingsSerializer(knownTypes).Read(embeddedDefaults);
            _appPath = ResolvePath(fileName);
            _appSettings = Read(_appPath);
            _userPath = userPath == null ? _appPath : ResolvePath(userPath);
            _userSettings = userPath == null ? _appSettings : Read(_userPath);
        }

        public T Get<T>([CallerMemberName] string key = null, bool useApp = false)
        {
            if ((useApp ? _appSettings : _userSettings).Settings.TryGetValue(key, out var value) || _defaults.Settings.TryGetValue(key, out value))
            {
                return (T)value;
            }
            return default;
        }

        public void Set<T>(string key, T value, bool useApp = false)
        {
            (useApp ? _appSettings : _userSettings).Settings[key] = value;
        }

        protected void Set(object value, [CallerMemberName] string key = null)
        {
            _userSettings.Settings[key] = value;
        }

        /// <summary>
        /// Drops the user's value, so the default value shows again.
        /// </summary>
        public void Remove(string key)
        {
            _userSettings.Settings.Remove(key);
        }

        /// <summary>
        /// Writes the user's file and, with saveInstalled, the application's file (or fileName,
        /// relative to the program's folder).
        /// </summary>
        public void Save(bool saveUser = true, bool saveInstalled = false, string fileName = null)
        {
            if (saveUser)
            {
                _serializer.Write(_userPath, _userSettings);
            }
            if (saveInstalled)
            {
                _serializer.Write(fileName == null ? _appPath : ResolvePath(fileName), _appSettings);
            }
        }

        private AppSettingsXml Read(string path)
        {
            return File.Exists(path) ? _serializer.Read(path) : new AppSettingsXml();
        }

        /// <summary>
        /// Expands environment variables (%AppData% also where the system does not define it) and
        /// takes a relative path from the program's folder.
        /// </summary>
        private static string ResolvePath(string path)
        {
            path = path.Replace("%AppData%", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringComparison.OrdinalIgnoreCase);
            path = Environment.ExpandEnvironmentVariables(path).Replace('\\', Path.DirectorySeparatorChar);
            return Path.Combine(AppContext.BaseDirectory, path);
        }
    }
}
