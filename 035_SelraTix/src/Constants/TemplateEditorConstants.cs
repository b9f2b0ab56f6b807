/*
 * Read-only lookup tables for a template editor. Three dictionaries map stored string codes to
 * display text, and two lists give fixed choices. Each of the five tables begins with an empty
 * entry, so an unset field still has a matching blank item. Keys are text, not numbers, so a
 * lookup must use the exact string form: "2" matches, while "02" or the int 2 do not. Each field
 * is filled once by its static initializer, and the wrapped inner collections are not kept
 * anywhere else, so the tables cannot change afterwards.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SelraTix.Constants
{
    /// <summary>
    /// Holds only static fields and has no instance members, so it is used only through the type
    /// name.
    /// </summary>
    internal class TemplateEditorConstants
    {
        /// <summary>
        /// Maps a security value to a label. Only the empty key, "0", "2" and "4" are present. Any
        /// other string, such as "1", is absent: indexing with it throws KeyNotFoundException,
        /// while TryGetValue returns false.
        /// </summary>
        public static readonly ReadOnlyDictionary<string, string> SecuritySummaryInfo = new ReadOnlyDictionary<string, string>(
            new Dictionary<string, string>
            {
                {string.Empty, string.Empty },
                {"0", "No restriction" },
                {"2", "Read-only recommended" },
                {"4", "Read-only enforced" },
            });

        /// <summary>
        /// Keys "0" through "5" cover three source kinds, each with a long and a short file-name
        /// form. Even keys are the long form and odd keys the short form, so "3" is compressed with
        /// short names. The empty key maps to an empty label. Any key outside these seven throws
        /// KeyNotFoundException when indexed.
        /// </summary>
        public static readonly ReadOnlyDictionary<string, string> ImageTypeSummaryInfo = new ReadOnlyDictionary<string, string>(
            new Dictionary<string, string>
            {
                {string.Empty, string.Empty },
                {"0", "Original source using long file names." },
                {"1", "Original source using short file names." },
                {"2", "Compressed source files using long file names." },
                {"3", "Compressed source files using short file names." },
                {"4", "Administrative image using long file names." },
                {"5", "Administrative image using short file names." },
            });

        public static readonly ReadOnlyDictionary<string, string> AvailableCodepages = new ReadOnlyDictionary<string, string>(
            new Dictionary<string, string>
            {
                { string.Empty, string.Empty },
                { "0", "0 - None" },
                { "37", "37 - IBM EBCDIC US-Canada" },
                { "437", "437 - OEM United States" },
                { "500", "500 - IBM EBCDIC International" },
                { "708", "708 - Arabic (ASMO 708)" },
                { "709", "709 - Arabic (ASMO-449+, BCON V4)" },
                { "710", "710 - Arabic - Transparent Arabic" },
                { "720", "720 - Arabic (Transparent ASMO); Arabic (DOS)" },
                { "737", "737 - OEM Greek (formerly 437G); Greek (DOS)" },
                { "775", "775 - OEM Baltic; Baltic (DOS)" },
                { "850", "850 - OEM Multilingual Latin 1; Western European (DOS)" },
                { "852", "852 - OEM Latin 2; Central European (DOS)" },
                { "855", "855 - OEM Cyrillic (primarily Russian)" },
                { "857", "857 - OEM Turkish; Turkish (DOS)" },
                { "858", "858 - OEM Multilingual Latin 1 + Euro symbol" },
                { "860", "860 - OEM Portuguese; Portuguese (DOS)" },
                { "861", "861 - OEM Icelandic; Icelandic (DOS)" },
                { "862", "862 - OEM Hebrew; Hebrew (DOS)" },
                { "863", "863 - OEM French Canadian; French Canadian (DOS)" },
                { "864", "864 - OEM Arabic; Arabic (864)" },
                { "865", "865 - OEM Nordic; Nordic (DOS)" },
                { "866", "866 - OEM Russian; Cyrillic (DOS)" },
                { "869", "869 - OEM Modern Greek; Greek, Modern (DOS)" },
                { "870", "870 - IBM EBCDIC Multilingual/ROECE (Latin 2); IBM EBCDIC Multilingual Latin 2" },
                { "874", "874 - ANSI/OEM Thai (ISO 8859-11); Thai (Windows)" },
                { "875", "875 - IBM EBCDIC Greek Modern" },
                { "932", "932 - ANSI/OEM Japanese; Japanese (Shift-JIS)" },
                { "936", "936 - ANSI/OEM Simplified Chinese (PRC, Singapore); Chinese Simplified (GB2312)" },
                { "949", "949 - ANSI/OEM Korean (Unified Hangul Code)" },
                { "950", "950 - ANSI/OEM Traditional Chinese (Taiwan; Hong Kong SAR, PRC); Chinese Traditional (Big5)" },
                { "1026", "1026 - IBM EBCDIC Turkish (Latin 5)" },
                { "1047", "1047 - IBM EBCDIC Latin 1/Open System" },
                { "1140", "1140 - IBM EBCDIC US-Canada (037 + Euro symbol); IBM EBCDIC (US-Canada-Euro)" },
                { "1141", "1141 - IBM EBCDIC Germany (20273 + Euro symbol); IBM EBCDIC (Germany-Euro)" },
                { "1142", "1142 - IBM EBCDIC Denmark-Norway (20277 + Euro symbol); IBM EBCDIC (Denmark-Norway-Euro)" },
                { "1143", "1143 - IBM EBCDIC Finland-Sweden (20278 + Euro symbol); IBM EBCDIC (Finland-Sweden-Euro)" },
                { "1144", "1144 - IBM EBCDIC Italy (20280 + Euro symbol); IBM EBCDIC (Italy-Euro)" },
                { "1145", "1145 - IBM EBCDIC Latin America-Spain (20284 + Euro symbol); IBM EBCDIC (Spain-Euro)" },
                { "1146", "1146 - IBM EBCDIC United Kingdom (20285 + Euro symbol); IBM EBCDIC (UK-Euro)" },
                { "1147", "1147 - IBM EBCDIC France (20297 + Euro symbol); IBM EBCDIC (France-Euro)" },
                { "1148", "1148 - IBM EBCDIC International (500 + Euro symbol); IBM EBCDIC (International-Euro)" },
                { "1149", "1149 - IBM EBCDIC Icelandic (20871 + Euro symbol); IBM EBCDIC (Icelandic-Euro)" },
                { "1200", "1200 - Unicode UTF-16, little endian byte order (BMP of ISO 10646); available only to managed applications" },
                { "1201", "1201 - Unicode UTF-16, big endian byte order; available only to managed applications" },
                { "1250", "1250 - ANSI Central European; Central European (Windows)" },
                { "1251", "1251 - ANSI Cyrillic; Cyrillic (Windows)" },
                { "1252", "1252 - ANSI Latin 1; Western European (Windows)" },
                { "1253", "1253 - ANSI Greek; Greek (Windows)" },
                { "1254", "1254 - ANSI Turkish; Turkish (Windows)" },
                { "1255", "1255 - ANSI Hebrew; Hebrew (Windows)" },
                { "1256", "1256 - ANSI Arabic; Arabic (Windows)" },
                { "1257", "1257 - ANSI Baltic; Baltic (Windows)" },
                { "1258", "1258 - ANSI/OEM Vietnamese; Vietnamese (Windows)" },
                { "1361", "1361 - Korean (Johab)" },
                { "10000", "10000 - MAC Roman; Western European (Mac)" },
                { "10001", "10001 - Japanese (Mac)" },
                { "10002", "10002 - MAC Traditional Chinese (Big5); Chinese Traditional (Mac)" },
                { "10003", "10003 - Korean (Mac)" },
                { "10004", "10004 - Arabic (Mac)" },
                { "10005", "10005 - Hebrew (Mac)" },
                { "10006", "10006 - Greek (Mac)" },
                { "10007", "10007 - Cyrillic (Mac)" },
                { "10008", "10008 - MAC Simplified Chinese (GB 2312); Chinese Simplified (Mac)" },
                { "10010", "10010 - Romanian (Mac)" },
                { "10017", "10017 - Ukrainian (Mac)" },
                { "10021", "10021 - Thai (Mac)" },
                { "10029", "10029 - MAC Latin 2; Central European (Mac)" },
                { "10079", "10079 - Icelandic (Mac)" },
                { "10081", "10081 - Turkish (Mac)" },
                { "10082", "10082 - Croatian (Mac)" },
                { "12000", "12000 - Unicode UTF-32, little endian byte order; available only to managed applications" },
                { "12001", "12001 - Unicode UTF-32, big endian byte order; available only to managed applications" },
                { "20000", "20000 - CNS Taiwan; Chinese Traditional (CNS)" },
                { "20001", "20001 - TCA Taiwan" },
                { "20002", "20002 - Eten Taiwan; Chinese Traditional (Eten)" },
                { "20003", "20003 - IBM5550 Taiwan" },
                { "20004", "20004 - TeleText Taiwan" },
                { "20005", "20005 - Wang Taiwan" },
                { "20105", "20105 - IA5 (IRV International Alphabet No. 5, 7-bit); Western European (IA5)" },
                { "20106", "20106 - IA5 German (7-bit)" },
                { "20107", "20107 - IA5 Swedish (7-bit)" },
                { "20108", "20108 - IA5 Norwegian (7-bit)" },
                { "20127", "20127 - US-ASCII (7-bit)" },
                { "20261", "20261 - T.61" },
                { "20269", "20269 - ISO 6937 Non-Spacing Accent" },
                { "20273", "20273 - IBM EBCDIC Germany" },
                { "20277", "20277 - IBM EBCDIC Denmark-Norway" },
                { "20278", "20278 - IBM EBCDIC Finland-Sweden" },
                { "20280", "20280 - IBM EBCDIC Italy" },
                { "20284", "20284 - IBM EBCDIC Latin America-Spain" },
                { "20285", "20285 - IBM EBCDIC United Kingdom" },
                { "20290", "20290 - IBM EBCDIC Japanese Katakana Extended" },
                { "20297", "20297 - IBM EBCDIC France" },
                { "20420", "20420 - IBM EBCDIC Arabic" },
                { "20423", "20423 - IBM EBCDIC Greek" },
                { "20424", "20424 - IBM EBCDIC Hebrew" },
                { "20833", "20833 - IBM EBCDIC Korean Extended" },
                { "20838", "20838 - IBM EBCDIC Thai" },
                { "20866", "20866 - Russian (KOI8-R); Cyrillic (KOI8-R)" },
                { "20871", "20871 - IBM EBCDIC Icelandic" },
                { "20880", "20880 - IBM EBCDIC Cyrillic Russian" },
                { "20905", "20905 - IBM EBCDIC Turkish" },
                { "20924", "20924 - IBM EBCDIC Latin 1/Open System (1047 + Euro symbol)" },
                { "20932", "20932 - Japanese (JIS 0208-1990 and 0212-1990)" },
                { "20936", "20936 - Simplified Chinese (GB2312); Chinese Simplified (GB2312-80)" },
                { "20949", "20949 - Korean Wansung" },
                { "21025", "21025 - IBM EBCDIC Cyrillic Serbian-Bulgarian" },
                { "21027", "21027 - (deprecated)" },
                { "21866", "21866 - Ukrainian (KOI8-U); Cyrillic (KOI8-U)" },
                { "28591", "28591 - ISO 8859-1 Latin 1; Western European (ISO)" },
                { "28592", "28592 - ISO 8859-2 Central European; Central European (ISO)" },
                { "28593", "28593 - ISO 8859-3 Latin 3" },
                { "28594", "28594 - ISO 8859-4 Baltic" },
                { "28595", "28595 - ISO 8859-5 Cyrillic" },
                { "28596", "28596 - ISO 8859-6 Arabic" },
                { "28597", "28597 - ISO 8859-7 Greek" },
                { "28598", "28598 - ISO 8859-8 Hebrew; Hebrew (ISO-Visual)" },
                { "28599", "28599 - ISO 8859-9 Turkish" },
                { "28603", "28603 - ISO 8859-13 Estonian" },
                { "28605", "28605 - ISO 8859-15 Latin 9" },
                { "29001", "29001 - Europa 3" },
                { "38598", "38598 - ISO 8859-8 Hebrew; Hebrew (ISO-Logical)" },
                { "50220", "50220 - ISO 2022 Japanese with no halfwidth Katakana; Japanese (JIS)" },
                { "50221", "50221 - ISO 2022 Japanese with halfwidth Katakana; Japanese (JIS-Allow 1 byte Kana)" },
                { "50222", "50222 - ISO 2022 Japanese JIS X 0201-1989; Japanese (JIS-Allow 1 byte Kana - SO/SI)" },
                { "50225", "50225 - ISO 2022 Korean" },
                { "50227", "50227 - ISO 2022 Simplified Chinese; Chinese Simplified (ISO 2022)" },
                { "50229", "50229 - ISO 2022 Traditional Chinese" },
                { "50930", "50930 - EBCDIC Japanese (Katakana) Extended" },
                { "50931", "50931 - EBCDIC US-Canada and Japanese" },
                { "50933", "50933 - EBCDIC Korean Extended and Korean" },
                { "50935", "50935 - EBCDIC Simplified Chinese Extended and Simplified Chinese" },
                { "50936", "50936 - EBCDIC Simplified Chinese" },
                { "50937", "50937 - EBCDIC US-Canada and Traditional Chinese" },
                { "50939", "50939 - EBCDIC Japanese (Latin) Extended and Japanese" },
                { "51932", "51932 - EUC Japanese" },
                { "51936", "51936 - EUC Simplified Chinese; Chinese Simplified (EUC)" },
                { "51949", "51949 - EUC Korean" },
                { "51950", "51950 - EUC Traditional Chinese" },
                { "52936", "52936 - HZ-GB2312 Simplified Chinese; Chinese Simplified (HZ)" },
                { "54936", "54936 - Windows XP and later:\u00A0GB18030 Simplified Chinese (4 byte); Chinese Simplified (GB18030)" },
                { "57002", "57002 - ISCII Devanagari" },
                { "57003", "57003 - ISCII Bangla" },
                { "57004", "57004 - ISCII Tamil" },
                { "57005", "57005 - ISCII Telugu" },
                { "57006", "57006 - ISCII Assamese" },
                { "57007", "57007 - ISCII Odia" },
                { "57008", "57008 - ISCII Kannada" },
                { "57009", "57009 - ISCII Malayalam" },
                { "57010", "57010 - ISCII Gujarati" },
                { "57011", "57011 - ISCII Punjabi" },
                { "65000", "65000 - Unicode (UTF-7)" },
                { "65001", "65001 - Unicode (UTF-8)" },
             });

        /// <summary>
        /// Ordered list of platform choices. ReadOnlyCollection keeps insertion order, so index 0
        /// is the blank choice and "Arm" is index 1. Contains uses default string equality, which
        /// is case-sensitive, so "intel" is not found while "Intel" is.
        /// </summary>
        public static readonly ReadOnlyCollection<string> PlatformSummaryInfo = new ReadOnlyCollection<string>(
            new Collection<string>
            {
                string.Empty,
                "Arm",
                "Intel",
                "Intel64",
                "x64",
            });

        /// <summary>
        /// Schema choices kept as text in ascending order behind a blank first entry. Because they
        /// are strings, numeric comparison needs parsing first, for example int.Parse("405") to get
        /// 405.
        /// </summary>
        public static readonly ReadOnlyCollection<string> SchemaSummaryInfo = new ReadOnlyCollection<string>(
            new Collection<string>
            {
                string.Empty,
                "200",
                "300",
                "301",
                "400",
                "405",
                "500",
            });
    }
}
