/*
 * Reads and writes PackageInfo as JSON through the PackageInfoSerializerContext type info.
 * Serialize creates the file or overwrites an existing one. Deserialize returns null when the JSON
 * is the literal null.
 */
using System.IO;

namespace SelraTix.AppDeployToolkit;

/// <summary>
/// The PackageInfo serializer.
/// </summary>
public static class PackageInfoSerializer
{
    public static void Serialize(string path, PackageInfo packageInfo)
    {
        using var fs = File.Create(path);
        System.Text.Json.JsonSerializer.Serialize(fs, packageInfo, PackageInfoSerializerContext.Default.PackageInfo);
    }

    public static PackageInfo? Deserialize(string path)
    {
        using var fs = File.OpenRead(path);
        return Deserialize(fs);
    }

    public static PackageInfo? Deserialize(Stream stream)
    {
        return System.Text.Json.JsonSerializer.Deserialize(stream, PackageInfoSerializerContext.Default.PackageInfo);
    }
}
