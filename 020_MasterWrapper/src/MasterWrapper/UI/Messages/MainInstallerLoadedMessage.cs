using System.Collections.Generic;

namespace MasterWrapper.UI.Messages;

/// <summary>
/// Sent when the first installer of the installation is loaded: its path (for the blueprint lookup)
/// and the executables found in it (processes to close).
/// </summary>
internal class MainInstallerLoadedMessage
{
    public MainInstallerLoadedMessage(string filePath, IEnumerable<string> executables)
    {
        FilePath = filePath;
        Executables = executables;
    }

    public string FilePath { get; }

    public IEnumerable<string> Executables { get; }
}
