using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace SelraTix.Msix.Builder
{
    /// <summary>
    /// One registry value for the package's Registry.dat. The value's type gives the registry type:
    /// string REG_SZ, string[] REG_MULTI_SZ, int REG_DWORD, long REG_QWORD, byte[] REG_BINARY; a
    /// null value creates the key only.
    /// </summary>
    internal class MsixRegistryItem
    {
        public MsixRegistryItem(string key, string name, object value)
        {
            Key = key;
            Name = name;
            Value = value;
        }

        public string Key { get; }

        public string Name { get; }

        public object Value { get; }
    }

    /// <summary>
    /// Writes registry values into a new hive file through the Windows offline registry library
    /// (offreg.dll), which exists only on Windows. Keys are placed the way MSIX packages hold them:
    /// HKEY_LOCAL_MACHINE under REGISTRY\MACHINE, HKEY_CURRENT_USER under
    /// REGISTRY\USER\[{AppVCurrentUserSID}], HKEY_CLASSES_ROOT under REGISTRY\MACHINE\SOFTWARE\Classes.
    /// </summary>
    internal static class MsixRegistryHive
    {
        private const int REG_SZ = 1;
        private const int REG_BINARY = 3;
        private const int REG_DWORD = 4;
        private const int REG_MULTI_SZ = 7;
        private const int REG_QWORD = 11;

        private static readonly IReadOnlyDictionary<string, string> RootKeys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["HKEY_LOCAL_MACHINE"] = @"REGISTRY\MACHINE",
            ["HKEY_CURRENT_USER"] = @"REGISTRY\USER\[{AppVCurrentUserSID}]",
            ["HKEY_CLASSES_ROOT"] = @"REGISTRY\MACHINE\SOFTWARE\Classes",
            ["HKEY_USERS"] = @"REGISTRY\USER"
        };

        public static void Save(IEnumerable<MsixRegistryItem> items, string hivePath)
        {
            Check(ORCreateHive(out var hive), "ORCreateHive");
            try
            {
                foreach (var item in items)
                {
                    Check(ORCreateKey(hive, ToHiveKey(item.Key), null, 0, IntPtr.Zero, out var key, out _), "ORCreateKey");
                    try
                    {
                        if (item.Value != null)
                        {
                            var (type, data) = ToRegistryData(item.Value);
                            Check(ORSetValue(key, item.Name, type, data, data.Length), "ORSetValue");
                        }
                    }
                    finally
                    {
                        ORCloseKey(key);
                    }
                }

                // Saved in the hive format of Windows 8 and later (version 6.2).
                Check(ORSaveHive(hive, hivePath, 6, 2), "ORSaveHive");
            }
            finally
            {
                ORCloseHive(hive);
            }
        }

        private static string ToHiveKey(string key)
        {
            var separator = key.IndexOf('\\');
            var root = separator < 0 ? key : key.Substring(0, separator);
            var rest = separator < 0 ? string.Empty : key.Substring(separator);
            return (RootKeys.TryGetValue(root, out var hiveRoot) ? hiveRoot : root) + rest;
        }

        private static (int Type, byte[] Data) ToRegistryData(object value)
        {
            switch (value)
            {
                case string[] strings:
                    return (REG_MULTI_SZ, Encoding.Unicode.GetBytes(string.Concat(strings.Select(s => s + "\0")) + "\0"));
                case int dword:
                    return (REG_DWORD, BitConverter.GetBytes(dword));
                case long qword:
                    return (REG_QWORD, BitConverter.GetBytes(qword));
                case byte[] bytes:
                    return (REG_BINARY, bytes);
                default:
                    return (REG_SZ, Encoding.Unicode.GetBytes(value + "\0"));
            }
        }

        private static void Check(int error, string function)
        {
            if (error != 0)
            {
                throw new InvalidOperationException($"{function} failed with error {error}.");
            }
        }

        [DllImport("offreg.dll", CharSet = CharSet.Unicode)]
        private static extern int ORCreateHive(out IntPtr hive);

        [DllImport("offreg.dll", CharSet = CharSet.Unicode)]
        private static extern int ORCreateKey(IntPtr key, string subKey, string className, int options, IntPtr securityDescriptor, out IntPtr result, out int disposition);

        [DllImport("offreg.dll", CharSet = CharSet.Unicode)]
        private static extern int ORSetValue(IntPtr key, string valueName, int type, byte[] data, int dataLength);

        [DllImport("offreg.dll")]
        private static extern int ORCloseKey(IntPtr key);

        [DllImport("offreg.dll", CharSet = CharSet.Unicode)]
        private static extern int ORSaveHive(IntPtr hive, string hivePath, int osMajorVersion, int osMinorVersion);

        [DllImport("offreg.dll")]
        private static extern int ORCloseHive(IntPtr hive);
    }
}
