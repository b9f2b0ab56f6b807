/*
 * Holds the product name and version, and works out a three-part display string once, at
 * construction.
 */
using System;

namespace MasterWrapper.Base;

public class MwAppInfo
{
    public MwAppInfo(string productName, Version version)
    {
        ProductName = productName;
        Version = version;

        VersionDisplay = $"{version.Major}.{version.Minor}.{version.Build}";
    }

    public string ProductName { get; }

    public Version Version { get; }

    public string VersionDisplay { get; }
}
