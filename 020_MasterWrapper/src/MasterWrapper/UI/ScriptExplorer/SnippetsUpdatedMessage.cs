/*
 * Defines an empty type whose instances carry no data beyond their type.
 */
namespace MasterWrapper.UI.ScriptExplorer
{
    internal class SnippetsUpdatedMessage
    {
    }
}
