/*
 * Base for logo sources: it keeps the object the logo came from and exposes the logo's image
 * bytes.
 */
namespace SelraTix.Toolbox.UI
{
    internal abstract class LogoSource
    {
        protected LogoSource(object source)
        {
            Source = source;
        }

        public object Source { get; }

        public abstract byte[] Data { get; }
    }
}
