/*
 * Paths to open, plus a flag set once a usable set was found.
 */
namespace MasterWrapper.Services;

public class OpenDatabaseFiles
{
    public string MsiPath { get; set; }
    public string MstPath { get; set; }

    public bool CollectionCompleted { get; set; }
}
