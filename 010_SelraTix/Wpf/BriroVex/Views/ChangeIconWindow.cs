using MahApps.Metro.Controls;

namespace BriroVex.Views
{
    /// <summary>
    /// The window of ChangeIconViewModel. The repackager's windows are not in the code; this empty
    /// window stands in so that the build step compiles (no layout was made for it).
    /// </summary>
    public class ChangeIconWindow : MetroWindow
    {
    }
}
