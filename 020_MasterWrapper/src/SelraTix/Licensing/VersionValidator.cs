namespace SelraTix.Licensing
{
    /// <summary>
    /// LicenseService's name for the major-version check (MajorVersioValidator).
    /// </summary>
    public class VersionValidator : MajorVersioValidator
    {
    }
}
