/*
 * Turns a blueprint's main install action into a header and a description for display, choosing
 * both by the action kind (EXE, MSI or script). The description is the command line for EXE and
 * MSI, or the script text for a script. A kind outside these three gets empty strings for both
 * header and description.
 */
using SelraTix.Blueprints.Api.Models;

namespace MasterWrapper.UI.Blueprints
{
    public sealed class BlueprintMainActionDisplayItem
    {
        public BlueprintMainActionDisplayItem(MainAction mainAction)
        {
            Header = FormatKind(mainAction);
            Description = FormatMainAction(mainAction);
        }

        public string Header { get; }

        public string Description { get; }

        private static string FormatMainAction(MainAction mainAction)
        {
            return mainAction.Kind switch
            {
                MainAction_kind.Exe => CombineArguments(
                    mainAction.FilePath,
                    mainAction.Arguments),

                MainAction_kind.Msi => CombineArguments(
                    mainAction.FileName,
                    mainAction.Arguments),

                MainAction_kind.Script => mainAction.Script,

                _ => string.Empty
            };
        }

        private static string CombineArguments(
            string filePath,
            string arguments)
        {
            // Arguments that are blank or only whitespace are left out, so no space trails the
            // path. For example, "setup.exe" with "/S" gives "setup.exe /S", and with "  " gives
            // just "setup.exe".
            if (string.IsNullOrWhiteSpace(arguments))
            {
                return filePath ?? string.Empty;
            }

            return filePath + " " + arguments;
        }

        private static string FormatKind(MainAction mainAction)
        {
            return mainAction.Kind switch
            {
                MainAction_kind.Exe => "EXE",

                MainAction_kind.Msi => FormatMSIHeader(mainAction),

                MainAction_kind.Script => FormatScriptHeader(mainAction.Comment),

                _ => string.Empty
            };
        }

        /// <summary>
        /// The comment, when present, is added after a dash.
        /// </summary>
        private static string FormatScriptHeader(string comment)
        {
            if (string.IsNullOrWhiteSpace(comment))
            {
                return "PowerShell Script";
            }

            return "PowerShell Script - " + comment;
        }

        /// <summary>
        /// Product name and version are each skipped when blank. For example, "Tool" and "3.1" give
        /// "MSI - Tool (3.1)", and with no name "MSI (3.1)".
        /// </summary>
        private static string FormatMSIHeader(MainAction mainAction)
        {
            string result = "MSI";

            if (!string.IsNullOrWhiteSpace(mainAction.ProductName))
            {
                result += " - " + mainAction.ProductName;
            }

            if (!string.IsNullOrWhiteSpace(mainAction.ProductVersion))
            {
                result += " (" + mainAction.ProductVersion + ")";
            }

            return result;
        }
    }
}
