namespace SelraTix.Database
{
    /// <summary>
    /// AsIs is 0, so it is the value of an unset field.
    /// </summary>
    public enum KeyGenerationMode
    {
        AsIs,
        Unique,
        UniqueNoFormatting
    }
}
