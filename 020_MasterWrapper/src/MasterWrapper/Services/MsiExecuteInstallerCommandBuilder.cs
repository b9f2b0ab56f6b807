/*
 * Builds PowerShell deployment-toolkit lines that install, uninstall or repair Windows Installer
 * packages. Calls that take a bare file path read ProductCode, ProductName and ProductVersion from
 * the Property table of the database returned by MsiDatabaseManager, so that database must be
 * loaded first, as RequiresDatabase reports. Calls that take a MainAction use the action's own
 * file name, product details and extra arguments instead. Every call ends in DoBuildCommand, which
 * chooses the toolkit syntax by AdtVersion.
 */
using System;
using System.IO;
using MasterWrapper.UI.Helpers;
using SelraTix.AppDeployToolkit;
using SelraTix.Blueprints.Api.Models;
using SelraTix.Database;

namespace MasterWrapper.Services;

internal class MsiExecuteInstallerCommandBuilder : IExecuteInstallerCommandBuilder
{
	public string BuildInstallCommand(string filePath, AdtVersion version)
	{
		// Only the file name is passed on, and any folder in filePath is dropped.
		return DoBuildCommand("Install", "FilePath", Path.GetFileName(filePath), version);
	}

	public string BuildUninstallCommand(string filePath, AdtVersion version)
	{
		// The values come from the shared database, not from filePath. If there is no Property
		// table, all three stay null and the uninstall line gets -ProductCode ''.
		var productProperties = MsiDatabaseManager.GetDatabase().FindTable("Property");
		var productCode = productProperties?.FindRows().Where("Property", "ProductCode").GetSingleResult()?["Value"].ValueAsString().Trim();
		var productName = productProperties?.FindRows().Where("Property", "ProductName").GetSingleResult()?["Value"].ValueAsString().Trim();
		var productVersion = productProperties?.FindRows().Where("Property", "ProductVersion").GetSingleResult()?["Value"].ValueAsString().Trim();
		var fileName = Path.GetFileName(filePath);
		// The first output line is a '#' comment, for example "#app.msi; ProductName: App;
		// ProductVersion: 1.0".
		var comment = $"#{fileName}; ProductName: {productName}; ProductVersion: {productVersion}";
		var command = DoBuildCommand("Uninstall", "ProductCode", productCode, version);
		return comment + Environment.NewLine + command;
	}

	public string BuildRepairCommand(string filePath, AdtVersion version)
	{
		var productProperties = MsiDatabaseManager.GetDatabase().FindTable("Property");
		var productCode = productProperties?.FindRows().Where("Property", "ProductCode").GetSingleResult()?["Value"].ValueAsString().Trim();
		var productName = productProperties?.FindRows().Where("Property", "ProductName").GetSingleResult()?["Value"].ValueAsString().Trim();
		var productVersion = productProperties?.FindRows().Where("Property", "ProductVersion").GetSingleResult()?["Value"].ValueAsString().Trim();
		var fileName = Path.GetFileName(filePath);
		var comment = $"#{fileName}; ProductName: {productName}; ProductVersion: {productVersion}";
		var command = DoBuildCommand("Repair", "ProductCode", productCode, version);
		return comment + Environment.NewLine + command;
	}

	public string BuildInstallCommand(MainAction action, AdtVersion version)
	{
		return DoBuildCommand("Install", "FilePath", Path.GetFileName(action.FileName), version, action.Arguments);
	}

	public string BuildUninstallCommand(MainAction action, AdtVersion version)
	{
		// Unlike the database-based overloads, blank product details are left out of the comment
		// instead of being printed empty.
		var comment = "#" + action.FileName;
		if (!string.IsNullOrWhiteSpace(action.ProductName))
		{
			comment += "; ProductName: " + action.ProductName;
		}
		if (!string.IsNullOrWhiteSpace(action.ProductVersion))
		{
			comment += "; ProductVersion: " + action.ProductVersion;
		}
		var command = DoBuildCommand("Uninstall", "FilePath", Path.GetFileName(action.FileName), version, action.Arguments);
		return comment + Environment.NewLine + command;
	}

	public string BuildRepairCommand(MainAction action, AdtVersion version)
	{
		var comment = "#" + action.FileName;
		if (!string.IsNullOrWhiteSpace(action.ProductName))
		{
			comment += "; ProductName: " + action.ProductName;
		}
		if (!string.IsNullOrWhiteSpace(action.ProductVersion))
		{
			comment += "; ProductVersion: " + action.ProductVersion;
		}
		var command = DoBuildCommand("Repair", "FilePath", Path.GetFileName(action.FileName), version, action.Arguments);
		return comment + Environment.NewLine + command;
	}

	public string SupportedFileExtension()
	{
		return ".msi";
	}

	public bool RequiresDatabase()
	{
		return true;
	}

	/// <summary>
	/// Builds one toolkit command. V4 gets Start-ADTMsiProcess with the caller's argument name, and
	/// other versions get Execute-MSI. The file or product value sits in single quotes with each '
	/// doubled, which is how PowerShell escapes a single quote inside single quotes.
	/// </summary>
	private static string DoBuildCommand(string action, string filePathArgName, string? filePathArg, AdtVersion version, string? arguments = null)
	{
		arguments = arguments.EscapeString("\"").ReplacePathVariables();
		// The arguments are wrapped in double quotes when they contain $ or a double quote, so
		// PowerShell expands them. Otherwise single quotes keep them literal, so /qn REBOOT=0 ends
		// up in single quotes.
		var quote = arguments != null && (arguments.Contains('$') || arguments.Contains('"')) ? "\"" : "'";
		// Null, empty or whitespace arguments add no extra switch.
		var addArguments = !string.IsNullOrWhiteSpace(arguments);
		var escapedFilePathArg = filePathArg?.Replace("'", "''");
		// Any version other than V4 gets the Execute-MSI form, which always uses -Path whatever
		// argument name the caller passed.
		if (version == AdtVersion.V4)
		{
			string cmd = $"Start-ADTMsiProcess -Action '{action}' -{filePathArgName} '{escapedFilePathArg}'";
			if (addArguments)
			{
				cmd += " -AdditionalArgumentList " + arguments.EncloseString(quote);
			}
			return cmd;
		}
		else
		{
			string cmd = $"Execute-MSI -Action '{action}' -Path '{escapedFilePathArg}'";
			if (addArguments)
			{
				cmd += " -AddParameters " + arguments.EncloseString(quote);
			}
			return cmd;
		}
	}
}
