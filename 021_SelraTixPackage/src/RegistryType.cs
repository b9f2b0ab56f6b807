/*
 * String-backed registry value types. The built-in instances take their names from
 * RegistryValueKind, so they read "String", "ExpandString", "Binary", "DWord", "MultiString" and
 * "QWord".
 */
using Microsoft.Win32;

namespace SelraTix.Package
{
    public class RegistryType : EnumString
    {
        public RegistryType(string type)
            : base(type) { }

        /// <summary>
        /// Enum.ToString yields the member name, so RegistryValueKind.DWord becomes "DWord" with
        /// the enum's own casing.
        /// </summary>
        public RegistryType(RegistryValueKind win32Type)
            : base(win32Type.ToString()) { }

        public static readonly RegistryType String = new RegistryType(RegistryValueKind.String);
        public static readonly RegistryType ExpandString = new RegistryType(RegistryValueKind.ExpandString);
        public static readonly RegistryType Binary = new RegistryType(RegistryValueKind.Binary);
        public static readonly RegistryType DWord = new RegistryType(RegistryValueKind.DWord);
        public static readonly RegistryType MultiString = new RegistryType(RegistryValueKind.MultiString);
        public static readonly RegistryType QWord = new RegistryType(RegistryValueKind.QWord);
    }
}
