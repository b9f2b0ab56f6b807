/*
 * Computes two license.lic paths once, when the type loads: one in the application base directory
 * and one in the expanded %AppData%\SelraTix folder.
 */
using System;
using IO = System.IO;

namespace SelraTix
{
	public static class MpFilesAndDirectories
	{
		#region License
		public static readonly string BaseLicenseFilePath = IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "license.lic");

		public static readonly string AppDataLicensePath = IO.Path.Combine(Environment.ExpandEnvironmentVariables(@"%AppData%\SelraTix"), "license.lic");
		#endregion License
	}
}
