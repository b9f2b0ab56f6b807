namespace SelraTix.WPF.Commons.Controls
{
    /// <summary>
    /// 035's AddTemplate*ViewModel files import this namespace but use no type from it; this marker
    /// only makes the namespace exist.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
