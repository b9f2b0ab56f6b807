/*
 * Turns each kind of blueprint detection rule from the API models (registry, file, product code
 * and script) into one display shape with a header, a main value and a one-line description. Each
 * constructor picks the header and value from its model and calls a matching builder. Each builder
 * collects only the fields that are set as "Label: value" parts and joins them with " | ". Two
 * formatters map known method and operator names to readable text. Script detections show no
 * value; their Base64 script is decoded into Script instead.
 */
using System;
using System.Collections.Generic;
using SelraTix.Blueprints.Api.Models;

namespace MasterWrapper.UI.Blueprints
{
    public sealed class BlueprintDetectionDisplayItem
    {
        public BlueprintDetectionDisplayItem(RegistryDetection registryDetection)
        {
            DisplayValue = registryDetection.KeyPath;
            Header = "Registry";
            Description = BuildRegistryDescription(registryDetection);
        }

        public BlueprintDetectionDisplayItem(FileDetection fileDetection)
        {
            DisplayValue = fileDetection.Path;
            Header = "File";
            Description = BuildFileDescription(fileDetection);
        }

        public BlueprintDetectionDisplayItem(ProductCodeDetection productCodeDetection)
        {
            DisplayValue = productCodeDetection.Productcode;
            Header = "Product Code";
            Description = BuildProductCodeDescription(productCodeDetection);
        }

        public BlueprintDetectionDisplayItem(ScriptDetection scriptDetection)
        {
            // A script has no single path or code to show, so the value is empty and the decoded
            // text goes to Script. Script stays null for the other three kinds.
            DisplayValue = string.Empty;
            Header = "Script";
            Description = BuildScriptDescription(scriptDetection);
            // Null when the script is blank or is not valid Base64.
            Script = scriptDetection.GetDecodedScript();
        }

        public string DisplayValue { get; }

        public string Header { get; }

        public string Description { get; }

        public string Script { get; }

        private static string BuildProductCodeDescription(ProductCodeDetection detection)
        {
            // The check-version flag is always listed, and a null flag shows as "Check version: "
            // with nothing after it. For example, true with operator "GreaterThan" and version
            // "2.0" gives "Check version: True | Operator: Greater than | ProductVersion: 2.0".
            List<string> parts =
            [
                $"Check version: {detection.IsCheckVersionEnabled}"
            ];

            // Operator and version are dropped whenever the flag is false or null, even if they
            // hold values.
            if (detection.IsCheckVersionEnabled == true)
            {
                if (!string.IsNullOrWhiteSpace(detection.Operator))
                {
                    parts.Add(
                        "Operator: " +
                        FormatOperator(detection.Operator));
                }

                if (!string.IsNullOrWhiteSpace(detection.Version))
                {
                    parts.Add("ProductVersion: " + detection.Version);
                }
            }

            return string.Join(" | ", parts);
        }

        private static string FormatOperator(string value)
        {
            // Names without a mapping are shown exactly as received.
            return value switch
            {
                "NotEqualTo" => "Not equal to",
                "GreaterThanOrEqualTo" => "Greater than or equal to",
                "GreaterThan" => "Greater than",
                "LessThanOrEqualTo" => "Less than or equal to",
                "LessThan" => "Less than",
                _ => value
            };
        }

        private static string BuildScriptDescription(ScriptDetection detection)
        {
            // Only enabled flags are listed, so with neither set the description is an empty
            // string.
            List<string> parts = [];

            if (detection.Is32BitEnabled == true)
            {
                parts.Add("32-bit: true");
            }

            if (detection.IsSignatureCheckEnabled == true)
            {
                parts.Add("Signature check: true");
            }

            return string.Join(" | ", parts);
        }

        /// <summary>
        /// Parts come in a fixed order and blank fields are skipped. For example, "app.exe",
        /// "VersionComparison", "GreaterThanOrEqualTo" and "1.2" give "File or folder: app.exe |
        /// Detection method: Version comparison | Operator: Greater than or equal to | Value: 1.2".
        /// </summary>
        private static string BuildFileDescription(FileDetection detection)
        {
            List<string> parts = [];

            if (!string.IsNullOrWhiteSpace(detection.FileOrFolderName))
            {
                parts.Add("File or folder: " + detection.FileOrFolderName);
            }

            if (!string.IsNullOrWhiteSpace(detection.Method))
            {
                parts.Add(
                    "Detection method: " +
                    FormatDetectionMethod(detection.Method));
            }

            if (!string.IsNullOrWhiteSpace(detection.Operator))
            {
                parts.Add(
                    "Operator: " +
                    FormatOperator(detection.Operator));
            }

            if (!string.IsNullOrWhiteSpace(detection.Value))
            {
                parts.Add("Value: " + detection.Value);
            }

            // Only a true flag adds a part; false and null both leave it out.
            if (detection.Is32BitEnabled == true)
            {
                parts.Add("32-bit: true");
            }

            return string.Join(" | ", parts);
        }

        /// <summary>
        /// Follows the file builder's pattern but starts with the value name. The key path is not
        /// repeated here because it is already the display value.
        /// </summary>
        private static string BuildRegistryDescription(RegistryDetection detection)
        {
            List<string> parts = [];

            if (!string.IsNullOrWhiteSpace(detection.ValueName))
            {
                parts.Add("Value Name: " + detection.ValueName);
            }

            if (!string.IsNullOrWhiteSpace(detection.Method))
            {
                parts.Add(
                    "Detection method: " +
                    FormatDetectionMethod(detection.Method));
            }

            if (!string.IsNullOrWhiteSpace(detection.Operator))
            {
                parts.Add(
                    "Operator: " +
                    FormatOperator(detection.Operator));
            }

            if (!string.IsNullOrWhiteSpace(detection.Value))
            {
                parts.Add("Value: " + detection.Value);
            }

            if (detection.Is32BitEnabled == true)
            {
                parts.Add("32-bit: true");
            }

            return string.Join(" | ", parts);
        }

        private static string FormatDetectionMethod(string value)
        {
            // One table serves both file and registry methods, and unknown names pass through
            // unchanged.
            return value switch
            {
                "FileOrFolderExists" => "File or folder exists",
                "DateModified" => "Date modified",
                "DateCreated" => "Date created",
                "VersionComparison" => "Version comparison",
                "SizeInMB" => "Size in MB",
                "KeyExists" => "Key exists",
                "KeyDoesNotExist" => "Key does not exist",
                "StringComparison" => "String comparison",
                "IntegerComparison" => "Integer comparison",
                _ => value
            };
        }
    }
}
