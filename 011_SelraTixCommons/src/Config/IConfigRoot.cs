namespace SelraTix.Commons.Config
{
    /// <summary>
    /// Marks the root model of a config document, as read and written by the config serializers.
    /// </summary>
    public interface IConfigRoot
    {
    }
}
