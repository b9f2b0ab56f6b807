/*
 * Wraps registry reads so that any exception is logged through Logger.Error with the key,
 * exception type and message, then turned into an empty result instead of propagating. Opening a
 * hive or subkey gives null on failure, and listing names gives an empty array. Callers must check
 * returned keys for null, and cannot tell an empty array from a key that simply has no entries.
 */
using SelraTix.Logging;
using Microsoft.Win32;
using System;
using System.IO;

namespace SelraTix.Toolbox.Helpers
{
    internal static class RegistryKeyHelpers
    {
        internal static RegistryKey OpenBaseKeySafe(RegistryHive hKey, RegistryView view)
        {
            try
            {
                return RegistryKey.OpenBaseKey(hKey, view);
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to open base registry key: {hKey} | {view} | {ex.GetType().Name} | {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// OpenSubKey opens read-only and itself returns null for a missing subkey, so null here
        /// means either missing or failed.
        /// </summary>
        internal static RegistryKey OpenSubKeySafe(this RegistryKey registryKey, string subKey)
        {
            try
            {
                return registryKey.OpenSubKey(subKey);
            }
            catch (Exception e)
            {
                // The combined path is built only for the log line, e.g.
                // HKEY_LOCAL_MACHINE\SOFTWARE with Foo gives HKEY_LOCAL_MACHINE\SOFTWARE\Foo.
                string path = Path.Combine(registryKey.Name, subKey);
                Logger.Error("Failed to open registry key: " + path + " | " + e.GetType().Name + " | " + e.Message);
                return null;
            }
        }

        internal static string[] GetSubKeyNamesSafe(this RegistryKey registryKey)
        {
            try
            {
                return registryKey.GetSubKeyNames();
            }
            catch (Exception e)
            {
                Logger.Error("Failed to read registry sub-keys: " + registryKey.Name + " | " + e.GetType().Name + " | " + e.Message);
                // Array.Empty hands back a shared empty array, so callers can loop over the result
                // without a null check.
                return Array.Empty<string>();
            }
        }

        internal static string[] GetValueNamesSafe(this RegistryKey registryKey)
        {
            try
            {
                return registryKey.GetValueNames();
            }
            catch (Exception e)
            {
                Logger.Error("Failed to read registry value names: " + registryKey.Name + " | " + e.GetType().Name + " | " + e.Message);
                return Array.Empty<string>();
            }
        }
    }
}
