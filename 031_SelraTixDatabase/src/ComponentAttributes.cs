namespace SelraTix.Database
{
    /// <summary>
    /// The Component Attributes bits that the registry import of 010 sets, under its names.
    /// </summary>
    public enum ComponentAttributes
    {
        ComponentRegistryKeyPath = MsiComponentAttributesFlags.msidbComponentAttributesRegistryKeyPath,
        Component_64bit = MsiComponentAttributesFlags.msidbComponentAttributes64bit
    }
}
