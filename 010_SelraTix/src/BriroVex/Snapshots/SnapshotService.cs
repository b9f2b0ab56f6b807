using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using BriroVex.Exclusions;
using Microsoft.Win32;
using SelraTix;
using SelraTix.Commons;
using SelraTix.Services;

namespace BriroVex.Snapshots
{
    /// <summary>
    /// The differences between two snapshots, in the form the MSI builder imports (BuildRequest.Files and
    /// BuildRequest.Registries).
    /// </summary>
    public class SnapshotDifferences
    {
        public List<PathReference> Files { get; } = new List<PathReference>();

        public List<RegistryImportItem> Registries { get; } = new List<RegistryImportItem>();
    }

    /// <summary>
    /// Captures snapshots and compares them. Rules marked ExcludeAtCapture keep paths and keys out of a snapshot
    /// (an excluded folder or key is not entered); every rule applies when two snapshots are compared.
    /// Registry capture goes through Microsoft.Win32.Registry, which exists only on Windows.
    /// </summary>
    public class SnapshotService
    {
        private static readonly IReadOnlyDictionary<string, RegistryHive> Hives = new Dictionary<string, RegistryHive>(StringComparer.OrdinalIgnoreCase)
        {
            ["HKEY_LOCAL_MACHINE"] = RegistryHive.LocalMachine,
            ["HKEY_CURRENT_USER"] = RegistryHive.CurrentUser,
            ["HKEY_CLASSES_ROOT"] = RegistryHive.ClassesRoot,
            ["HKEY_USERS"] = RegistryHive.Users,
            ["HKEY_CURRENT_CONFIG"] = RegistryHive.CurrentConfig
        };

        /// <summary>
        /// Paths compare as the file system does: ignoring case on Windows, exactly elsewhere.
        /// </summary>
        private static readonly StringComparer PathComparer = OperatingSystem.IsWindows() ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;

        private readonly FileSystemExclusionConfig _fileExclusions;
        private readonly RegistryExclusionConfig _registryExclusions;

        public SnapshotService(FileSystemExclusionConfig fileExclusions, RegistryExclusionConfig registryExclusions)
        {
            _fileExclusions = fileExclusions;
            _registryExclusions = registryExclusions;
        }

        public Snapshot Capture(IEnumerable<string> fileSystemRoots, IEnumerable<string> registryRoots, ProgressCallback progress)
        {
            var snapshot = new Snapshot { CreatedUtc = DateTime.UtcNow };

            foreach (var root in fileSystemRoots)
            {
                var fullPath = Path.GetFullPath(root);
                progress.SetMessage($"Capturing file system: {fullPath}");
                snapshot.FileSystemRoots.Add(fullPath);
                CaptureDirectory(fullPath, snapshot.Files);
            }

            foreach (var root in registryRoots)
            {
                progress.SetMessage($"Capturing registry: {root}");
                snapshot.RegistryRoots.Add(root);
                CaptureRegistry(root, snapshot.RegistryKeys);
            }

            return snapshot;
        }

        /// <summary>
        /// New files and files whose size or last write time changed, new folders, and registry values that are
        /// new or whose kind or data changed. Removed paths and values are not differences an install can carry.
        /// </summary>
        public SnapshotDifferences Compare(Snapshot before, Snapshot after)
        {
            var differences = new SnapshotDifferences();

            var beforeFiles = new Dictionary<string, SnapshotFile>(PathComparer);
            before.Files.ForEach(file => beforeFiles[file.Path] = file);
            foreach (var file in after.Files)
            {
                if (_fileExclusions.IsExcluded(file.Path, file.IsDirectory))
                {
                    continue;
                }

                var isNew = !beforeFiles.TryGetValue(file.Path, out var old);
                if (isNew || (!file.IsDirectory && (old.IsDirectory || old.Size != file.Size || old.LastWriteTimeUtcTicks != file.LastWriteTimeUtcTicks)))
                {
                    differences.Files.Add(new PathReference(file.Path));
                }
            }

            // Registry names ignore case; a key and a value name are joined with a character neither holds.
            var beforeValues = new Dictionary<string, RegistryValue>(StringComparer.OrdinalIgnoreCase);
            before.RegistryKeys.ForEach(key => key.Values.ForEach(value => beforeValues[key.Path + "\0" + value.Name] = value));
            foreach (var key in after.RegistryKeys)
            {
                foreach (var value in key.Values)
                {
                    if (_registryExclusions.IsExcluded(key.Path, value.Name, true))
                    {
                        continue;
                    }

                    beforeValues.TryGetValue(key.Path + "\0" + value.Name, out var old);
                    if (old == null || old.Kind != value.Kind || !DataEquals(old.Value, value.Value))
                    {
                        differences.Registries.Add(new RegistryImportItem(key.Path, value.Kind, value.Name, value.Value, old?.Value));
                    }
                }
            }

            return differences;
        }

