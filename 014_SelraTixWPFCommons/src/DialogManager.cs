/*
 * Wraps the Win32 OpenFileDialog for picking one or several existing files. Each call builds a new
 * dialog, shows it modally and returns the chosen paths. On cancel, the single-file form returns
 * null and the multi-file form returns an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace SelraTix.WPF.Commons
{
    public static class DialogManager
    {
        /// <summary>
        /// A null initial directory leaves the dialog's own default starting folder.
        /// </summary>
        public static string OpenFileDialog(string defaultExt, string filter)
        {
            return OpenFileDialog(defaultExt, filter, null);
        }

        public static string OpenFileDialog(string defaultExt, string filter, string initialDirectory)
        {
            var dialog = new OpenFileDialog
            {
                CheckFileExists = true,
                DefaultExt = defaultExt,
                Filter = filter,
                InitialDirectory = initialDirectory,
                Multiselect = false
            };

            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool, and only true counts as a choice; with
            // Multiselect off, FileNames holds at most the one chosen path.
            return result == true ? dialog.FileNames.FirstOrDefault() : null;
        }

        public static ICollection<string> OpenFilesDialog(string defaultExt, string filter, string initialDirectory)
        {
            var dialog = new OpenFileDialog
            {
                CheckFileExists = true,
                DefaultExt = defaultExt,
                Filter = filter,
                InitialDirectory = initialDirectory,
                Multiselect = true
            };

            var result = dialog.ShowDialog();
            // FileNames is a string array, which satisfies ICollection<string>.
            return result == true ? dialog.FileNames : Enumerable.Empty<string>().ToList();
        }
    }
}
