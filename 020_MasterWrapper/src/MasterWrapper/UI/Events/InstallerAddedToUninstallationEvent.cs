/*
 * Immutable message carrying the same four values as the installation variant: installer path,
 * command builder, executables and progress callback; its own type lets recipients register for it
 * separately.
 */
using SelraTix.Commons;
using MasterWrapper.UI.Services;
using System.Collections.Generic;

namespace MasterWrapper.UI.Events;
internal class InstallerAddedToUninstallationEvent
{
    public InstallerAddedToUninstallationEvent(string filePath, IExecuteInstallerCommandBuilder commandBuilder, ICollection<string> executables, ProgressCallback callback)
    {
        FilePath = filePath;
        CommandBuilder = commandBuilder;
        Executables = executables;
        Callback = callback;
    }

    public string FilePath { get; }
    public IExecuteInstallerCommandBuilder CommandBuilder { get; }
    public ICollection<string> Executables { get; }

    public ProgressCallback Callback { get; }
}