        /// <summary>
        /// Links (junctions, symbolic links) are recorded but not entered, so the walk cannot go round in a
        /// circle. A folder that cannot be read is logged and skipped.
        /// </summary>
        private void CaptureDirectory(string rootPath, List<SnapshotFile> files)
        {
            var pending = new Stack<DirectoryInfo>();
            pending.Push(new DirectoryInfo(rootPath));

            while (pending.Count > 0)
            {
                var directory = pending.Pop();
                FileSystemInfo[] entries;
                try
                {
                    entries = directory.GetFileSystemInfos();
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is SecurityException)
                {
                    Logger.Warn($"Cannot read \"{directory.FullName}\": {e.Message}");
                    continue;
                }

                foreach (var entry in entries)
                {
                    var isDirectory = entry is DirectoryInfo;
                    if (_fileExclusions.IsExcludedAtCapture(entry.FullName, isDirectory))
                    {
                        continue;
                    }

                    files.Add(new SnapshotFile
                    {
                        Path = entry.FullName,
                        IsDirectory = isDirectory,
                        Size = isDirectory ? 0 : ((FileInfo)entry).Length,
                        LastWriteTimeUtcTicks = entry.LastWriteTimeUtc.Ticks
                    });

                    if (isDirectory && entry.LinkTarget == null)
                    {
                        pending.Push((DirectoryInfo)entry);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the 64-bit view on a 64-bit system, so 32-bit keys show under WOW6432Node as the import
        /// providers expect. A key that cannot be opened is logged and skipped.
        /// </summary>
        private void CaptureRegistry(string rootPath, List<SnapshotRegistryKey> keys)
        {
            var separator = rootPath.IndexOf('\\');
            var hiveName = separator < 0 ? rootPath : rootPath.Substring(0, separator);
            if (!Hives.TryGetValue(hiveName, out var hive))
            {
                throw new AppRuntimeException($"Unknown registry hive: \"{hiveName}\"");
            }

            using (var baseKey = RegistryKey.OpenBaseKey(hive, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Default))
            {
                var rootKey = separator < 0 ? baseKey : baseKey.OpenSubKey(rootPath.Substring(separator + 1));
                if (rootKey == null)
                {
                    throw new AppRuntimeException($"Registry key does not exist: \"{rootPath}\"");
                }

                var pending = new Stack<RegistryKey>();
                pending.Push(rootKey);
                while (pending.Count > 0)
                {
                    var key = pending.Pop();
                    try
                    {
                        var snapshotKey = new SnapshotRegistryKey { Path = key.Name };
                        foreach (var name in key.GetValueNames())
                        {
                            if (_registryExclusions.IsExcludedAtCapture(key.Name, name, true))
                            {
                                continue;
                            }

                            var value = RegistryValue.Create(name, key.GetValueKind(name), key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames));
                            if (value != null)
                            {
                                snapshotKey.Values.Add(value);
                            }
                        }

                        keys.Add(snapshotKey);

                        foreach (var subKeyName in key.GetSubKeyNames())
                        {
                            if (_registryExclusions.IsExcludedAtCapture(key.Name + "\\" + subKeyName, null, false))
                            {
                                continue;
                            }

                            try
                            {
                                var subKey = key.OpenSubKey(subKeyName);
                                if (subKey != null)
                                {
                                    pending.Push(subKey);
                                }
                            }
                            catch (Exception e) when (e is SecurityException || e is UnauthorizedAccessException || e is IOException)
                            {
                                Logger.Warn($"Cannot read \"{key.Name}\\{subKeyName}\": {e.Message}");
                            }
                        }
                    }
                    finally
                    {
                        if (key != baseKey)
                        {
                            key.Dispose();
                        }
                    }
                }
            }
        }

        private static bool DataEquals(object first, object second)
        {
            if (first is byte[] firstBytes && second is byte[] secondBytes)
            {
                return firstBytes.SequenceEqual(secondBytes);
            }

            if (first is string[] firstStrings && second is string[] secondStrings)
            {
                return firstStrings.SequenceEqual(secondStrings);
            }

            return Equals(first, second);
        }
    }
}
