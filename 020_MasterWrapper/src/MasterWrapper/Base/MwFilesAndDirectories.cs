/*
 * Gives two candidate license file paths, each computed once per process: one beside the
 * application binaries and one in a SelraTix folder under the user's AppData.
 */
using System;
using System.IO;

namespace MasterWrapper.Base;

public class MwFilesAndDirectories
{
    private static readonly string BaseLicenseFilePathConst = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "license.lic");

    private static readonly string AppDataLicensePathConst = Path.Combine(Environment.ExpandEnvironmentVariables("%AppData%\\SelraTix"), "license.lic");

    public string BaseLicenseFilePath => BaseLicenseFilePathConst;

    public string AppDataLicensePath => AppDataLicensePathConst;
}
