using System;
using System.IO;
using System.Linq;

namespace BriroVex.ViewModels
{
    /// <summary>
    /// The build step's default MSI path (MrpFilesAndDirectories.GenerateRepackMsiPath, which the plain
    /// class lacks): Documents\SelraTix\BriroVex\&lt;name&gt;\&lt;name&gt;.msi, the name stripped of
    /// characters a file name cannot hold ("Repack" without one).
    /// </summary>
    public static class MrpFilesAndDirectoriesExtensions
    {
        public static string GenerateRepackMsiPath(this MrpFilesAndDirectories filesAndDirectories, string packageName = null)
        {
            var name = new string((packageName ?? string.Empty).Where(c => !Path.GetInvalidFileNameChars().Contains(c) && c != '\\' && c != '/').ToArray()).Trim();
            if (name.Length == 0)
            {
                name = "Repack";
            }

            var documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            return Path.Combine(documents, "SelraTix", "BriroVex", name, name + ".msi");
        }
    }
}
