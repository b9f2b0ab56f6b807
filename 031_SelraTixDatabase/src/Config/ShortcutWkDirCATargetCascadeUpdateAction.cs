/*
 * Keeps a CustomAction Target in step with a renamed or moved shortcut. It rewrites the `path=`
 * part of the target with the shortcut's current directory key and name.
 */
using System.Text.RegularExpressions;

namespace SelraTix.Database.Config
{
    internal class ShortcutWkDirCATargetCascadeUpdateAction : IReferenceCascadeUpdateAction
    {
        public void Update(MsiDataObject source, MsiDataObject target)
        {
            if (!target.Column.ColumnName.Equals("Target"))
            {
                return;
            }

            // Example: with Directory_ "DesktopFolder" and name "App", the target
            // "path=[Old]Old.lnk|x" becomes "path=[DesktopFolder]App.lnk|x". Because `.*` is
            // greedy, everything up to the last "|" is replaced.
            var name =
                MsiDatabaseUtils.GetTargetName(source.Row["Name"].ValueAsString(), forCreateShortcut: false);
            var directoryKey = source.Row["Directory_"].ValueAsString();

            // Update the changed shortcut name in the Path property entry
            target.Value = Regex.Replace(target.ValueAsString(), @"(?<=path\=)(.*)(?=\|)", "[" + directoryKey + "]" + name + ".lnk");
        }
    }
}
