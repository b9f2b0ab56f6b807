/*
 * Immutable message pairing a collection of executables with a progress callback, both exposed
 * exactly as passed in.
 */
using System.Collections.Generic;

namespace MasterWrapper.UI.Events;

internal class MainMsiLoadedEvent
{
    public MainMsiLoadedEvent(ICollection<string> executables, SelraTix.Commons.ProgressCallback callback)
    {
        Executables = executables;
        Callback = callback;
    }

    public ICollection<string> Executables { get; }
    public SelraTix.Commons.ProgressCallback Callback { get; }
}
