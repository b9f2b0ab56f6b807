/*
 * Binds the generic captured-tree visibility converter to registry nodes and registry value items.
 */
namespace BriroVex.Models
{
    public class CapturedRegistryTreeVisibilityConverter : CapturedTreeVisibilityConverter<CapturedRegistry, CapturedRegistryValue>
    {
    }
}
