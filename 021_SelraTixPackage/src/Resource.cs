/*
 * Pairs a resource's source path with the bytes read from that file.
 */
namespace SelraTix.Package;

public class Resource
{
    public string SourcePath { get; set; } = null!;
    public byte[] Bytes { get; set; } = null!;
}
