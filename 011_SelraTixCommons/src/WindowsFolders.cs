/*
 * Computes common Windows folder paths once, in the static constructor.
 */
using System;
using System.IO;

namespace SelraTix.Commons
{
    public static class WindowsFolders
    {
        public static readonly String UsersProfileFolder;
        public static readonly String UsersFolder;
        public static readonly String UsersPublicFolder;
        public static readonly String UsersDefaultFolder;
        public static readonly String CommonProgramsFolder;

        static WindowsFolders()
        {
            UsersProfileFolder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            // The users root is the parent of the current profile folder, and Public and Default
            // are built as its children; for example, C:\Users\name gives C:\Users\Public and
            // C:\Users\Default.
            UsersFolder = Path.GetDirectoryName(UsersProfileFolder);
            UsersPublicFolder = Path.Combine(UsersFolder, "Public");
            UsersDefaultFolder = Path.Combine(UsersFolder, "Default");
            CommonProgramsFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
        }
    }
}
