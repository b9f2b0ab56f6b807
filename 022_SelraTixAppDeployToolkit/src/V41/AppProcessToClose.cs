/*
 * Holds one process entry; UseShortFormat records whether it was a bare name string rather than a
 * hashtable.
 */
namespace SelraTix.AppDeployToolkit.V41
{
    public class AppProcessToClose
    {
        public string Name { get; init; } = null!;

        public string? Description { get; init; }

        public bool UseShortFormat { get; init; }
    }
}
