using System.Collections.Generic;

namespace MasterWrapper.UI.Messages;

/// <summary>
/// Sent when a further installer is added to the installation, with the executables found in it.
/// </summary>
internal class InstallerAddedToInstallationMessage
{
    public InstallerAddedToInstallationMessage(string filePath, IEnumerable<string> executables)
    {
        FilePath = filePath;
        Executables = executables;
    }

    public string FilePath { get; }

    public IEnumerable<string> Executables { get; }
}
