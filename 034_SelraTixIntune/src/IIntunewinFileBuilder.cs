/*
 * Declares building an .intunewin package from a setup file, returning a string, with optional
 * progress and cancellation.
 */
using System.Threading;

namespace SelraTix.Intune
{
    public interface IIntunewinFileBuilder
    {
        string Build(string setupFilePath, IntuneProgressCallback intuneProgressCallback = null, CancellationToken cancellationToken = default);
    }
}
