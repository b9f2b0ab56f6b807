/*
 * Binds the generic captured-tree visibility converter to directory nodes and file items.
 */
namespace BriroVex.Models
{
    public class CapturedDirectoryTreeVisibilityConverter : CapturedTreeVisibilityConverter<CapturedDirectory, CapturedFile>
    {
    }
}
