/*
 * Turns imported Windows service registry keys into MSI ServiceInstall and ServiceControl rows.
 * Import finds the node for the Services key and handles each child node as one service.
 * ProcessNode reads the ImagePath value, finds the File key of the service executable through the
 * context, and writes the two rows and marks the service's values as imported only when such a
 * file is found. GetFilePathForService splits the executable path out of an ImagePath that carries
 * quotes or arguments, so that the rest can become the service arguments.
 */
using SelraTix.Commons;
using SelraTix.Database;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace SelraTix.Msi.Builder
{
    internal class ServicesRegistryImportProvider : AbstractRegistryImportProvider
    {
        /// <summary>
        /// The full path of the node whose child nodes are taken as services; FindNode matches it
        /// case-insensitively.
        /// </summary>
        private const string ServiceInstallRegKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services";

        private const string ImagePathRegValue = "ImagePath";
        private const string DisplayNameRegValue = "DisplayName";
        private const string TypeRegValue = "Type";
        private const string StartRegValue = "Start";
        private const string ErrorControlRegValue = "ErrorControl";
        private const string DependOnServiceRegValue = "DependOnService";
        private const string ObjectNameRegVal = "ObjectName";
        private const string DescriptionRegVal = "Description";

        /// <summary>
        /// Captures the text between the first pair of double quotes, with the quotes included in
        /// the match.
        /// </summary>
        private const string FilePathInQuotesOrWithoutQuotesPattern = "\"([^\"]*)\"";

        public override void Import(RegistryImportContext importContext)
        {
            var serviceRegistryTreeNode = importContext.FindNode(ServiceInstallRegKey);
            if (serviceRegistryTreeNode != null && serviceRegistryTreeNode.Children.IsNotEmpty())
            {
                foreach (var serviceRegistryTreeSubNode in serviceRegistryTreeNode.Children)
                {
                    ProcessNode(importContext, serviceRegistryTreeSubNode);
                }
            }
        }

        private void ProcessNode(RegistryImportContext context, RegistryImportTreeNode node)
        {
            try
            {
                var imagePathRegistryItem = node.FindRegValueByName(ImagePathRegValue);
                var itemPath = TransformValue(context, imagePathRegistryItem?.Key, imagePathRegistryItem?.Type, imagePathRegistryItem?.Value, transformValue: false).SafeToString();

                // An ImagePath that is exactly an installed file path gives a key at once, and
                // then no arguments are extracted; otherwise the path split out by
                // GetFilePathForService is tried.
                var fileKey = context.FindFileKey(itemPath);
                var filePathForServiceCheck = GetFilePathForService(itemPath);
                var extraArgs = true;
                if (fileKey.IsNotEmpty())
                {
                    extraArgs = false;
                }

                if (fileKey.IsEmpty())
                {
                    // Item1 is the expanded, normalised path used for the lookup; a null result
                    // leaves the key empty, so the service is skipped.
                    fileKey = filePathForServiceCheck != null ? context.FindFileKey(filePathForServiceCheck.Item1) : string.Empty;
                }

                if (fileKey.IsNotEmpty())
                {
                    var componentKey = GetComponentKey(fileKey);

                    var serviceInstallTable = MsiDatabaseUtils.FindOrInitPredefinedTable(Tables.ServiceInstall);
                    var serviceInstallRow = serviceInstallTable.CreateRow();
                    // The last segment of the key path, e.g. MySvc for ...\Services\MySvc, names
                    // the service and seeds its unique row keys with the suffixes _SI and _SC.
                    var serviceName = node.Key.Split('\\').Last();
                    var displayNameRegistryItem = node.FindRegValueByName(DisplayNameRegValue);
                    var typeRegistryItem = node.FindRegValueByName(TypeRegValue);
                    var startRegistryItem = node.FindRegValueByName(StartRegValue);
                    var errorControlRegistryItem = node.FindRegValueByName(ErrorControlRegValue);
                    var dependOnServiceRegistryItem = node.FindRegValueByName(DependOnServiceRegValue);
                    var objectNameRegistryValue = node.FindRegValueByName(ObjectNameRegVal);
                    var descriptionRegistryValue = node.FindRegValueByName(DescriptionRegVal);

                    serviceInstallRow[Tables.ServiceInstall].Value = MsiDatabaseUtils.GenerateUniqueKey(serviceInstallTable, Tables.ServiceInstall, serviceName, "_SI");
                    serviceInstallRow["Name"].Value = serviceName;
                    if (displayNameRegistryItem.IsNotEmpty())
                    {
                        serviceInstallRow["DisplayName"].Value = TransformValue(context, displayNameRegistryItem.Key, displayNameRegistryItem.Type, displayNameRegistryItem?.Value, transformValue: true);
                    }
                    serviceInstallRow["ServiceType"].Value = TransformValue(context, typeRegistryItem?.Key, typeRegistryItem?.Type, typeRegistryItem?.Value, transformValue: true);
                    // Kept as a nullable int because it also chooses the ServiceControl event
                    // below.
                    var startRegistryItemValue = TransformValue(context, startRegistryItem?.Key, startRegistryItem?.Type, startRegistryItem?.Value, transformValue: true).ToNullableInt();
                    serviceInstallRow["StartType"].Value = startRegistryItemValue;
                    serviceInstallRow["ErrorControl"].Value = TransformValue(context, errorControlRegistryItem?.Key, errorControlRegistryItem?.Type, errorControlRegistryItem?.Value, transformValue: true);
                    serviceInstallRow["Dependencies"].Value = TransformValue(context, dependOnServiceRegistryItem?.Key, dependOnServiceRegistryItem?.Type, dependOnServiceRegistryItem?.Value, transformValue: true);
                    serviceInstallRow["StartName"].Value = TransformValue(context, objectNameRegistryValue?.Key, objectNameRegistryValue?.Type, objectNameRegistryValue?.Value, transformValue: true);
                    serviceInstallRow["Description"].Value = TransformValue(context, descriptionRegistryValue?.Key, descriptionRegistryValue?.Type, descriptionRegistryValue?.Value, transformValue: true);
                    
                    if (extraArgs)
                    {
                        // Item2 is the executable text as it was split out of the expanded
                        // ImagePath. It is removed from the raw ImagePath when that contains it,
                        // and otherwise from the expanded text. For "C:\App\svc.exe" -run,
                        // removing C:\App\svc.exe leaves "" -run, and TrimStart strips the two
                        // quotes, which leaves a leading space before -run.
                        var arguments = (itemPath.Contains(filePathForServiceCheck.Item2) ? itemPath : Environment.ExpandEnvironmentVariables(itemPath)).Replace(filePathForServiceCheck.Item2, string.Empty).Trim().TrimStart('"');
                        serviceInstallRow["Arguments"].Value = FormatValue(context, arguments);
                    }

                    serviceInstallRow["Component_"].Value = componentKey;
                    serviceInstallTable.AddRow(serviceInstallRow);

                    var serviceControlTable = MsiDatabaseUtils.FindOrInitPredefinedTable(Tables.ServiceControl);
                    var serviceControlRow = serviceControlTable.CreateRow();
                    serviceControlRow["ServiceControl"].Value = MsiDatabaseUtils.GenerateUniqueKey(serviceControlTable, Tables.ServiceControl, serviceName, "_SC");
                    serviceControlRow["Name"].Value = serviceName;
                    // In MSI terms, 160 combines stop on uninstall (32) and delete on uninstall
                    // (128); a Start value of 2, automatic start, adds start on install (1) to
                    // make 161.
                    serviceControlRow["Event"].Value = startRegistryItemValue == 2 ? 161 : 160;
                    // A Wait value of 1 asks the installer to wait for each service action to
                    // complete.
                    serviceControlRow["Wait"].Value = 1;
                    serviceControlRow["Component_"].Value = componentKey;
                    serviceControlTable.AddRow(serviceControlRow);

                    // Marks are set only after both rows are added, so an exception earlier in the
                    // node leaves every value of this service unmarked.
                    MarkImported(context, imagePathRegistryItem);
                    MarkImported(context, displayNameRegistryItem);
                    MarkImported(context, typeRegistryItem);
                    MarkImported(context, startRegistryItem);
                    MarkImported(context, errorControlRegistryItem);
                    MarkImported(context, dependOnServiceRegistryItem);
                    MarkImported(context, objectNameRegistryValue);
                    MarkImported(context, descriptionRegistryValue);
                }
            }
            catch (Exception)
            {
                // ok, no service was found in current regKey
            }
        }

        /// <summary>
        /// Null items, which are names missing from the node, are skipped.
        /// </summary>
        private void MarkImported(RegistryImportContext context, RegistryImportItem item)
        {
            if (item != null)
            {
                context.MarkImported(item);
            }
        }

        /// <summary>
        /// Expand and extract file path
        /// </summary>
        private Tuple<string, string> GetFilePathForService(string itemPath)
        {
            // Returns the normalised path for the file lookup and the raw executable text for
            // argument removal, or null when no rooted path resolves.
            if (itemPath.IsNotEmpty())
            {
                itemPath = Environment.ExpandEnvironmentVariables(itemPath);
                // A quoted ImagePath uses the first quoted span as the executable, which allows
                // spaces in the path. An unquoted one uses the first whitespace-separated word
                // that is rooted and resolves, so C:\App\svc.exe -k x picks C:\App\svc.exe.
                if (itemPath.StartsWith("\""))
                {
                    var pathInQuotes = Regex.Matches(itemPath, FilePathInQuotesOrWithoutQuotesPattern);
                    if (pathInQuotes.Count > 0)
                    {
                        var fileSystemObjectPath = pathInQuotes[0].Value.SafeToString().Trim('"');
                        if (fileSystemObjectPath.IsPathRooted())
                        {
                            var wellFormattedFileSystemObjectPath = DbFileNameUtils.ExpandAndHandlePathsWithoutExtensions(fileSystemObjectPath);
                            // If the first quoted path does not resolve, null is returned and
                            // later quoted spans are not tried.
                            if (wellFormattedFileSystemObjectPath.IsNotEmpty())
                            {
                                return Tuple.Create(wellFormattedFileSystemObjectPath, fileSystemObjectPath);
                            }
                        }

                    }
                }
                else
                {
                    var words = itemPath.Split();
                    foreach (var word in words)
                    {
                        if (word.IsPathRooted())
                        {
                            var wellFormattedFileSystemObjectPath = DbFileNameUtils.ExpandAndHandlePathsWithoutExtensions(word.SafeToString());
                            if (wellFormattedFileSystemObjectPath.IsNotEmpty())
                            {
                                return Tuple.Create(wellFormattedFileSystemObjectPath, word.SafeToString());
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
