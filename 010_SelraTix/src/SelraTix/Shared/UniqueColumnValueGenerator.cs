/*
 * Produces column values that differ from every existing value and every earlier result while
 * fitting the column's size. The constructor records each existing value and, for each prefix (the
 * value without its suffix and trailing digits), the highest trailing number. GenerateUniqueFor
 * cleans the input, adds the suffix, and for a known prefix uses the highest number plus one. When
 * the value is too long it shortens the prefix or the number, and it repeats until the value is
 * free, then records it so later calls continue from there.
 */
using SelraTix.Commons;
using SelraTix.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text;

namespace SelraTix.Shared {
    public class UniqueColumnValueGenerator {
        private static readonly char[] Digits = new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

        private readonly ISet<string> LoadedAndGenerated = new HashSet<string>();
        /// <summary>
        /// Maps each prefix to the highest trailing number seen; values without a number count as
        /// 0.
        /// </summary>
        private readonly IDictionary<string, BigInteger> QuickSearchForNumber = new SafeKeyAccessDictionary<string, BigInteger>();

        private readonly string suffix;
        private readonly int maxLength;

        public UniqueColumnValueGenerator(MsiDataTable table, string columnName, string suffix = null,
            bool caseInsensetive = false) {

            // Both collections are replaced so that lookups and uniqueness checks ignore case.
            if (caseInsensetive) {
                LoadedAndGenerated = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                QuickSearchForNumber = new SafeKeyAccessDictionary<string, BigInteger>(StringComparer.OrdinalIgnoreCase);
            }

            this.suffix = suffix;

            if (!table.HasColumn(columnName)) {
                throw new ArgumentException("Table " + table.TableName + " does not have column with name" + columnName);
            }

            this.maxLength = table.GetColumn(columnName).Size;

            foreach (var row in table.Rows) {
                var columnValue = row[columnName].ValueAsString();

                // For example, suffix ".ico" and value "Icon12.ico" give "Icon12", number 12 and
                // prefix "Icon". "Icon.ico" gives no number and is stored as 0 only when "Icon" is
                // new.
                var valueWithoutSuffix = suffix.IsNotEmpty() && columnValue.EndsWith(suffix) ? columnValue.Remove(columnValue.Length - suffix.Length) : columnValue;

                var lastNumber = GetLastNumeric(valueWithoutSuffix);

                var prefix = valueWithoutSuffix.TrimEnd(Digits);

                // A null number compares as false here, so it never changes an existing entry.
                if (!QuickSearchForNumber.ContainsKey(prefix) || QuickSearchForNumber[prefix] < lastNumber) {
                    QuickSearchForNumber[prefix] = lastNumber ?? 0;
                }

                LoadedAndGenerated.Add(columnValue);
            }
        }

