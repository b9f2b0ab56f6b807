/*
 * Builds the list of candidate application details for a captured package from the registry
 * changes held by the shared MrpVmContext, one model per Uninstall or Installer Products key that
 * has a DisplayName. CreateAsync runs that scan on a thread-pool thread. For each key, Init reads
 * name, version and publisher and finds an icon through up to three fallbacks. When no key
 * qualifies, it adds a single placeholder model. For MSIX, versions are padded to four parts and
 * the package name is re-derived from the display name whenever the display name changes.
 */
using SelraTix.Commons;
using SelraTix.Commons.Security;
using SelraTix.Msi.Builder;
using SelraTix.Msix.Package;
using SelraTix.Package;
using SelraTix.Presentation;
using BriroVex.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace BriroVex.ViewModels
{
    public class ApplicationInfoViewModel : NotifyDataErrorInfoSupport
    {
        /// <summary>
        /// Last-resort icon source, used when neither DisplayIcon nor the Installer ProductIcon
        /// gives an icon, and for the placeholder model.
        /// </summary>
        private static readonly string DefaultIconPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "msiexec.exe");

        private readonly ObservableList<ApplicationInfoModel> _models;

        private ApplicationInfoModel _selected;

        private ApplicationInfoViewModel(bool isMsix)
        {
            _models = new ObservableList<ApplicationInfoModel>();
            Init(isMsix);
        }

        public ObservableList<ApplicationInfoModel> Models => _models;

        /// <summary>
        /// Init sets this to the first model, so a non-empty list always starts with a selection.
        /// </summary>
        public ApplicationInfoModel Selected { get => _selected; set => SetProperty(ref _selected, value); }

        /// <summary>
        /// Construction runs Init, which reads the registry diff and extracts icons from disk.
        /// Task.Run does that work on a thread-pool thread, so the awaiting caller is not blocked.
        /// </summary>
        public static async Task<ApplicationInfoViewModel> CreateAsync(bool isMsix = false)
        {
            return await Task.Run(() => new ApplicationInfoViewModel(isMsix));
        }

        public Platform DetectRecommendedPlatform()
        {
            MrpVmContext mrpVmContext = DependencyManager.Find<MrpVmContext>();
            if (Environment.Is64BitOperatingSystem == false)
            {
                return Platform.X86;
            }
            // Contains is ordinal and case-sensitive, so a path must match the casing shown. A
            // source under "\Program Files (x86)\" does not match, because a space follows "Files"
            // instead of a backslash.
            var detected = mrpVmContext.FileTree.IncludedPaths.Where(path => path.SourcePath.IsNotEmpty()).Where(path => path.SourcePath.Contains("\\Program Files\\") || path.SourcePath.Contains("\\Windows\\System32"));
            if (!detected.Any())
            {
                return Platform.X86;
            }
            return Platform.X64;
        }

        private void Init(bool isMsix)
        {
            MrpVmContext mrpVmContext = DependencyManager.Find<MrpVmContext>();

            // Both trees are initialised lazily. DetectRecommendedPlatform later reads
            // FileTree.IncludedPaths and relies on this having run.
            if (mrpVmContext.RegistryTree == null)
            {
                mrpVmContext.InitRegistryTree();
            }

            if (mrpVmContext.FileTree == null)
            {
                mrpVmContext.InitFileTree();
            }

            // Keeps only the five value names used below, and only under the three Uninstall roots
            // or the Installer Products root. Products entries are kept so that the ProductIcon
            // lookup can find them later in this same list.
            List<RegistryImportItem> registryEntries = mrpVmContext.RegistryDiff.Where(x => (x.Key.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall", StringComparison.OrdinalIgnoreCase) ||
                                                                                            x.Key.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", StringComparison.OrdinalIgnoreCase) ||
                                                                                            x.Key.StartsWith(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", StringComparison.OrdinalIgnoreCase) ||
                                                                                            x.Key.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Installer\Products", StringComparison.OrdinalIgnoreCase)) &&

                                                                                            ("DisplayName".Equals(x.Name, StringComparison.OrdinalIgnoreCase) ||
                                                                                             "DisplayVersion".Equals(x.Name, StringComparison.OrdinalIgnoreCase) ||
                                                                                             "DisplayIcon".Equals(x.Name, StringComparison.OrdinalIgnoreCase) ||
                                                                                             "Publisher".Equals(x.Name, StringComparison.OrdinalIgnoreCase) ||
                                                                                             "ProductIcon".Equals(x.Name, StringComparison.OrdinalIgnoreCase))).ToList();

            // One model per distinct key. The group itself is only used for its key. The values
            // are re-selected case-insensitively from the flat list.
            foreach (var uninstallRegistryKey in registryEntries.GroupBy(x => x.Key).ToList())
            {
                ApplicationInfoModel model = new ApplicationInfoModel();
                var row = registryEntries.Where(x => string.Equals(x.Key, uninstallRegistryKey.Key, StringComparison.OrdinalIgnoreCase)).ToList();
                // Registry string values may carry trailing NUL characters, so they are trimmed. A
                // key with no DisplayName, or with an empty one, is skipped entirely.
                string appName = row.Where(x => "DisplayName".Equals(x.Name, StringComparison.OrdinalIgnoreCase)).Select(x => x.Value).FirstOrDefault().SafeToString().TrimEnd('\0');
                if (appName.IsEmpty())
                {
                    continue;
                }
                string appVersion = row.Where(x => "DisplayVersion".Equals(x.Name, StringComparison.OrdinalIgnoreCase)).Select(x => x.Value).FirstOrDefault().SafeToString().TrimEnd('\0');
                string appPublisher = row.Where(x => "Publisher".Equals(x.Name, StringComparison.OrdinalIgnoreCase)).Select(x => x.Value).FirstOrDefault().SafeToString().TrimEnd('\0');
                string appIcon = row.Where(x => "DisplayIcon".Equals(x.Name, StringComparison.OrdinalIgnoreCase)).Select(x => x.Value).FirstOrDefault().SafeToString();
                Icon icon = GetUninstallIcon(appIcon);
                if (icon == null)
                {
                    // Takes up to 38 characters after the last backslash, which is the length of a
                    // braced GUID such as {12345678-9ABC-DEF0-1234-56789ABCDEF0}. The length check
                    // plus Guid.TryParse on the unbraced text rejects key names that are not
                    // GUIDs.
                    var productCode = uninstallRegistryKey.Key.SafeSubstring(uninstallRegistryKey.Key.LastIndexOf(@"\") + 1, 38);
                    if (productCode.Length == 38 && Guid.TryParse(productCode.Trim(new char[] { '{' }).Trim(new char[] { '}' }), out _))
                    {
                        string installerGuid = GetInstallerGUID(productCode);
                        // Looks up ProductIcon under the Products key named by the converted GUID,
                        // searching the already-filtered entries.
                        string productIcon = registryEntries.Where(x => ("HKEY_LOCAL_MACHINE\\SOFTWARE\\Classes\\Installer\\Products\\" + installerGuid).Equals(x.Key, StringComparison.OrdinalIgnoreCase)).Where(x => "ProductIcon".Equals(x.Name, StringComparison.OrdinalIgnoreCase)).Select(x => x.Value).FirstOrDefault().SafeToString();
                        icon = GetUninstallIcon(productIcon);
                    }
                }
                if (icon == null)
                {
                    icon = GetUninstallIcon(DefaultIconPath);
                }

                model.Name = appName;
                model.CapturedName = model.Name;
                // For MSIX, the package name is formatted into an identity name. Otherwise the raw
                // display name is used.
                model.PackageName = isMsix ? MsixFormatHelpers.FormatIdentityName(appName) : appName;
                model.PackageDisplayName = appName;
                // The Captured* copies hold the values as read, alongside the editable ones.
                model.Version = isMsix ? AdjustVersion(appVersion) : appVersion;
                model.CapturedVersion = model.Version;
                model.Vendor = appPublisher;
                model.CapturedVendor = model.Vendor;
                model.IsMsix = isMsix;
                model.Icon = icon;
                // Subscribed for every model, MSIX or not, so any later edit of PackageDisplayName
                // overwrites PackageName.
                model.PropertyChanged += HandlePackageDisplayNameChange;
                Models.Add(model);
            }
            if (Models.IsEmpty())
            {
                var model = new ApplicationInfoModel();
                model.Name = "<Product Name>";
                model.CapturedName = model.Name;
                model.PackageName = "MyPackage";
                model.PackageDisplayName = "My Package";
                model.Version = isMsix ? "1.0.0.0" : "1.0.0";
                model.CapturedVersion = model.Version;
                model.IsMsix = isMsix;
                model.Vendor = "<Manufacturer>";
                model.CapturedVendor = model.Vendor;
                model.Icon = GetUninstallIcon(DefaultIconPath);
                model.PropertyChanged += HandlePackageDisplayNameChange;
                Models.Add(model);
            }
            Selected = Models.FirstOrDefault();
        }

        /// <summary>
        /// Reverses each piece of the braced GUID text: the first 8-digit block, then the
        /// 2-character pairs, with the pairs of the second and third blocks also swapped. Example:
        /// {12345678-9ABC-DEF0-1234-56789ABCDEF0} gives 87654321 + CBA9 + 0FED + 2143 +
        /// 6587A9CBED0F = 87654321CBA90FED21436587A9CBED0F.
        /// </summary>
        private string GetInstallerGUID(String productCode)
        {
            return Reverse(productCode.SafeSubstring(1, 8)) +
            Reverse(productCode.SafeSubstring(12, 2)) +
            Reverse(productCode.SafeSubstring(10, 2)) +
            Reverse(productCode.SafeSubstring(17, 2)) +
            Reverse(productCode.SafeSubstring(15, 2)) +
            Reverse(productCode.SafeSubstring(20, 2)) +
            Reverse(productCode.SafeSubstring(22, 2)) +
            Reverse(productCode.SafeSubstring(25, 2)) +
            Reverse(productCode.SafeSubstring(27, 2)) +
            Reverse(productCode.SafeSubstring(29, 2)) +
            Reverse(productCode.SafeSubstring(31, 2)) +
            Reverse(productCode.SafeSubstring(33, 2)) +
            Reverse(productCode.SafeSubstring(35, 2));
        }

        private string Reverse(string s)
        {
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        /// <summary>
        /// Parses an icon location of the form path[,index]. Example: "C:\App\app.exe",1 splits
        /// into the quoted path and "1", the quotes are trimmed, and icon 1 is extracted. Without a
        /// comma the index is 0.
        /// </summary>
        private Icon GetUninstallIcon(string registryValue)
        {
            var iconLocationSplit = registryValue.Split(",".ToCharArray());
            var exePath = Environment.ExpandEnvironmentVariables(iconLocationSplit[0]).Trim(new char[] { '\u0022' });
            var resourceIndex = iconLocationSplit.Length > 1 ? iconLocationSplit[1] : "0";
            // Returns null, so the caller tries the next fallback, when the path is empty, the
            // index is not an integer, or the file does not exist on this machine.
            if (exePath.IsNotEmpty() && resourceIndex.IsNotEmpty() && resourceIndex.IsInt() && File.Exists(exePath))
            {
                // A null stream from the extractor also yields null instead of an Icon.
                MemoryStream stream = SelraTix.Commons.IconExtractor.ExtractIconAsStream(exePath, resourceIndex.ToInt());
                if (stream != null)
                {
                    return new Icon(stream);
                }
            }
            return null;
        }

        private string AdjustVersion(string version)
        {
            string result;
            if (version.IsNotEmpty())
            {
                try
                {
                    var ver = new Version(version);

                    string major;
                    if (ver.Major == -1)
                    {
                        major = "1";
                    }
                    else
                    {
                        major = ver.Major.SafeToString();
                    }
                    string minor;
                    if (ver.Minor == -1)
                    {
                        minor = "0";
                    }
                    else
                    {
                        minor = ver.Minor.SafeToString();
                    }
                    string build;
                    if (ver.Build == -1)
                    {
                        build = "0";
                    }
                    else
                    {
                        build = ver.Build.SafeToString();
                    }
                    string revision;
                    if (ver.Revision == -1)
                    {
                        revision = "0";
                    }
                    else
                    {
                        revision = ver.Revision.SafeToString();
                    }
                    // Re-parsing the assembled string normalises the result, for example dropping
                    // leading zeros in parts.
                    result = new Version($"{major}.{minor}.{build}.{revision}").ToString();
                }
                catch
                {
                    result = new Version("1.0.0.0").ToString();
                }
            }
            else
            {
                return new Version("1.0.0.0").ToString();
            }

            return result;
        }

        private void HandlePackageDisplayNameChange(object sender, PropertyChangedEventArgs args)
        {
            // Only PackageDisplayName changes are acted on. Other property notifications,
            // including the one raised by the assignment below, pass through unchanged.
            if (sender is ApplicationInfoModel model && args.PropertyName == nameof(model.PackageDisplayName))
            {
                model.PackageName = MsixFormatHelpers.FormatIdentityName(model.PackageDisplayName);
            }
        }
    }
}
