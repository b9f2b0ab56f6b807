/*
 * Makes column values unique within an MSI table column that also fit the column's size. The
 * constructor reads every existing value, splitting each into a prefix and a trailing number and
 * remembering the highest number per prefix. GenerateUniqueFor cleans the requested text into a
 * key, adds the suffix, then continues numbering from the remembered value for that prefix and
 * shortens the key until it fits. Each returned key and its number are stored, so later calls on
 * the same instance move past it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using SelraTix.Commons;
using SelraTix.Database;

namespace SelraTix.Msi.Builder {
    public class UniqueColumnValueGenerator {
        /// <summary>
        /// Used with TrimEnd to strip trailing ASCII digits and leave the prefix.
        /// </summary>
        private static readonly char[] Digits = new[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
        private readonly string suffix;
        private readonly int maxLength;
        /// <summary>
        /// Every value read from the table or handed out, checked to reject a candidate that is
        /// taken.
        /// </summary>
        private readonly ISet<string> LoadedAndGenerated = new HashSet<string>();
        /// <summary>
        /// Maps each prefix to the highest trailing number seen for it.
        /// </summary>
        private readonly IDictionary<string, BigInteger> QuickSearchForNumber = new SafeKeyAccessDictionary<string, BigInteger>();

        public UniqueColumnValueGenerator(MsiDataTable table, string columnName, string suffix = null, bool caseInsensitive = false) {
            if (caseInsensitive) {
                LoadedAndGenerated = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                QuickSearchForNumber = new SafeKeyAccessDictionary<string, BigInteger>(StringComparer.OrdinalIgnoreCase);
            }

            this.suffix = suffix;
            if (!table.HasColumn(columnName)) {
                throw new ArgumentException("Table " + table.TableName + " does not have column with name" + columnName);
            }

            // The column's Size is the length limit every generated key is cut to.
            maxLength = table.GetColumn(columnName).Size;

            foreach (var row in table.Rows) {
                var columnValue = row[columnName].ValueAsString();
                // The suffix is stripped before reading digits, so "Prop3" with suffix ".x" stores
                // prefix "Prop" and number 3.
                var valueWithoutSuffix = suffix != null && columnValue.EndsWith(suffix) ? columnValue.Remove(columnValue.Length - suffix.Length) : columnValue;
                var number = GetLastNumeric(valueWithoutSuffix);
                var prefix = valueWithoutSuffix.TrimEnd(Digits);

                // Lifted comparison with a null number is false, so a value without digits records
                // 0 only when its prefix is new.
                if (!QuickSearchForNumber.ContainsKey(prefix) || QuickSearchForNumber[prefix] < number) {
                    QuickSearchForNumber[prefix] = number ?? 0;
                }

                LoadedAndGenerated.Add(columnValue);
            }
        }

        public string GenerateUniqueFor(string value) {
            var uniqueKey = FormatKey(value);

            if (suffix != null && !uniqueKey.EndsWith(suffix)) {
                uniqueKey += suffix;
            }

            // Declared outside the loop so the values from the final candidate are the ones
            // recorded.
            string prefix = null;
            BigInteger? lastNumber = null;
            BigInteger? cutNumber = null;
            // Holds the next candidate to check; each pass pops one and pushes at most one back.
            var queue = new Stack<string>();
            queue.Push(uniqueKey);
            while (queue.Any()) {
                uniqueKey = queue.Pop();
                var valueWithoutSuffix = suffix != null && uniqueKey.EndsWith(suffix) ? uniqueKey.Remove(uniqueKey.Length - suffix.Length) : uniqueKey;
                lastNumber = GetLastNumeric(valueWithoutSuffix);
                prefix = valueWithoutSuffix.TrimEnd(Digits);
            
                // A known prefix continues from its recorded number, e.g. "Prop" with 3 recorded
                // gives "Prop4"; once the number was cut to fit, it continues from the cut one.
                if (QuickSearchForNumber.ContainsKey(prefix)) {
                    lastNumber = cutNumber ?? QuickSearchForNumber[prefix];
                    lastNumber = lastNumber == null ? null : lastNumber + 1;
                    // After a cut, counting continues from the cut number instead of from the
                    // stored one.
                    if (cutNumber != null) cutNumber = lastNumber;
                    uniqueKey = prefix + lastNumber + suffix;
                }

                if (uniqueKey.Length > maxLength) {
                    var exceedingCharacters = uniqueKey.Length - maxLength;
                    // Trimming the prefix is preferred, so "LongName12" over a limit of 9 becomes
                    // "LongNam12".
                    if (prefix.Length > exceedingCharacters) {
                        prefix = prefix.Remove(prefix.Length - exceedingCharacters);
                        uniqueKey = lastNumber != null ? prefix + lastNumber + suffix : prefix + suffix;
                    }
                    else {
                        // Only when the prefix is too short is the number cut, dropping its last
                        // digits: 1234 short by two becomes 12.
                        var lastNumberTextVersion = lastNumber.ToString();
                        lastNumberTextVersion = lastNumberTextVersion.ToString().Remove(lastNumberTextVersion.Length - exceedingCharacters);
                        lastNumber = BigInteger.Parse(lastNumberTextVersion);
                        // One below the cut number, so the next pass adds one and first tries the
                        // cut number itself: "A1234" over a limit of 3 gives "A12", and a known
                        // "A" tries 12, then 13.
                        cutNumber = lastNumber - 1;
                        uniqueKey = prefix + lastNumber + suffix;
                    }

                    // The shortened key is checked again on the next pass.
                    queue.Push(uniqueKey);
                }
                else if (LoadedAndGenerated.Contains(uniqueKey)) {
                    queue.Push(uniqueKey);
                }
            }

            // The highest number is recorded so the next call for this prefix starts above it.
            if (!QuickSearchForNumber.ContainsKey(prefix) || QuickSearchForNumber[prefix] < lastNumber) {
                QuickSearchForNumber[prefix] = lastNumber ?? 0;
            }

            LoadedAndGenerated.Add(uniqueKey);
            return uniqueKey;
        }

        private string FormatKey(string key) {
            var formattedValue = key.Replace(" ", "_");
            formattedValue = formattedValue.RemoveWhitespace();
            // Each UTF-16 char turns into two chars, one per byte; zero bytes and bytes above 127
            // (read as '?') are then dropped by the filter below.
            formattedValue = System.Text.Encoding.ASCII.GetString(System.Text.Encoding.Unicode.GetBytes(formattedValue));
            formattedValue = new string(formattedValue.Where(c => Char.IsLetterOrDigit(c) || c == '.' || c == '_').ToArray());
            // A key starting with a digit gets a leading underscore: "1abc" becomes "_1abc".
            if (formattedValue.IsNotEmpty() && char.IsNumber(formattedValue[0])) {
                formattedValue = "_" + formattedValue;
            }

            // A leading dot is swapped for an underscore: ".net" becomes "_net".
            if (formattedValue.StartsWith(".")) {
                formattedValue = "_" + formattedValue.Substring(1);
            }

            return formattedValue;
        }

        private static BigInteger? GetLastNumeric(string text) {
            // Digits are pushed from the end backwards, so the stack's array lists them in reading
            // order: "Ab12" pushes '2' then '1' and parses "12".
            var lastNumericSequence = new Stack<char>();
            for (var i = text.Length - 1; i >= 0; i--) {
                if (!char.IsNumber(text[i])) break;
                lastNumericSequence.Push(text[i]);
            }

            if (lastNumericSequence.Any()) {
                return BigInteger.Parse(new string(lastNumericSequence.ToArray()));
            }

            // No trailing digits, e.g. "Prop", gives null.
            return null;
        }
    }
}
