/*
 * Deletes one file or folder, named by a path relative to the profile folder, from every user
 * profile on the machine, as an installer custom action. The path comes from CustomActionData and
 * is checked first: an empty path, a root or rooted path, a dot-only segment, or one of the fixed
 * AppData folders makes the action return Failure and delete nothing. Otherwise each folder under
 * the Users directory that holds NTUSER.DAT and is not one of the listed special names has the
 * path removed.
 */
using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;

namespace RemoveFromUserProfile
{
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult RemoveFromUserProfile(Session session)
        {
            session.Log("Begin RemoveFromUserProfile");
            // CustomActionData is the value the installer passes to this action, so this one
            // string decides what gets deleted.
            string relativePath = session.CustomActionData.ToString();
            session.Log(relativePath ?? "");

            // Don't allow deletion of entire user profile
            if (relativePath == string.Empty || relativePath == "\\" || Path.IsPathRooted(relativePath) || HasDotOnlySegment(relativePath) || CompareString(relativePath, @"appdata") || CompareString(relativePath, @"appdata\roaming") || CompareString(relativePath, @"appdata\local") || CompareString(relativePath, @"appdata\locallow") || CompareString(relativePath, @"appdata\locallow\Microsoft") || CompareString(relativePath, @"appdata\roaming\Microsoft") || CompareString(relativePath, @"appdata\local\Microsoft"))
            {
                session.Log($"It is not allowed to remove {relativePath}.");
                return ActionResult.Failure;
            }

            string profilepath = System.Environment.ExpandEnvironmentVariables(@"%SYSTEMDRIVE%\Users\");

            // Directory.GetDirectories returns full paths, which DirectoryInfo then splits into
            // the bare Name and FullName used below.
            foreach (string dir in Directory.GetDirectories(profilepath))
            {
                DirectoryInfo di = new DirectoryInfo(dir);

                // NTUSER.DAT marks a folder holding a user hive, so only those folders count as
                // profiles.
                if (!string.Equals(di.Name, "newuser", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(di.Name, "all users", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(di.Name, "default user.original", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(di.Name, "localservice", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(di.Name, "networkservice", StringComparison.OrdinalIgnoreCase)
                    && File.Exists(Path.Combine(Path.Combine(profilepath, di.Name), "NTUSER.DAT")))
                {
                    // relativePath is taken relative to each profile folder, so it may name either a file
                    // or a folder; a file of that name is removed in preference to a folder.
                    if (File.Exists(Path.Combine(di.FullName, relativePath)))
                    {
                        string fileToBeDeleted = Path.Combine(di.FullName, relativePath);
                        session.Log("Removing " + fileToBeDeleted);
                        File.Delete(fileToBeDeleted);
                    }
                    else if (Directory.Exists(Path.Combine(di.FullName, relativePath)))
                    {
                        string dirToBeDeleted = Path.Combine(di.FullName, relativePath);
                        session.Log("Removing " + dirToBeDeleted);
                        // Passing true removes the folder with everything inside it; false would
                        // make a non-empty folder fail.
                        Directory.Delete(dirToBeDeleted, true);
                    }
                }
            }

            session.Log("End RemoveFromUserProfile");
            return ActionResult.Success;
        }

        /// <summary>
        /// Matches case-insensitively, with or without one trailing backslash: "AppData\Local\"
        /// matches "appdata\local", but "appdata\local\\" does not.
        /// </summary>
        public static bool CompareString(string originalString, string comparisonString)
        {
            if (originalString.Equals(comparisonString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (originalString.Equals(comparisonString + @"\", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when any path segment consists only of dots and spaces, such as "." or "..".
        /// </summary>
        private static bool HasDotOnlySegment(string path)
        {
            foreach (string part in path.Split('\\', '/'))
            {
                // Empty segments, as from "a\\b", are skipped; "..." trims to nothing and counts,
                // while "a." trims to "a" and does not.
                if (part.Length > 0 && part.Trim('.', ' ').Length == 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