        public string GenerateUniqueFor(string value) {
            var baseValue = FormatKey(value);

            if (suffix.IsNotEmpty() && !baseValue.EndsWith(suffix)) {
                baseValue += suffix;
            }

            string prefix = null;
            BigInteger? uniqueNumber = null;

            var generationQueue = new Stack<string>();
            generationQueue.Push(baseValue);

            while (generationQueue.Any()) {
                baseValue = generationQueue.Pop();

                // remove suffix
                var valueWithoutSuffix = suffix.IsNotEmpty() && baseValue.EndsWith(suffix) ? baseValue.Remove(baseValue.Length - suffix.Length) : baseValue;

                // For example, with "Icon" known up to 12 and suffix ".ico", input "Icon" becomes
                // "Icon.ico" and then "Icon13.ico". An unknown prefix such as "Logo" keeps
                // "Logo.ico" as it is.
                uniqueNumber = GetLastNumeric(valueWithoutSuffix);
                prefix = valueWithoutSuffix.TrimEnd(Digits);

                if (QuickSearchForNumber.ContainsKey(prefix)) {
                    uniqueNumber = QuickSearchForNumber[prefix];

                    uniqueNumber = uniqueNumber == null ? null : uniqueNumber + 1;

                    baseValue = prefix + uniqueNumber + suffix;
                }

                // For example, with column size 8 and value "Product13.ico", five characters are
                // cut from the prefix, giving "Pr13.ico", which goes back on the stack to be
                // checked again.
                if (baseValue.Length > maxLength) {
                    var numberOfCharsToRemove = baseValue.Length - maxLength;
                    if (prefix.Length > numberOfCharsToRemove) {
                        prefix = prefix.Remove(prefix.Length - numberOfCharsToRemove);

                        baseValue = uniqueNumber.HasValue
                            ? prefix + uniqueNumber + suffix
                            : prefix + suffix;
                    }
                    else {
                        // Reached when the prefix is too short to absorb the excess length.
                        var numberStr = uniqueNumber.ToString();
                        var maxDigits = numberStr.Length - numberOfCharsToRemove;
                        // Drops digits from the end of the number, so 1234 shortened by two
                        // becomes 12. From there the number is raised until a free value of that
                        // length is found.
                        numberStr = numberStr.ToString().Remove(maxDigits);

                        uniqueNumber = BigInteger.Parse(numberStr);

                        baseValue = prefix + uniqueNumber + suffix;

                        while (LoadedAndGenerated.Contains(baseValue)) {
                            uniqueNumber++;
                            // Throws once raising the number would need more digits than are left.
                            if (uniqueNumber.ToString().Length > maxDigits) {
                                throw new InvalidOperationException("No free value fits the column size for " + prefix);
                            }
                            baseValue = prefix + uniqueNumber + suffix;
                        }
                        // The stack is empty here, so the loop ends with the value just found.
                        continue;
                    }

                    generationQueue.Push(baseValue);
                }
                else if (LoadedAndGenerated.Contains(baseValue)) {
                    // A value that fits but is already taken is pushed back and processed again.
                    generationQueue.Push(baseValue);
                }
            }

            // After "Icon13.ico", the next call for "Icon" starts from 13 and yields "Icon14.ico".
            if (!QuickSearchForNumber.ContainsKey(prefix) || QuickSearchForNumber[prefix] < uniqueNumber) {
                QuickSearchForNumber[prefix] = uniqueNumber ?? 0;
            }

            LoadedAndGenerated.Add(baseValue);

            return baseValue;
        }

        /// <summary>
        /// For example, "My App" becomes "My_App". Encoding to UTF-16 and decoding as ASCII turns
        /// each ASCII character into itself followed by a zero character, and each other byte into
        /// '?'. The filter then drops both, so "café" becomes "caf". A leading digit gets '_' in
        /// front ("7zip" → "_7zip"), and a leading dot becomes '_' (".cfg" → "_cfg").
        /// </summary>
        private string FormatKey(string key) {

            var newKey = key.Replace(" ", "_");
            newKey = newKey.RemoveWhitespace();

            newKey = Encoding.ASCII.GetString(Encoding.Unicode.GetBytes(newKey));

            newKey = new string(newKey.Where(c => char.IsLetterOrDigit(c) || c == '.' || c == '_').ToArray()); // remove any weird symbols

            if (newKey.IsNotEmpty() && char.IsNumber(newKey[0])) {
                newKey = "_" + newKey;
            }

            if (newKey.StartsWith(".")) {
                newKey = "_" + newKey.Substring(1);
            }

            return newKey;
        }

        /// <summary>
        /// Parses the trailing run of digits; for example, "Icon012" gives 12. With no trailing
        /// digit it returns null.
        /// </summary>
        private static BigInteger? GetLastNumeric(string text) {

            var stack = new Stack<char>();

            for (int i = text.Length - 1; i >= 0; i--) {
                if (!char.IsNumber(text[i])) {
                    break;
                }

                stack.Push(text[i]);
            }

            if (stack.Any()) {
                return BigInteger.Parse(new string(stack.ToArray()));
            }

            return null;
        }
    }
}
