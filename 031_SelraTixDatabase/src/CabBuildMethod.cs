namespace SelraTix.Database
{
    /// <summary>
    /// Three cabinet build choices; Inside is 0, the value of an unset field.
    /// </summary>
    public enum CabBuildMethod
    {
        Inside,
        Outside,
        Noncompressed
    }
}
