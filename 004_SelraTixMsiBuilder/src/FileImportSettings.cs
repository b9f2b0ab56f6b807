/*
 * Holds file import options as settable properties, four switches and one component name, with no
 * logic of its own.
 */
namespace SelraTix.Msi.Builder
{
    public class FileImportSettings
    {
        public bool HandleShortcuts { get; set; }
        public bool HandleIniFiles { get; set; }
        public bool HandlePerUserFiles { get; set; }
        public bool UpdateExistingFiles { get; set; }
        public string SingleComponent { get; set; }
    }
}
