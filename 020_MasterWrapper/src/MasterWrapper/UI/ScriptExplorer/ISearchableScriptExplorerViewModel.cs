/*
 * Script explorer view model that accepts search text.
 */
namespace MasterWrapper.UI.ScriptExplorer;

interface ISearchableScriptExplorerViewModel
{
    public void Search(string text);
}
