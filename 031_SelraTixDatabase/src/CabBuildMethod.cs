namespace SelraTix.Database
{
    /// <summary>
    /// Three cabinet build choices; Inside is 0, the value of an unset field.
    /// </summary>
    public enum CabBuildMethod
    {
        Inside,
        Outside,
        Noncompressed,

        /// <summary>
        /// Files laid out flat beside the package, one external file each.
        /// </summary>
        PerMsi,

        // The builders (004, 010) name the same methods differently.
        Embedded = Inside,
        Internal = Inside,
        Public = Outside,
        External = Outside,
        Private = Noncompressed,
        Uncompressed = Noncompressed,
        NonCompressed = Noncompressed,
        CreateSeparateExternalFiles = PerMsi
    }
}
