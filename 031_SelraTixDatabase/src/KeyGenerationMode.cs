namespace SelraTix.Database
{
    /// <summary>
    /// AsIs is 0, so it is the value of an unset field.
    /// </summary>
    public enum KeyGenerationMode
    {
        AsIs,
        Unique,
        UniqueNoFormatting,

        // The editor (035) names the same modes differently: GenerateNew and AddUniqueSuffix
        // format the key and make it unique; the others keep a free key and only make a taken
        // one unique.
        GenerateNew = Unique,
        AddUniqueSuffix = Unique,
        Increment = UniqueNoFormatting,
        BinaryBits = UniqueNoFormatting,
        OnlyAppendIfExists = UniqueNoFormatting,
        OnlyAppendIfPkHasMultipleColumns = UniqueNoFormatting
    }
}
