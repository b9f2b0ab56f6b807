using System.Diagnostics;

namespace SelraTix.Tpw.Explorer
{
    public static class ExplorerWrapper
    {
        public static void OpenWinExplorer(string path, bool select = false)
        {
            // Quotes cannot occur in a valid path; removing them keeps the path a single argument.
            path = path?.Replace("\"", string.Empty);
            // With /select, Explorer opens the parent folder and highlights the item.
            string arguments = @select ? $"/select,\"{path}\"" : $"\"{path}\"";
            using var p = Process.Start("explorer.exe", arguments);
        }

        public static void OpenWebExplorer(string url)
        {
            ProcessStartInfo psInfo = new ProcessStartInfo();
            psInfo.FileName = url;
            // This is required for a URL to open in its default handler, because .NET Core
            // defaults this to false.
            psInfo.UseShellExecute = true;
            using var p = Process.Start(psInfo);
        }
    }
}
