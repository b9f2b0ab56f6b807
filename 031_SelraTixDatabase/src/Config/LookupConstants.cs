/*
 * String keys for looking up the code page and language codes.
 */
namespace SelraTix.Database.Config
{
    public static class LookupConstants
    {
        public const string CodePage = "CodePage";
        public const string LanguageCodes = "LanguageCodes";
    }
}
