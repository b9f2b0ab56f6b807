/*
 * Quick action with an editable header, description and visibility, plus a Cleanup hook.
 */
namespace MasterWrapper.UI.ScriptExplorer.QuickActions;

public interface IQuickActionViewModel
{
    string Header { get; set; }

    string Description { get; set; }

    bool IsVisible { get; set; }

    void Cleanup();
}
