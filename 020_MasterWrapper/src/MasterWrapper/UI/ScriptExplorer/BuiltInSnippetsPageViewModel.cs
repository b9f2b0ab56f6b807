/*
 * View model for the built-in snippets page. It adds no members and only configures the shared
 * snippets base class, fixing the snippet source to SnippetSource.App and supplying this page's
 * description text.
 */
using SelraTix.Logging.Core.Data;
using SelraTix.WinUI.Commons.Dialogs;
using MasterWrapper.Blueprints.TypeConverters;
using MasterWrapper.Snippets;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace MasterWrapper.UI.ScriptExplorer
{
    internal class BuiltInSnippetsPageViewModel : BaseSnippetsPageViewModel
    {
        /// <summary>
        /// Handed to the base class as the page's description, and the \r\n puts a line break
        /// between the two sentences.
        /// </summary>
        private const string DescriptionText =
            "Snippets are templates that make it easier to enter repeating code patterns, such as loops or conditional-statements.\r\n" +
            "They can be used by typing the prefix in the script and then pressing Tab. Built-in snippets cannot be edited.";

        /// <summary>
        /// Built through dependency injection, where the attribute resolves the dialog manager
        /// registered under the key "ScriptExplorerDialogManager" rather than an unkeyed one.
        /// </summary>
        public BuiltInSnippetsPageViewModel(
            MwAppSettings mwAppSettings,
            SnippetsManager snippetsManager,
            [FromKeyedServices("ScriptExplorerDialogManager")] IDialogManager dialogManager,
            IAppDeployToolkitProjectManager projectManager
            )
            : base(mwAppSettings, snippetsManager, dialogManager, SnippetSource.App, DescriptionText, projectManager)
        { 

        }
    }
}
