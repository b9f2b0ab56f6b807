namespace SelraTix.Package
{
    /// <summary>
    /// Compression of the built package's content.
    /// </summary>
    public class CompressionLevel : EnumString
    {
        public CompressionLevel(string name)
            : base(name) { }

        public static readonly CompressionLevel None = new CompressionLevel("None");
        public static readonly CompressionLevel Min = new CompressionLevel("Min");
        public static readonly CompressionLevel Normal = new CompressionLevel("Normal");
        public static readonly CompressionLevel Max = new CompressionLevel("Max");
    }
}
