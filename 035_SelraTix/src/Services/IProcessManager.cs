/*
 * Contract for starting the application in a new process and for converting its parameters to and
 * from command-line form.
 */
using System.Diagnostics;

namespace SelraTix.Services
{
	public interface IProcessManager
	{
		void StartAppWithNewProcess(ProcessParameters parameters);
		Process GetCurrentProcess();
		string ParamToCommandLineString(ProcessParameters parameters);

		ProcessParameters ArrayToParams(string[] parameters);
	}
}
