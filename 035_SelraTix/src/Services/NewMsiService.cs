/*
 * Creates an MSI at the given path from the predefined database file and then shows it. If the
 * database manager reports an open database afterwards, a new application process is started with
 * the path. Otherwise the command-line arguments are reset and the file is opened in this process.
 */
using System.Collections.Generic;

using SelraTix.Commons;
using SelraTix.Database;

using SelraTix.Msi.Builder;

namespace SelraTix.Services
{
    public class NewMsiService : INewMsiService
    {
        public void New(string newMsiPath)
        {
            MsiDatabaseManager.NewDatabase(newMsiPath, DbFileNameUtils.GetPredefinedDatabasePath());
            ProcessParameters processParameters = new ProcessParameters();
            if (MsiDatabaseManager.IsDatabaseOpened())
            {
                processParameters.Add("FilePathParam", new List<string>() { newMsiPath });
                DependencyManager.Find<ProcessManager>().StartAppWithNewProcess(processParameters);
            }
            else
            {
                // The parameter set is still empty on this branch, so the arguments become the
                // serialized form of no parameters.
                CommandLineArgHolder.Args = new string[] { DependencyManager.Find<ProcessManager>().ParamToString(processParameters) };
                DependencyManager.Find<OpenMsiService>().Open(new string[] { newMsiPath }, null);
            }
        }
    }
}
