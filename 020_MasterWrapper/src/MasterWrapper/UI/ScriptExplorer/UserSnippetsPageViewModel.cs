using SelraTix.WinUI.Commons.Dialogs;
using MasterWrapper.Snippets;
using Microsoft.Extensions.DependencyInjection;

namespace MasterWrapper.UI.ScriptExplorer;

/// <summary>
/// Lists the user's own snippets (SnippetSource.User), which can be added, edited and deleted.
/// </summary>
internal class UserSnippetsPageViewModel : BaseSnippetsPageViewModel
{
    private const string DescriptionText =
        "Your own snippets. They can be used in the script editor by typing the prefix and then pressing Tab.";

    public UserSnippetsPageViewModel(
        MwAppSettings mwAppSettings,
        SnippetsManager snippetsManager,
        [FromKeyedServices("ScriptExplorerDialogManager")] IDialogManager dialogManager,
        IAppDeployToolkitProjectManager projectManager)
        : base(mwAppSettings, snippetsManager, dialogManager, SnippetSource.User, DescriptionText, projectManager)
    {
    }
}
