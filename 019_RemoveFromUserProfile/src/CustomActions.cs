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
            string val = session.CustomActionData.ToString();
            session.Log(val ?? "");

            // Don't allow deletion of entire user profile
            if (val == string.Empty || val == "\\" || Path.IsPathRooted(val) || HasDotOnlySegment(val) || CompareString(val, @"appdata") || CompareString(val, @"appdata\roaming") || CompareString(val, @"appdata\local") || CompareString(val, @"appdata\locallow") || CompareString(val, @"appdata\locallow\Microsoft") || CompareString(val, @"appdata\roaming\Microsoft") || CompareString(val, @"appdata\local\Microsoft"))
            {
                session.Log($"It is not allowed to remove {val}.");
                return ActionResult.Failure;
            }

            // Targets only profiles under the system drive's Users folder; profiles stored
            // elsewhere are not visited. The trailing backslash keeps Path.Combine results inside
            // this folder.
            string profilepath = System.Environment.ExpandEnvironmentVariables(@"%SYSTEMDRIVE%\Users\");

            foreach (string dir in Directory.GetDirectories(profilepath))
            {
                DirectoryInfo di = new DirectoryInfo(dir);

                // A profile counts as real only if it holds NTUSER.DAT; the names listed are
                // skipped even when that file is present.
                if (!string.Equals(di.Name, "newuser", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(di.Name, "all users", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(di.Name, "default user.original", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(di.Name, "localservice", StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(di.Name, "networkservice", StringComparison.OrdinalIgnoreCase)
                    && File.Exists(Path.Combine(Path.Combine(profilepath, di.Name), "NTUSER.DAT")))
                {
                    // val is taken relative to each profile folder, so it may name either a file
                    // or a folder; a file of that name is removed in preference to a folder.
                    if (File.Exists(Path.Combine(di.FullName, val)))
                    {
                        string fileToBeDeleted = Path.Combine(di.FullName, val);
                        session.Log("Removing " + fileToBeDeleted);
                        File.Delete(fileToBeDeleted);
                    }
                    else if (Directory.Exists(Path.Combine(di.FullName, val)))
                    {
                        DirectoryInfo d = new DirectoryInfo(Path.Combine(di.FullName, val));
                        string dirToBeDeleted = Path.Combine(di.FullName, val);
                        session.Log("Removing " + dirToBeDeleted);
                        // Recursive delete removes the whole subtree; a locked or read-only entry
                        // throws and ends the action before later profiles are visited.
                        Directory.Delete(dirToBeDeleted, true);
                    }
                }
            }

            session.Log("End RemoveFromUserProfile");
            return ActionResult.Success;
        }

        /// <summary>
        /// Matches ignoring case, with or without one trailing backslash, so "AppData\" is refused
        /// like "AppData".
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
                if (part.Length > 0 && part.Trim('.', ' ').Length == 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
