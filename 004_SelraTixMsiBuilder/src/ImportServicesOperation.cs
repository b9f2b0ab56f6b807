/*
 * Adds one ServiceInstall row and one ServiceControl row for each package service whose executable
 * belongs to a known component. Both rows share that component key. A service whose component
 * cannot be found is reported as an error and skipped, and the remaining services are still
 * processed. Package enums are translated to Windows Installer values through the two lookup
 * tables and the service-type helper.
 */
using System.Collections.Generic;
using SelraTix.Commons;
using SelraTix.Database;
using SelraTix.Package;
using static SelraTix.Database.MsiDatabaseConstants;

namespace SelraTix.Msi.Builder
{
	/// <exclude />
	internal class ImportServicesOperation : IMsiBuildOperation
	{
		/// <summary>
		/// Maps the package startup type to the ServiceInstall StartType value. A startup type
		/// missing from this map makes the indexer throw KeyNotFoundException.
		/// </summary>
		private static readonly IReadOnlyDictionary<ServiceStartupType, ServiceStartTypes> StartupTypes =
			new Dictionary<ServiceStartupType, ServiceStartTypes>
				{
					{ ServiceStartupType.Auto,     ServiceStartTypes.AutoStart },
					{ ServiceStartupType.Manual,   ServiceStartTypes.DemandStart },
					{ ServiceStartupType.Disabled, ServiceStartTypes.Disabled }
				};

		/// <summary>
		/// Maps the package error-control setting to the ServiceInstall ErrorControl value; only
		/// these three values can be looked up.
		/// </summary>
		private static readonly IReadOnlyDictionary<MsiServiceErrorControl, ServiceErrorControlTypes> ErrorControl =
			new Dictionary<MsiServiceErrorControl, ServiceErrorControlTypes>
				{
					{ MsiServiceErrorControl.Ignore,   ServiceErrorControlTypes.Ignore },
					{ MsiServiceErrorControl.Normal,   ServiceErrorControlTypes.NormalLogging },
					{ MsiServiceErrorControl.Critical, ServiceErrorControlTypes.CriticalLogging },
				};

		/// <summary>
		/// Each service is started on install, and stopped and deleted on uninstall.
		/// </summary>
		private const ServiceControlEventTypes DefaultServiceControlEvent = ServiceControlEventTypes.Start
			| ServiceControlEventTypes.UninstallStop
			| ServiceControlEventTypes.UninstallDelete;

		public void Build(BuilderContext context)
		{
			if (context.Package.Services.IsEmpty())
			{
				return;
			}

			context.ProgressCallback.SetMessage("Adding services...");
			foreach (Service service in context.Package.Services)
			{
				// The component of the service executable is looked up; the service is tied to
				// that component, so it installs and uninstalls with it.
				string serviceComponent = context.FindFileComponentKey(service.Executable);
				if (string.IsNullOrEmpty(serviceComponent))
				{
					context.ProgressCallback.SetError("The service named \"" + service.Name + "\" was not added because the component cannot be found for the file - \"" + service.Executable + "\".");
					continue;
				}

				MsiDataRow row = context.ServiceInstallTable.CreateRow();
				row["Component_"].Value = serviceComponent;

				// Keys come from a unique-value generator, so two services with the same name
				// still get distinct ServiceInstall keys.
				string serviceInstallKey = context.ServiceInstallTableUCVG.GenerateUniqueFor(service.Name);
				row["ServiceInstall"].Value = serviceInstallKey;
				row["Name"].Value = service.Name;
				row["DisplayName"].Value = service.DisplayName;

				ServiceTypes serviceTypeMsiValue = GetServiceTypeMsiValue(service);
				row["ServiceType"].Value = (int) serviceTypeMsiValue;

				ServiceStartTypes serviceStartTypesMsiValue = StartupTypes[service.StartupType];
				row["StartType"].Value = (int) serviceStartTypesMsiValue;

				ServiceErrorControlTypes serviceErrorControlTypesMsiValue = ErrorControl[service.Msi.ErrorControl];
				row["ErrorControl"].Value = (int) serviceErrorControlTypesMsiValue;

				row["LoadOrderGroup"].Value = service.Msi.LoadOrderGroup;
				if(service.Dependencies.IsNotEmpty())
				{
					// Windows Installer expects each dependency followed by "[~]", so ["A", "B"]
					// becomes "A[~]B[~]"; with no dependencies the column is left unset.
					string dependencies = string.Join("[~]", service.Dependencies) + "[~]";
					row["Dependencies"].Value = dependencies;
				}
				// The start account is written through ToString, so it always produces a string,
				// even when the password is null.
				row["StartName"].Value = service.StartAccount.ToString();
				row["Password"].Value = service.Msi.StartAccountPassword;
				row["Arguments"].Value = service.Arguments;
				row["Description"].Value = service.Description;
				context.ServiceInstallTable.AddRow(row);

				MsiDataRow serviceControlRow = context.ServiceControlTable.CreateRow();
				string serviceControlKey = context.ServiceControlTableUCVG.GenerateUniqueFor(service.Name);
				serviceControlRow["ServiceControl"].Value = serviceControlKey;
				serviceControlRow["Name"].Value = service.Name;
				// Wait is 1 for every service, so the installer waits for each control event to
				// finish.
				const int serviceControlEventValue = (int) DefaultServiceControlEvent;
				serviceControlRow["Event"].Value = serviceControlEventValue;
				const int wait = 1;
				serviceControlRow["Wait"].Value = wait;
				serviceControlRow["Component_"].Value = serviceComponent;
				context.ServiceControlTable.AddRow(serviceControlRow);
			}
		}

		/// <summary>
		/// The interactive flag is combined with the process type by bitwise OR. Any service type
		/// other than own or shared process adds no process flag, so a non-interactive one yields
		/// None.
		/// </summary>
		private ServiceTypes GetServiceTypeMsiValue(Service service)
		{
			var serviceType = service.Msi.Interactive == true ? ServiceTypes.InteractiveProcess : ServiceTypes.None;
			if (service.Msi.ServiceType == MsiServiceType.OwnProcess)
			{
				serviceType |= ServiceTypes.OwnProcess;
			}
			else if (service.Msi.ServiceType == MsiServiceType.ShareProcess)
			{
				serviceType |= ServiceTypes.ShareProcess;
			}

			return serviceType;
		}
	}
}
