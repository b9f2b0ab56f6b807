/*
 * Windows Installer custom action that fails installation when the session's package dependencies
 * are missing. The check is skipped when the client uses embedded UI. Otherwise, any missing
 * dependency raises an error message.
 */
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using SelraTix.Msi.PackageDependencies;

namespace SelraTix.CustomActions
{
	public class CustomAction
	{
		[CustomAction]
		public static ActionResult DetectPackageDependencies(Session session)
		{
			session.Log("Begin MP_DetectPackageDependencies");

			// When MSICLIENTUSESEMBEDDEDUI is "1", the action returns success without checking
			// dependencies.
			if (session["MSICLIENTUSESEMBEDDEDUI"] == "1")
			{
				return ActionResult.Success;
			}

			var missingDependencies = MissingPackageDependencyResolver.FindMissingDependencies(session);

			if (missingDependencies.Count == 0)
			{
				session.Log("All required dependencies are installed.");
				return ActionResult.Success;
			}

			if (missingDependencies.Count > 0)
			{
				var record = new Record(1);
				// Field 0 of the record holds the error text.
				record[0] = "Failing installation due to missing dependencies.";

				session.Message(InstallMessage.Error, record);

				return ActionResult.Failure;
			}
			
			session.Log("End MP_DetectRunningProcesses");
			return ActionResult.Success;
		}
	}
}
