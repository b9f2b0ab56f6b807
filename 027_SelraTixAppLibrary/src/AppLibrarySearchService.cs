/*
 * Builds an index from normalized application names to library articles once the library download
 * finishes, and answers name queries against it. The constructor starts the client's fetch and
 * attaches a continuation that fills the dictionary. Queries made before AppLibrary completes
 * therefore see an empty or partial index, and awaiting AppLibrary first ensures the index is
 * filled. Indexing and lookup both pass names through GetSearchableString, which strips version,
 * language, architecture and edition tokens and then all whitespace. Lookup then matches by
 * case-insensitive substring of the normalized key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace SelraTix.AppLibrary
{
    public class AppLibrarySearchService
    {
        /// <summary>
        /// Keys keep their case, so names that differ only in case get separate entries. Each list
        /// holds every article whose name normalized to that key, in load order.
        /// </summary>
        private readonly Dictionary<string, List<AppLibraryKnowledgeArticle>> _searchLibrary;
        /// <summary>
        /// Completes with the full article list, including articles without a name, only after the
        /// indexing loop has run.
        /// </summary>
        private readonly Task<IEnumerable<AppLibraryKnowledgeArticle>> _appLibrary;

        public AppLibrarySearchService(AppLibraryClient appLibraryClient)
        {
            _searchLibrary = new Dictionary<string, List<AppLibraryKnowledgeArticle>>();
            // ContinueWith runs even if the fetch faulted. In that case Result throws, this task
            // faults with it, and the index stays empty.
            _appLibrary = appLibraryClient.GetLibraryContents().ContinueWith(appLibrariesTask =>
            {
                foreach (var appLibraryArticle in appLibrariesTask.Result)
                {
                    // Articles without a name are left out of the index but are still returned
                    // through AppLibrary.
                    if (appLibraryArticle.Name != null)
                    {
                        var searchableString = GetSearchableString(appLibraryArticle.Name);
                        // A second article with the same normalized name joins the existing list
                        // rather than replacing it.
                        if (!_searchLibrary.ContainsKey(searchableString))
                        {
                            _searchLibrary.Add(searchableString, new List<AppLibraryKnowledgeArticle>());
                        }
                        _searchLibrary[searchableString].Add(appLibraryArticle);
                    }
                }
                return appLibrariesTask.Result;
            });
        }

        public Task<IEnumerable<AppLibraryKnowledgeArticle>> AppLibrary => _appLibrary;

        /// <summary>
        /// appName must not be null, since Regex.Replace throws on null input. An empty query
        /// normalizes to an empty string, which every key contains, so it returns all named
        /// articles.
        /// </summary>
        public List<AppLibraryKnowledgeArticle> GetMatchingArticles(string appName)
        {
            var searchableName = GetSearchableString(appName);
            // Every key is scanned, so cost grows with the number of distinct names. Both sides
            // are lowercased, so the case kept in keys doesn't matter; for example, the query
            // 'notepad' finds the key 'Notepad++'.
            var searchKeys = _searchLibrary.Keys.Where(key => key.ToLower().Contains(searchableName.ToLower())).ToList();
            var matchingArticles = new List<AppLibraryKnowledgeArticle>();
            foreach (var searchKey in searchKeys)
            {
                foreach (var appLibraryKnowledgeArticle in _searchLibrary[searchKey])
                {
                    matchingArticles.Add(appLibraryKnowledgeArticle);
                }
            }
            return matchingArticles;
        }

        /// <summary>
        /// Turns a product name into a key by running a fixed sequence of regex removals and then
        /// deleting all whitespace. Many patterns take the form '\s+TOKEN\s*$|\s+TOKEN\s+'. That
        /// form removes a token only when whitespace comes before it and whitespace or the end
        /// comes after it, and it puts one space back. As a result, a token at the very start
        /// survives, and the remaining words stay separated for later patterns. For example,
        /// 'Notepad++ 7.8.1 (x64)' loses '(x64)', then '7.8.1', and ends as 'Notepad++'.
        /// </summary>
        private static string GetSearchableString(string originalString)
        {
            // Patterns starting with (?i) ignore case throughout; patterns without it, such as the
            // CU and Cumulative Update ones below, are case-sensitive.
            originalString = Regex.Replace(originalString, @"(?i)\s+\(version.*UPD\d+\)\s*$|\s+\(version.*UPD\d+\)\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(version.*SP\d+\)\s*$|\s+\(version.*SP\d+\)\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*R[\d*\.*]*SP[\d*\.*]*(HF)*[\d*\.*]*\)*\s*$|\s+\(*R[\d*\.*]*SP[\d*\.*]*(HF)*[\d*\.*]*\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*SP\d+[\d*\.*]*\)*\s*$|\s+\(*SP\d+[\d*\.*]*\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*SP\s\d+[\d*\.*]*\)*\s*$|\s+\(*SP\s\d+[\d*\.*]*\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*Q[\d*\.*]*\)*\s*$|\s+\(*Q[\d*\.*]*\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*CS[\d*\.*]*\)*\s*$|\s+\(*CS[\d*\.*]*\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+ES\d\s*$|\s+ES\d\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*IR[\d*\.*]*\)*\s*$|\s+\(*IR[\d*\.*]*\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*RC1[\d*\.*]*\)*\s*$|\s+\(*RC1[\d*\.*]*\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*ST[\d*\.*]*\)*\s*$|\s+\(*RC1[\d*\.*]*\)*\s+", " ");
            // Repeats the earlier SP, R…SP, Q, CS, ES, IR, RC1 and ST removals. A match consumes
            // the space after its token, so a token directly behind it lacks its leading
            // whitespace and is skipped within the same call. For example, 'Foo SP1 SP2' becomes
            // 'Foo SP2' in the first pass and 'Foo' only here.
            originalString = Regex.Replace(originalString, @"(?i)\s+\(version.*SP\d+\)\s*$|\s+\(version.*SP\d+\)\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*R[\d*\.*]*SP[\d*\.*]*(HF)*[\d*\.*]*\)*\s*$|\s+\(*R[\d*\.*]*SP[\d*\.*]*(HF)*[\d*\.*]*\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*SP\d+[\d*\.*]*\)*\s*$|\s+\(*SP\d+[\d*\.*]*\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*SP\s\d+[\d*\.*]*\)*\s*$|\s+\(*SP\s\d+[\d*\.*]*\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*Q[\d*\.*]*\)*\s*$|\s+\(*Q[\d*\.*]*\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*CS[\d*\.*]*\)*\s*$|\s+\(*CS[\d*\.*]*\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+ES\d\s*$|\s+ES\d\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*IR[\d*\.*]*\)*\s*$|\s+\(*IR[\d*\.*]*\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*RC1[\d*\.*]*\)*\s*$|\s+\(*RC1[\d*\.*]*\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*ST[\d*\.*]*\)*\s*$|\s+\(*RC1[\d*\.*]*\)*\s+", " ");
            // Unlike its neighbours, this removes R01 anywhere, with no whitespace needed on
            // either side.
            originalString = Regex.Replace(originalString, @"(?i)R01\s*", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+CC\s*$|\s+CC\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*rel\.\s*\d+\)*\s*$|\s+\(*rel\.\s*\d+\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*patch\s*\d+\)*\s*$|\s+\(*patch\s*\d+\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*patch\s*\)*\s*$|\s+\(*patch\s*\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*EN\-*\s*US\)*\s*$|\s+\(*EN\-*\s*US\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*EN\)*\s*$|\s+\(*EN\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*DE\)*\s*$|\s+\(*DE\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*ML\)*\s*$|\s+\(*ML\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*RU\)*\s*$|\s+\(*RU\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*FI\)*\s*$|\s+\(*FI\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*DA\)*\s*$|\s+\(*DA\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*NO\)*\s*$|\s+\(*NO\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*SV\)*\s*$|\s+\(*SV\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*da-dk\)*\s*$|\s+\(*da-dk\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"\s+CU\s*$|\s+CU\s+", " ");
            originalString = Regex.Replace(originalString, @"\s+Cumulative\s+Update\s+\d+\s*$|\s+Cumulative\sUpdate\s+\d+\s+", " ");
            originalString = Regex.Replace(originalString, @"\s+Cumulative\s+Update\s*$|\s+Cumulative\s?Update\s+", " ");
            originalString = Regex.Replace(originalString, @"^Java\(TM\)\s+", "Java ");
            if (Regex.IsMatch(originalString, ".*Java.*", RegexOptions.IgnoreCase))
            {
                // For Java names, drops an 'N update M' pair: 'Java(TM) 8 Update 251', already
                // turned into 'Java 8 Update 251', becomes 'Java ' here.
                originalString = Regex.Replace(originalString, @"(?i)\s+\d+\s+update\s+\d+\s*", " ");
            }
            // Month names go only as whole words in exact case, because the helper needs
            // whitespace or the end after the optional closing bracket; 'Jan' therefore never eats
            // into 'January'.
            originalString = StringReplaceWithBrackets(originalString, "January", true);
            originalString = StringReplaceWithBrackets(originalString, "February", true);
            originalString = StringReplaceWithBrackets(originalString, "March", true);
            originalString = StringReplaceWithBrackets(originalString, "April", true);
            originalString = StringReplaceWithBrackets(originalString, "May", true);
            originalString = StringReplaceWithBrackets(originalString, "June", true);
            originalString = StringReplaceWithBrackets(originalString, "July", true);
            originalString = StringReplaceWithBrackets(originalString, "August", true);
            originalString = StringReplaceWithBrackets(originalString, "September", true);
            originalString = StringReplaceWithBrackets(originalString, "October", true);
            originalString = StringReplaceWithBrackets(originalString, "November", true);
            originalString = StringReplaceWithBrackets(originalString, "December", true);

            originalString = StringReplaceWithBrackets(originalString, "Jan", true);
            originalString = StringReplaceWithBrackets(originalString, "Feb", true);
            originalString = StringReplaceWithBrackets(originalString, "Mar", true);
            originalString = StringReplaceWithBrackets(originalString, "Apr", true);
            originalString = StringReplaceWithBrackets(originalString, "May", true);
            originalString = StringReplaceWithBrackets(originalString, "Jun", true);
            originalString = StringReplaceWithBrackets(originalString, "Jul", true);
            originalString = StringReplaceWithBrackets(originalString, "Aug", true);
            originalString = StringReplaceWithBrackets(originalString, "Sept", true);
            originalString = StringReplaceWithBrackets(originalString, "Oct", true);
            originalString = StringReplaceWithBrackets(originalString, "Nov", true);
            originalString = StringReplaceWithBrackets(originalString, "Dec", true);
            // SE is kept when 'Java' followed by whitespace appears, so 'Java SE Development Kit'
            // keeps its SE. The check ignores case, but the removal is case-sensitive.
            if (!Regex.IsMatch(originalString, "Java\\s+", RegexOptions.IgnoreCase))
            {
                originalString = Regex.Replace(originalString, @"\s+\(*SE\)*\s*$|\s+\(*SE\)*\s+", " ");
            }
            // Tokens go into the regex unescaped, so a token containing '.', '+' or '(' is read as
            // regex syntax. Calls without the true flag ignore case.
            originalString = StringReplaceWithBrackets(originalString, "DK");
            originalString = StringReplaceWithBrackets(originalString, "ENU");
            originalString = StringReplaceWithBrackets(originalString, "ALL", true);
            originalString = StringReplaceWithBrackets(originalString, "FIN", true);
            originalString = StringReplaceWithBrackets(originalString, "GER");
            originalString = StringReplaceWithBrackets(originalString, "SWE");
            originalString = StringReplaceWithBracketsOrNoBrackets(originalString, "en-GB");
            originalString = StringReplaceWithBrackets(originalString, "en-US");
            originalString = StringReplaceWithBrackets(originalString, "da-dk");
            originalString = StringReplaceWithBrackets(originalString, "fi-fi");
            originalString = StringReplaceWithBrackets(originalString, "ja-jp");
            originalString = StringReplaceWithBrackets(originalString, "nb-no");
            originalString = StringReplaceWithBrackets(originalString, "sv-se");
            originalString = StringReplaceWithBrackets(originalString, "zh-cn");
            originalString = StringReplaceWithBrackets(originalString, "zh-tw");
            originalString = StringReplaceWithBrackets(originalString, "ar-sa");
            originalString = StringReplaceWithBrackets(originalString, "English");
            originalString = StringReplaceWithBrackets(originalString, "German");
            originalString = StringReplaceWithBrackets(originalString, "Deutsch");
            originalString = StringReplaceWithBrackets(originalString, "Italian");
            originalString = StringReplaceWithBrackets(originalString, "Dutch");
            originalString = StringReplaceWithBrackets(originalString, "French");
            originalString = StringReplaceWithBrackets(originalString, "Francais");
            originalString = StringReplaceWithBrackets(originalString, "Finnish");
            originalString = StringReplaceWithBrackets(originalString, "Norwegian");
            originalString = StringReplaceWithBrackets(originalString, "Norwegian/norsk");
            originalString = StringReplaceWithBrackets(originalString, "Spanish");
            originalString = StringReplaceWithBrackets(originalString, "Spanish");
            originalString = StringReplaceWithBrackets(originalString, "Russian");
            originalString = StringReplaceWithBrackets(originalString, "Danish");
            originalString = StringReplaceWithBrackets(originalString, "Latvian");
            originalString = StringReplaceWithBrackets(originalString, "Swedish");
            originalString = StringReplaceWithBrackets(originalString, "Japanese");
            originalString = StringReplaceWithBrackets(originalString, "svenska");
            originalString = StringReplaceWithBrackets(originalString, "suomi");
            originalString = StringReplaceWithBrackets(originalString, "Chinese Simplified");
            originalString = StringReplaceWithBrackets(originalString, "Chinese");
            originalString = StringReplaceWithBrackets(originalString, "Norsk");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*MUI\)*\s*$|\s+\(*MUI\)*\s+", " ");
            // The lookbehind needs at least one character before 'Service Pack', so a name
            // beginning with it is left alone. The greedy '.*' removes everything up to the last
            // 'for'.
            originalString = Regex.Replace(originalString, @"(?i)(?<=.+)Service Pack.*for", " ");
            originalString = Regex.Replace(originalString, @"(?i)(?<=.+)Service Pack\s+\d+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+for\s+64\s+bits", " ");
            // 'x64 edition' runs before the bare 'x64' because the bare form would remove ' x64 '
            // and leave 'edition' behind.
            originalString = StringReplaceWithBracketsOrNoBrackets(originalString, "x64 edition");
            originalString = StringReplaceWithBracketsOrNoBrackets(originalString, "x64");
            originalString = StringReplaceWithBracketsOrNoBrackets(originalString, "x86");
            originalString = Regex.Replace(originalString, @"(?i)\(x86\)", " ");
            originalString = Regex.Replace(originalString, @"(?i)\(x64\)", " ");
            originalString = StringReplaceWithBracketsOrNoBrackets(originalString, "x32");
            originalString = StringReplaceWithBracketsOrNoBrackets(originalString, "64bit");
            originalString = StringReplaceWithBracketsOrNoBrackets(originalString, "32bit");
            originalString = StringReplaceWithBracketsOrNoBrackets(originalString, "win64");
            originalString = StringReplaceWithBracketsOrNoBrackets(originalString, "win32");
            originalString = StringReplaceWithBracketsOrNoBrackets(originalString, "MSI Wrapper");

            originalString = Regex.Replace(originalString, @"(?i)\s+\(*V[\d*\.*]*\s*\)*\s*$|\s+\(*V[\d*\.*]*\s*\)*\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*V[\d*\.*]*a\s*\)*\s*$|\s+\(*V[\d*\.*]*a\s*\)*\s+", " ");

            // \S takes any non-space separator, as in '64-bit'. Unbracketed forms run first, so
            // '(64-bit)' becomes '( )' and the bracketed patterns no longer match it; the
            // empty-bracket step below then clears it.
            originalString = Regex.Replace(originalString, @"(?i)64\Sbit", " ");
            originalString = Regex.Replace(originalString, @"(?i)\(64\Sbit\)", " ");
            originalString = Regex.Replace(originalString, @"(?i)32\Sbit", " ");
            originalString = Regex.Replace(originalString, @"(?i)\(32\Sbit\)", " ");
            originalString = Regex.Replace(originalString, @"(?i)64\sbit", " ");
            originalString = Regex.Replace(originalString, @"(?i)\(64\sbit\)", " ");
            originalString = Regex.Replace(originalString, @"(?i)32\sbit", " ");
            originalString = Regex.Replace(originalString, @"(?i)\(32\sbit\)", " ");
            // These steps remove version-like numbers: bracketed numbers, a lone hyphen, ranges
            // such as '1-2', fractions such as '1/2', 'Release' or 'version' before a dotted
            // number, bare dotted numbers, and dotted numbers ending in a letter such as '2.0b'.
            originalString = Regex.Replace(originalString, @"(?i)\(+\d+[\d+\.+]*\)+\s*$|\(+\d+[\d+\.+]*\)+\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\(+\d+[\d+\.+]*\)+\,\s*$|\s+\d+[\d+\.+]*\,\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+-$|\s+-\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\d+\-\d+\s*$|\s+\d+\-\d+\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\d+\/\d+\s*$|\s+\d+\/\d+\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+Release\s+\[?\(?\d+\.[\d+\.+]+\]?\)?\s*$|\s+Release\s+\[?\(?\d+\.[\d+\.+]+\]?\)?\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+(version)?\s+\[?\(?\d+\.[\d+\.+\-*]+\]?\)?\s*$|\s+(version)?\s+\[?\(?\d+\.[\d+\.+\-*]+\]?\)?\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\[?\(?\d+\.[\d+\.+\-*]+\]?\)?\s*$|\s+\[?\(?\d+\.[\d+\.+\-*]+\]?\)?\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\d+\.[\d+\.+]+\w\s*$|\s+\d+\.[\d+\.+]+\w\s+", " ");

            // && binds tighter than ||, so the number stripping below runs when the name matches
            // none of the four product patterns. It also runs when the name mentions SQL Server
            // Management Studio, even though that matches the SQL Server pattern too. These checks
            // are case-sensitive. In the excluded names, a bare number such as the 2015 in
            // 'Microsoft Visual C++ 2015 Redistributable' stays in the key.
            if (!Regex.IsMatch(originalString, @".*Visual.*C\+\+.*") &&
                !Regex.IsMatch(originalString, @".*SQL Server.*") &&
                !Regex.IsMatch(originalString, @"Microsoft System CLR Types.*") &&
                !Regex.IsMatch(originalString, @".*Primary Interop Assemblies.*") ||
                Regex.IsMatch(originalString, @".*SQL Server.*Management.*Studio.*"))
            {
                // Removes whole-word numbers, then numbers with an optional R prefix and one
                // trailing character, optionally in square brackets, then bracketed R numbers.
                originalString = Regex.Replace(originalString, @"(?i)\s+\d+[\d+\.+]*\s*$|\s+\d+[\d+\.+]*\s+", " ");
                originalString = Regex.Replace(originalString, @"(?i)\s+\[?R?\d+\w?\]?\s*$|\s+\[?R?\d+\w?\]?\s+", " ");
                originalString = Regex.Replace(originalString, @"(?i)\s+\(*R[\d*\.*]*\)*\s*$|\s+\(*R[\d*\.*]*\)*\s+", " ");
            }
            originalString = Regex.Replace(originalString, @"(?i)®", " ");
            // Earlier removals can leave '( )' or brackets padded with spaces; these steps clear
            // them so no stray brackets reach the key.
            originalString = Regex.Replace(originalString, @"(?i)\(\s*\)", " ");
            originalString = Regex.Replace(originalString, @"(?i)\(\s+", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\)", " ");
            // These words go only at the very end, each checked once, so 'Foo Update msi' loses
            // 'msi' but keeps 'Update'.
            originalString = Regex.Replace(originalString, @"(?i)\s+\(*update\)*\s*$", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+update\s*$", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+msi\s*$", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+Upgrade\s*$", " ");



            // The check is case-sensitive, and 'reader' matches those lowercase letters anywhere
            // in the name. XI runs before X because in the other order ' XI' would lose only its X
            // and leave an I. Each numeral needs whitespace before it but none after.
            if (Regex.IsMatch(originalString, @"\s*Acrobat\s*|\s*reader\s*"))
            {
                originalString = Regex.Replace(originalString, @"\s+IX\s*", " ");
                originalString = Regex.Replace(originalString, @"\s+XI\s*", " ");
                originalString = Regex.Replace(originalString, @"\s+X\s*", " ");
            }

            originalString = Regex.Replace(originalString, @"(?i)\s+\–\s*$", " ");
            originalString = Regex.Replace(originalString, @"(?i)\s+\-\s*$", " ");
            // Deleting all whitespace last lets names that differ only in spacing share a key, and
            // lets every earlier step use a single space as its replacement without affecting the
            // result.
            originalString = Regex.Replace(originalString, @"(?i)\s+", string.Empty);
            return originalString;
        }

        /// <summary>
        /// Removes the token when it stands as its own word, optionally in round brackets, with
        /// whitespace before it and whitespace or the end after it, and puts back one space.
        /// caseSensitive true omits the (?i) flag. Example: token 'English' turns 'Foo (English) 2'
        /// into 'Foo 2'.
        /// </summary>
        private static string StringReplaceWithBrackets(string originalString, string token, bool caseSensitive = false)
        {
            var caseOption = caseSensitive ? string.Empty : "(?i)";
            var pattern = string.Format("{0}\\s+\\(?{1}\\)?\\s*$|\\s+\\(?{1}\\)?\\s+", caseOption, token);
            return Regex.Replace(originalString, pattern, " ");
        }

        /// <summary>
        /// The first pass ignores case and needs whitespace only before the token, not after it, so
        /// a word that merely starts with the token is cut too: ' x64foo' becomes ' foo'. The
        /// second pass removes the token inside round brackets, with spaces allowed inside them.
        /// </summary>
        private static string StringReplaceWithBracketsOrNoBrackets(string originalString, string token)
        {
            originalString = Regex.Replace(originalString, string.Format("(?i)\\s+{0}\\s*", token), " ");
            return Regex.Replace(originalString, string.Format("(?i)\\s+\\(\\s*{0}\\s*\\)\\s*$|\\s+\\(\\s*{0}\\s*\\)\\s+", token), " ");
        }
    }
}
