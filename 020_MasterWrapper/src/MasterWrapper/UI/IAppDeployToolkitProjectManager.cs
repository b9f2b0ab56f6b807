/*
 * Lifecycle of the toolkit project: create, open, save, close, read or write script text, upgrade,
 * and check for unsaved changes before running a follow-up action.
 */
using SelraTix.AppDeployToolkit;
using System.Threading.Tasks;

namespace MasterWrapper.UI;

public interface IAppDeployToolkitProjectManager
{
    Task New(string template);

    Task Open(string path = null);

    Task<bool> Save();

    Task<bool> SaveAs();

    Task<bool> SaveAsTemplate(string location);

    Task Close();

    void OpenScript(string script);

    string SaveScript();

    AppDeployToolkitProject GetProject();

    bool IsModified();

    Task CheckIfSaveNeeded(System.Action nextAction);
    
    Task Upgrade();
}
