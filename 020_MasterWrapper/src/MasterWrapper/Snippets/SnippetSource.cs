/*
 * Two-value tag for where a snippet comes from: App or User.
 */
namespace MasterWrapper.Snippets;

enum SnippetSource
{
    App,
    User
}
