/*
 * Shared helpers for the open-file services. They provide file-pick dialogs that return null on
 * cancel, find the .msi a transform belongs to, filter paths by extension and launch a new app
 * process with the given paths.
 */
using Microsoft.Win32;
using System.IO;
using System.Windows;
using System.Windows.Threading;

namespace SelraTix.Services;

using Commons;
using Presentation;

public static class OpenFileServiceHelpers
{
    public static string? SelectFileWithDialog(string defaultExt, string filter, string initialDirectory)
    {
        var openFileDialog = new OpenFileDialog
        {
            DefaultExt = defaultExt,
            Filter = filter,
            InitialDirectory = initialDirectory
        };

        // ShowDialog returns a nullable bool, so only an explicit true together with a non-empty
        // name yields a path.
        if (openFileDialog.ShowDialog(Application.Current.MainWindow) == true && !string.IsNullOrEmpty(openFileDialog.FileName))
        {
            return openFileDialog.FileName;
        }

        return null;
    }

    public static string? SelectFileWithDialog(string defaultExt, string filter)
    {
        var openFileDialog = new OpenFileDialog
        {
            DefaultExt = defaultExt,
            Filter = filter
        };

        if (openFileDialog.ShowDialog(Application.Current.MainWindow) == true && !string.IsNullOrEmpty(openFileDialog.FileName))
        {
            return openFileDialog.FileName;
        }

        return null;
    }

    public static string? SelectMsiPathForTransform(string mstFilePath)
    {
        string? foundMsiPath;

        var fileWithoutExtension = Path.GetFileNameWithoutExtension(mstFilePath);
        var files = Directory.GetFiles(Path.GetDirectoryName(mstFilePath));
        if (files.Where(x => Path.GetExtension(x).ToLower() == ".msi").Count() == 1)
        {
            // If only one msi exists in the directory of the mst, pick this one. Runtime might be different as the transform might have been modified.
            foundMsiPath = files.Where(x => Path.GetExtension(x).ToLower() == ".msi").SingleOrDefault();
        }
        else
        {
            // Otherwise the .msi must share the transform's base name. For setup.mst next to
            // setup.msi and other.msi, setup.msi is chosen; the name comparison is case-sensitive,
            // but the extension comparison is not.
            foundMsiPath = files.SingleOrDefault(x => Path.GetFileNameWithoutExtension(x) == fileWithoutExtension && Path.GetExtension(x).ToLower() == ".msi");
        }

        var mstDirectory = Directory.GetParent(mstFilePath).FullName;
        if (string.IsNullOrEmpty(foundMsiPath))
        {
            // foundMsiPath is assigned inside the lambda, so the returned value holds the user's
            // pick only once RunOnUIThread has run it. Cancelling the dialog leaves null.
            PresentationExtensions.RunOnUIThread(() =>
            {
                foundMsiPath = SelectFileWithDialog(".msi", "Windows Installer Files (.msi)|*.msi", mstDirectory);
            }, DispatcherPriority.Normal);
        }

        return foundMsiPath;
    }

    public static IEnumerable<string> GetFilePathsForExtension(IEnumerable<string> filePaths, string fileExtension)
    {
        // Extensions are compared ignoring case and must include the leading dot. The result is
        // evaluated lazily.
        return filePaths.Where(path => fileExtension.ToLower().Equals(Path.GetExtension(path).ToLower()));
    }

    public static void StartNewProcess(IEnumerable<string> filePaths)
    {
        var processParams = new ProcessParameters();
        // The paths travel to the new process under the FilePathParam key.
        processParams.Add("FilePathParam", filePaths);

        DependencyManager.Find<ProcessManager>().StartAppWithNewProcess(processParams);
    }
}
