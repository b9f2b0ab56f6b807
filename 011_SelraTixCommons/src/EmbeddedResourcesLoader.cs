/*
 * Reads manifest resources from an assembly by full name, as a stream or as a byte array; a
 * missing resource raises ArgumentNullException.
 */
using System;
using System.IO;
using System.Reflection;

namespace SelraTix.Commons;

public static class EmbeddedResourcesLoader
{
    /// <summary>
    /// The caller owns the returned stream and must dispose it.
    /// </summary>
    public static Stream GetResourceAsStream(Assembly assembly, string name)
    {
        var stream = assembly.GetManifestResourceStream(name);

        if (stream == null)
        {
            throw new ArgumentNullException(nameof(stream));
        }

        return stream;
    }

    public static byte[] GetResourceData(Assembly assembly, string name)
    {
        using var resourceReader = assembly.GetManifestResourceStream(name);
        if (resourceReader == null)
        {
            throw new ArgumentNullException("stream");
        }

        using var memoryStream = new MemoryStream();
        // The whole resource is copied into memory; both streams are disposed on return.
        resourceReader.CopyTo(memoryStream);

        return memoryStream.ToArray();
    }
}
