/*
 * Provides two commands that save an Icon, one as an .ico file and one as a PNG. Each command
 * expects an argument array whose first element is a path used to suggest the file name and whose
 * second element is the Icon. The Can-methods allow it only when exactly two non-null arguments
 * are given. A save dialog picks the output file, and the export stops if the dialog is cancelled
 * or the file name is empty.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Input;
using SelraTix.Commons;
using SelraTix.Presentation;
using Microsoft.Win32;

namespace SelraTix.UI.Common;

public class ExportImageCommands
{
    public ExportImageCommands()
    {
        ExportIconCommand = new CommandDelegate<object[]>(ExportIcon, CanExportIcon);
        ExportPngCommand = new CommandDelegate<object[]>(ExportPng, CanExportPng);
    }

    public ICommand ExportIconCommand { get; private set; }

    public ICommand ExportPngCommand { get; private set; }

    private void ExportIcon(object[] args)
    {
        var targetpath = (string)args[0];
        var icon = (Icon)args[1];

        var dialog = new SaveFileDialog
        {
            Filter = "ICO Files (*.ico)|*.ico",
            Title = "Save File",
            FileName = Path.ChangeExtension(targetpath, ".ico")
        };

        var res = dialog.ShowDialog();

        if (res != true || dialog.FileName.IsEmpty())
        {
            return;
        }

        using (var stream = File.Create(dialog.FileName))
        {
            // The icon is written in its own format through Icon.Save to a newly created or
            // overwritten file.
            icon.Save(stream);
        }
    }

    private bool CanExportIcon(object[] args)
    {
        if (args != null &&
            args.Length == 2)
        {
            return args.All(arg => arg != null);
        }

        return false;
    }

    private void ExportPng(object[] args)
    {
        var targetPath = (string)args[0];
        var icon = (Icon)args[1];

        var dialog = new SaveFileDialog
        {
            Filter = "PNG Files (*.png)|*.png",
            Title = "Save File",
            FileName = Path.ChangeExtension(targetPath, ".png")
        };

        var res = dialog.ShowDialog();

        if (res != true || dialog.FileName.IsEmpty())
        {
            return;
        }

        using MemoryStream stream = IconExtractor.IconToStream(icon);
        // The icon stream is converted to PNG bytes by IconExtractor before being written in one
        // call.
        var adjustedPng = SelraTix.Commons.IconExtractor.ImageToPngWithSignatureCorrection(stream.ToArray());
        File.WriteAllBytes(dialog.FileName, adjustedPng);
    }

    private bool CanExportPng(object[] args)
    {
        if (args != null &&
            args.Length == 2)
        {
            return args.All(arg => arg != null);
        }

        return false;
    }
}
