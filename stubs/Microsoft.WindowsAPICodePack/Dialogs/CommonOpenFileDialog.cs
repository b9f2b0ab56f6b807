// Stand-in for the Windows API Code Pack's CommonOpenFileDialog (the package is not served here).
// It shows the same Windows open-file dialog through WPF's Microsoft.Win32.OpenFolderDialog (folder
// picker) or OpenFileDialog, which need Windows to run.
using System.Collections.Generic;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2
    }

    public class CommonOpenFileDialog
    {
        private string[] _fileNames = new string[0];

        public bool Multiselect { get; set; }

        public bool IsFolderPicker { get; set; }

        public IEnumerable<string> FileNames => _fileNames;

        public CommonFileDialogResult ShowDialog()
        {
            bool? shown;
            if (IsFolderPicker)
            {
                var dialog = new Microsoft.Win32.OpenFolderDialog { Multiselect = Multiselect };
                shown = dialog.ShowDialog();
                _fileNames = shown == true ? dialog.FolderNames : new string[0];
            }
            else
            {
                var dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = Multiselect };
                shown = dialog.ShowDialog();
                _fileNames = shown == true ? dialog.FileNames : new string[0];
            }
            return shown == true ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }
    }
}
