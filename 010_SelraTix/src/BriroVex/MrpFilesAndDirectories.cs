using System;
using System.IO;

namespace BriroVex
{
    /// <summary>
    /// Where the repackager keeps its per-user files, for the
    /// exclusion configs (the same paths as their DefaultUserPath) and mrp's templates and licence commands (the
    /// templates folder is the MSI editor's user template folder). %AppData% is resolved through the special
    /// folder, so the paths also hold where the variable is not defined.
    /// </summary>
    public class MrpFilesAndDirectories
    {
        private static string AppDataPath => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        public string FileExclusionsPath => Path.Combine(AppDataPath, "SelraTix", "Exclusions", "FileSystemExclusions.xml");

        public string RegistryExclusionsPath => Path.Combine(AppDataPath, "SelraTix", "Exclusions", "RegistryExclusions.xml");

        public string TemplatesPath => Path.Combine(AppDataPath, "SelraTix", "Templates");

        public string LicenseFilePath => Path.Combine(AppDataPath, "SelraTix", "BriroVex", "license.lic");
    }
}
