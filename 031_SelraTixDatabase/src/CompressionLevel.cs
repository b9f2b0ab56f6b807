namespace SelraTix.Database
{
    /// <summary>
    /// Values are sparse (0, 1, 6, 10), so casting any other int gives an unnamed level.
    /// </summary>
    public enum CompressionLevel
    {
        None = 0, // none.
        Min = 1, // minimal compression.
        Normal = 6, // some compression.
        Max = 10, // maximum compression.
    }
}
