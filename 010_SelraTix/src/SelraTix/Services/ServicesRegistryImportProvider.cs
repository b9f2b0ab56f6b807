/*
 * Turns Windows service keys under HKLM's Services key into ServiceInstall and ServiceControl
 * rows. A service is imported only if its ImagePath leads to a known file key, either as a whole
 * or through the executable part that GetFilePathForService extracts, and that file's component
 * owns both rows. When only the extracted part matched, the rest of ImagePath becomes the service
 * arguments. The values read are marked imported, and a failure on one service skips it without
 * affecting the others.
 */
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Shared;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace SelraTix.Services
{
    class ServicesRegistryImportProvider : AbstractRegistryImportProvider
    {
        private const string ServiceInstallRegKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services";
        private const string ImagePathRegValue = "ImagePath";
        private const string DisplayNameRegValue = "DisplayName";
        private const string TypeRegValue = "Type";
        private const string StartRegValue = "Start";
        private const string ErrorControlRegValue = "ErrorControl";
        private const string DependOnServiceRegValue = "DependOnService";
        private const string ObjectNameRegVal = "ObjectName";
        private const string DescriptionRegVal = "Description";
        private const string FilePathInQuotesOrWithoutQuotesPattern = "\"([^\"]*)\"";

        public override void Import(RegistryImportContext importContext)
        {
            RegistryImportTreeNode servicesNode = importContext.FindNode(ServiceInstallRegKey);
            if (servicesNode != null && servicesNode.Children.IsNotEmpty())
            {
                // Every subkey is a candidate; those whose image file is not a known file key
                // produce no rows and leave their values unmarked.
                foreach (RegistryImportTreeNode node in servicesNode.Children)
                {
                    ProcessNode(importContext, node);
                }
            }
        }

        private void ProcessNode(RegistryImportContext context, RegistryImportTreeNode node)
        {
            // Any exception inside is swallowed, so a faulty service is skipped silently and the
            // loop in Import goes on with the next one.
            try
            {
                //This is rule is not always true - however after test with many softwares - it had 100% accuracy
                //If there is no key in there, one could use the information of the file path from the service
                RegistryImportItem imagePathRegistryItem = node.FindRegValueByName(ImagePathRegValue);
                string itemPath = TransformValue(context, imagePathRegistryItem?.Key, imagePathRegistryItem?.Type, imagePathRegistryItem?.Value, false).SafeToString();
                // First tries the whole ImagePath as a file path. If that matches a file key,
                // arguments are not extracted later.
                string fileKey = context.FindFileKey(itemPath);

                // The tuple holds the normalized file path and the text as it appears in
                // ImagePath, or is null; the second part is what later gets cut out to leave the
                // arguments.
                Tuple<string, string> filePathForServiceCheck = GetFilePathForService(itemPath);
                bool extraArgs = true;
                if (fileKey.IsNotEmpty())
                {
                    extraArgs = false;
                }

                if (fileKey.IsEmpty())
                {
                    // A null tuple gives an empty key, so the service is skipped.
                    fileKey = filePathForServiceCheck.IsNotEmpty() ? context.FindFileKey(filePathForServiceCheck.Item1) : string.Empty;
                }

                if (fileKey.IsNotEmpty())
                {
                    string componentKey = GetComponentKey(fileKey);

                    MsiDataTable svcInstall = MsiDatabaseUtils.FindOrInitPredefinedTable("ServiceInstall");
                    MsiDataRow row = svcInstall.CreateRow();

                    //The node subkey should become the service name, if there is no specific service name specified
                    string svcKeyName = node.Key.Split('\\').Last();

                    RegistryImportItem displayName = node.FindRegValueByName(DisplayNameRegValue);
                    RegistryImportItem type = node.FindRegValueByName(TypeRegValue);
                    RegistryImportItem start = node.FindRegValueByName(StartRegValue);
                    RegistryImportItem errorControl = node.FindRegValueByName(ErrorControlRegValue);
                    RegistryImportItem dependOn = node.FindRegValueByName(DependOnServiceRegValue);
                    RegistryImportItem objectName = node.FindRegValueByName(ObjectNameRegVal);
                    RegistryImportItem description = node.FindRegValueByName(DescriptionRegVal);

                    // The ServiceInstall key is made unique within its table from the service name
                    // and "_SI"; the ServiceControl key below uses "_SC".
                    row["ServiceInstall"].Value = MsiDatabaseUtils.GenerateUniqueKey(svcInstall, "ServiceInstall", svcKeyName, "_SI");
                    row["Name"].Value = svcKeyName;
                    if (displayName.IsNotEmpty())
                    {
                        row[DisplayNameRegValue].Value = TransformValue(context, displayName.Key, displayName?.Type, displayName?.Value, true);
                    }
                    row["ServiceType"].Value = TransformValue(context, type?.Key, type?.Type, type?.Value, true);
                    // StartType is kept as an int? because it is reused below to choose the
                    // control event.
                    int? startType = TransformValue(context, start?.Key, start?.Type, start?.Value, true).ToNullableInt();
                    row["StartType"].Value = startType;
                    row["ErrorControl"].Value = TransformValue(context, errorControl?.Key, errorControl?.Type, errorControl?.Value, true);
                    row["Dependencies"].Value = TransformValue(context, dependOn?.Key, dependOn?.Type, dependOn?.Value, true);
                    row["StartName"].Value = TransformValue(context, objectName?.Key, objectName?.Type, objectName?.Value, true);
                    row["Description"].Value = TransformValue(context, description?.Key, description?.Type, description?.Value, true);

                    if (extraArgs)
                    {
                        //Adding the Arguments
                        //Path would come from original value, with removing trimming the value of everything after the file name
                        string arguments = itemPath.Replace(filePathForServiceCheck.Item2, string.Empty).Trim().TrimStart('\"');
                        row["Arguments"].Value = FormatValue(context,arguments);
                    }

                    //Linking service to the component where the file associated with the service is
                    row["Component_"].Value = componentKey;
                    svcInstall.AddRow(row);

                    //Adding the ServiceControl elements based on StartType feature
                    MsiDataTable svcControl = MsiDatabaseUtils.FindOrInitPredefinedTable("ServiceControl");
                    MsiDataRow ctrlRow = svcControl.CreateRow();
                    ctrlRow["ServiceControl"].Value = MsiDatabaseUtils.GenerateUniqueKey(svcControl, "ServiceControl", svcKeyName, "_SC");
                    ctrlRow["Name"].Value = svcKeyName;
                    // Start type 2 gives event 0x0A1, and any other or missing start type gives
                    // 0x0A0; the two differ only in the lowest bit.
                    ctrlRow["Event"].Value = startType == 2 ? 0x0A1 : 0x0A0;
                    ctrlRow["Wait"].Value = 1;
                    ctrlRow["Component_"].Value = componentKey;
                    svcControl.AddRow(ctrlRow);

                    //Marking registry entries as imported
                    MarkImported(context, imagePathRegistryItem);
                    MarkImported(context, displayName);
                    MarkImported(context, type);
                    MarkImported(context, start);
                    MarkImported(context, errorControl);
                    MarkImported(context, dependOn);
                    MarkImported(context, objectName);
                    MarkImported(context, description);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Skips values the service key does not have, since several of the values above may be
        /// absent.
        /// </summary>
        private void MarkImported(RegistryImportContext context, RegistryImportItem item)
        {
            if (item != null)
            {
                context.MarkImported(item);
            }
        }

        /// <summary>
        /// Finds the executable inside an ImagePath. A value starting with a quote uses its first
        /// quoted substring; otherwise the first whitespace-separated word that is a rooted path
        /// after environment expansion is used. The path must also give a non-empty result from
        /// DbFileNameUtils.ExpandAndHandlePathsWithoutExtensions, and null means nothing qualified.
        /// </summary>
        private static Tuple<string, string> GetFilePathForService(string itemPath)
        {
            if (itemPath.IsNotEmpty())
            {
                if (itemPath.StartsWith("\""))
                {
                    //Generally good for services like
                    //"c:\windows\system32\svchost.exe -k invoiceTracking.exe"
                    MatchCollection matches = Regex.Matches(itemPath, FilePathInQuotesOrWithoutQuotesPattern);
                    if (matches.Count > 0)
                    {
                        // The pattern matches the first double-quoted run together with its
                        // quotes, which are trimmed here before expansion.
                        string pathToSearch = matches[0].Value.SafeToString().Trim('\"');
                        string expandedPath = Environment.ExpandEnvironmentVariables(pathToSearch);
                        if (expandedPath.IsPathRooted())
                        {
                            string wellFormattedFileSystemObjectPath = DbFileNameUtils.ExpandAndHandlePathsWithoutExtensions(expandedPath);
                            if (wellFormattedFileSystemObjectPath.IsNotEmpty())
                            {
                                return Tuple.Create(wellFormattedFileSystemObjectPath, pathToSearch);
                            }
                        }
                    }
                }
                else
                {
                    // Split with no arguments splits on any whitespace, and each piece is expanded
                    // before the rooted check; for %SystemRoot%\System32\svc.exe -k grp the first
                    // word qualifies, and Item2 keeps it unexpanded so it can be cut from the
                    // original text.
                    String[] pathElements = itemPath.Split();
                    foreach (string element in pathElements)
                    {
                        string expandedElement = Environment.ExpandEnvironmentVariables(element.SafeToString());
                        if (expandedElement.IsPathRooted())
                        {
                            string wellFormattedFileSystemObjectPath = DbFileNameUtils.ExpandAndHandlePathsWithoutExtensions(expandedElement);
                            if (wellFormattedFileSystemObjectPath.IsNotEmpty())
                            {
                                return Tuple.Create(wellFormattedFileSystemObjectPath, element.SafeToString());
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
