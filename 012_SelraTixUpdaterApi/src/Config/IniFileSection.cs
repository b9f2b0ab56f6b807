/*
 * Reads and writes keys in one section of an INI file, where the section is named after the
 * runtime type, so each subclass maps to its own [TypeName] block of the shared file. On Windows
 * it calls the kernel32 profile-string functions; on other systems it passes the same arguments to
 * ManagedProfileFile. Typed helpers parse the string result into nullable ints and bools, and
 * write bools back in lower case.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace SelraTix.Updater.Api.Config
{
    public class IniFileSection
    {
        private readonly string _filePath;
        private readonly string _sectionName;

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern int GetPrivateProfileString(
            string lpAppName,
            string lpKeyName,
            string lpDefault,
            StringBuilder lpReturnedString,
            int nSize,
            string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int WritePrivateProfileString(
            string lpAppName,
            string lpKeyName,
            string lpString,
            string lpFileName);

        public IniFileSection(string filePath)
        {
            _filePath = filePath;
            // GetType() gives the most-derived type, so new App(path) reads [App]; renaming a
            // subclass changes which section it reads.
            _sectionName = GetType().Name;
        }

        public string SectionName
        {
            get { return _sectionName; }
        }

        /// <summary>
        /// A missing or non-numeric value gives null. For example, "30" gives 30, while "30s" gives
        /// null.
        /// </summary>
        protected int? ReadAsInt(string key)
        {
            return int.TryParse(ReadAsString(key), out var result) ? result : null;
        }

        /// <summary>
        /// A missing or unparseable value reads as false. bool.TryParse ignores case, so "TRUE" is
        /// true, but "yes" or "1" is false.
        /// </summary>
        protected bool ReadAsBool(string key)
        {
            return bool.TryParse(ReadAsString(key), out var result) && result;
        }

        protected string ReadAsString(string key)
        {
            // The 1024-character buffer caps a value, because GetPrivateProfileString truncates
            // anything longer to fit. The call's return value is not checked.
            var builder = new StringBuilder(1024);
            if (!OperatingSystem.IsWindows())
            {
                // kernel32 exists on Windows only; elsewhere the same file is read by ManagedProfileFile.
                return ManagedProfileFile.GetString(_sectionName, key, string.Empty, builder.Capacity, _filePath);
            }

            GetPrivateProfileString(_sectionName, key, string.Empty, builder, builder.Capacity, _filePath);
            return builder.ToString();
        }

        protected void WriteAsBool(string key, bool value)
        {
            WriteAsString(key, value.ToString().ToLower());
        }

        protected void WriteAsString(string key, string value)
        {
            if (!OperatingSystem.IsWindows())
            {
                ManagedProfileFile.WriteString(_sectionName, key, value, _filePath);
                return;
            }

            // The call returns 0 on failure. SetLastError on the import lets GetLastWin32Error
            // report the cause in the thrown Win32Exception.
            if (WritePrivateProfileString(_sectionName, key, value, _filePath) == 0)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }
    }
}
