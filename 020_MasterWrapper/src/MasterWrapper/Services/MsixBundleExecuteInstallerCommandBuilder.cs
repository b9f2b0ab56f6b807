/*
 * Produces PowerShell lines that provision an MSIX bundle for all users and remove it again.
 * Install needs only the file name. Uninstall opens the bundle as a zip and reads the package Name
 * from the Identity element of its bundle manifest. Repair yields null and the MainAction
 * overloads throw NotSupportedException, so only the path-based install and uninstall produce
 * commands.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using SelraTix.AppDeployToolkit;
using SelraTix.Blueprints.Api.Models;
using SelraTix.Commons;

namespace MasterWrapper.Services;

internal class MsixBundleExecuteInstallerCommandBuilder : IExecuteInstallerCommandBuilder
{
	public string BuildInstallCommand(string filePath, AdtVersion version)
	{
		return DoBuildInstallCommand(filePath, version);
	}

	public string BuildUninstallCommand(string filePath, AdtVersion version)
	{
		return DoBuildUninstallCommand(filePath, version);
	}

	public string BuildRepairCommand(string filePath, AdtVersion version)
	{
		return null;
	}

	public string BuildInstallCommand(MainAction action, AdtVersion version)
	{
		throw new NotSupportedException();
	}

	public string BuildUninstallCommand(MainAction action, AdtVersion version)
	{
		throw new NotSupportedException();
	}

	public string BuildRepairCommand(MainAction action, AdtVersion version)
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// Virtual, so a subclass can claim a different extension and reuse the same command building.
	/// </summary>
	public virtual string SupportedFileExtension()
	{
		return ".msixbundle";
	}

	public bool RequiresDatabase()
	{
		return false;
	}

	private static string DoBuildInstallCommand(string filePathArg, AdtVersion version)
	{
		// The name is escaped because it sits inside a double-quoted path, which must stay
		// double-quoted so the files-folder variable expands.
		var filename = EscapeDoubleQuoted(Path.GetFileName(filePathArg));
		if (version == AdtVersion.V4)
		{
			// V4 reads the files folder from the session object, and other versions from
			// $DirFiles.
			return "Add-AppxProvisionedPackage -Online -PackagePath \"$($adtSession.DirFiles)\\" + filename + "\" -SkipLicense";
		}
		return "Add-AppxProvisionedPackage -Online -PackagePath \"$DirFiles\\" + filename + "\" -SkipLicense";
	}

	private static string DoBuildUninstallCommand(string filePath, AdtVersion version)
	{
		var packageName = GetPackageName(filePath);
		// A bundle with no manifest, or one whose Identity has no Name, yields an empty command
		// instead of an exception.
		if (string.IsNullOrEmpty(packageName))
		{
			return string.Empty;
		}
		return "Get-AppxPackage \"" + EscapeDoubleQuoted(packageName) + "\" -AllUsers | ForEach-Object {Remove-AppxProvisionedPackage -PackageName $_.PackageFullName -AllUsers -online}";
	}

	/// <summary>
	/// Puts a backtick, PowerShell's escape character, before each backtick, $, straight double
	/// quote and typographic double quote. For example, a$b"c becomes a`$b`"c, and null stays null.
	/// </summary>
	private static string? EscapeDoubleQuoted(string? value)
	{
		if (value == null)
		{
			return null;
		}
		var builder = new StringBuilder(value.Length);
		foreach (var c in value)
		{
			if (c is '`' or '$' or '"' or '\u201C' or '\u201D' or '\u201E')
			{
				builder.Append('`');
			}
			builder.Append(c);
		}
		return builder.ToString();
	}

	private static string GetPackageName(string filePath)
	{
		using (var archive = ZipFile.OpenRead(filePath))
		{
			var manifest = archive.GetEntry(@"AppxMetadata\AppxBundleManifest.xml");
			if (manifest == null)
			{
				// Try forward slash path separator if backward slash path separator not found
				manifest = archive.GetEntry("AppxMetadata/AppxBundleManifest.xml");
			}
			if (manifest == null)
			{
				return null;
			}
			using var manifestStream = manifest.Open();
			var xDoc = XDocument.Load(manifestStream);
			// local-name() ignores XML namespaces, and // takes the first Identity element
			// anywhere in the manifest.
			var identity = xDoc.Root!.XPathSelectElement("//*[local-name()='Identity']");
			if (identity != null)
			{
				var name = identity.Attribute("Name")?.Value;
				if (name.IsNotEmpty())
				{
					return name;
				}
			}
		}
		return null;
	}
}
