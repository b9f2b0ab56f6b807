namespace SelraTix.Commons.Serializers
{
    /// <summary>
    /// Imported by AbstractConfig; the serializers themselves live in SelraTix.Commons.Config.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
