using MahApps.Metro.Controls;

namespace SelraTix.Views
{
    /// <summary>
    /// The window of CapturedFileManagerViewModel. Its markup is not in the code (unlike its registry
    /// twin, CapturedRegistryManagerWindow); this empty window stands in so that the cleanup step
    /// compiles (no layout was made for it).
    /// </summary>
    public class CapturedFileManagerWindow : MetroWindow
    {
    }
}
