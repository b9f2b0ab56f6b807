using System.Collections.Generic;

namespace MasterWrapper.UI.Messages;

/// <summary>
/// Sent when an installer is added to the uninstallation, with the executables found in it.
/// </summary>
internal class InstallerAddedToUninstallationMessage
{
    public InstallerAddedToUninstallationMessage(string filePath, IEnumerable<string> executables)
    {
        FilePath = filePath;
        Executables = executables;
    }

    public string FilePath { get; }

    public IEnumerable<string> Executables { get; }
}
