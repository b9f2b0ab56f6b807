namespace SelraTix.Licensing
{
    /// <summary>
    /// Outcome of one validation: the licence (only when valid), the status, the message shown to the
    /// user and the key that was checked.
    /// </summary>
    public class LicenseValidationResult
    {
        public LicenseValidationResult(License? license, LicenseStatus status, string? validationMsg, string? licenseKey)
        {
            License = license;
            Status = status;
            ValidationMsg = validationMsg;
            LicenseKey = licenseKey;
        }

        public License? License { get; }
        public LicenseStatus Status { get; }
        public string? ValidationMsg { get; }
        public string? LicenseKey { get; }
    }
}
