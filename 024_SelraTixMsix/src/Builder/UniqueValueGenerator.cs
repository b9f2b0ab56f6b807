/*
 * Produces names that do not collide with a given set, by appending or raising a trailing number
 * before an optional fixed suffix and shortening the result to a maximum length. The constructor
 * records every existing value and, per stem (the value without suffix and trailing digits), the
 * highest trailing number seen. GenerateUniqueFor reads and advances that per-stem counter, then
 * records its result, so later calls on one instance depend on earlier ones. The signing
 * preference enum read by SignPackageOperation is declared here too.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Collections.Generic;
using SelraTix.Commons;

namespace SelraTix.Msix.Builder
{
    /// <summary>
    /// With None, SignPackageOperation leaves the package unsigned; SelfSigned and PFX both lead to
    /// signing.
    /// </summary>
    public enum MsixSigningPreference
    {
        None = 0,
        SelfSigned,
        PFX
    }
    public class UniqueValueGenerator
    {
        private static readonly char[] Digits = new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

        private readonly string _suffix;
        private readonly int _maxLength;
        private readonly ISet<string> _loadedAndGenerated = new HashSet<string>();
        /// <summary>
        /// Highest trailing number recorded per stem, with 0 for a stem seen without digits;
        /// GenerateUniqueFor hands out the stored value and increments it, so entries only grow.
        /// </summary>
        private readonly IDictionary<string, BigInteger> _quickSearchForNumber = new SafeKeyAccessDictionary<string, BigInteger>();

        public UniqueValueGenerator(IEnumerable<string> existingValues, int maxLength, string suffix = null, bool caseInsensetive = false)
        {
            // Both collections are replaced rather than wrapped, so values and stems compare
            // ignoring case when requested.
            if (caseInsensetive)
            {
                _loadedAndGenerated = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                _quickSearchForNumber = new SafeKeyAccessDictionary<string, BigInteger>(StringComparer.OrdinalIgnoreCase); ;
            }

            _suffix = suffix;
            _maxLength = maxLength;
            foreach (var existingValue in existingValues)
            {
                var effectiveValue = TrimSuffix(existingValue);
                var lastNumeric = GetLastNumeric(effectiveValue);
                var lastInteger = effectiveValue.TrimEnd(Digits);
                if (!_quickSearchForNumber.ContainsKey(lastInteger) || _quickSearchForNumber[lastInteger] < lastNumeric)
                    _quickSearchForNumber[lastInteger] = lastNumeric.GetValueOrDefault();

                // The raw value, suffix included, is what later results are checked against for
                // collisions.
                _loadedAndGenerated.Add(existingValue);
            }
        }


        /// <summary>
        /// Example with suffix ".exe", a large _maxLength and existing value "App1.exe": the
        /// constructor stored 1 for stem "App". GenerateUniqueFor("App") appends the suffix, finds
        /// the stem, builds "App1.exe" and raises the counter to 2. That name is taken, so it is
        /// pushed back, and the next pass gives "App2.exe", which is free and returned. A stem
        /// never seen before comes back with only the suffix added, if free.
        /// </summary>
        public string GenerateUniqueFor(string value)
        {
            if (_suffix.IsNotEmpty() && !value.EndsWith(_suffix))
                value += _suffix;

            string valueInt = null;
            BigInteger? numeric = null;
            var loadedValues = new Stack<string>();
            loadedValues.Push(value);
            while (loadedValues.Any())
            {
                value = loadedValues.Pop();
                var effectiveValue = TrimSuffix(value);
                numeric = GetLastNumeric(effectiveValue);
                valueInt = effectiveValue.TrimEnd(Digits);

                if (_quickSearchForNumber.ContainsKey(valueInt))
                    value = valueInt+ (numeric = _quickSearchForNumber[valueInt]++) + _suffix;

                // When over _maxLength, the overflow is cut from the stem if the stem is longer
                // than it, otherwise from the number's digits, and the result is pushed back to be
                // checked again. Example: maxLength 8 and "LongName.exe" with an unknown stem
                // gives 12 - 8 = 4, so the stem becomes "Long" and "Long.exe" is rechecked.
                var extraPathLength = value.Length - _maxLength;
                if (extraPathLength > 0)
                {
                    if (valueInt.Length > extraPathLength)
                    {
                        valueInt = valueInt.Remove(valueInt.Length - extraPathLength);
                        value = numeric == null ? valueInt + _suffix : valueInt + numeric + _suffix;
                    }
                    else
                    {
                        var numericStr = numeric.ToString();
                        numericStr = numericStr.ToString().Remove(numericStr.Length - extraPathLength);
                        numeric = BigInteger.Parse(numericStr);
                        value = valueInt + numeric + _suffix;
                    }
                    loadedValues.Push(value); //<- generate a new path untill we optimized it
                }
                else if (_loadedAndGenerated.Contains(value))
                {
                    loadedValues.Push(value);
                }
            }

            // Keeps the counter at or above the number just used, so a later call for the same
            // stem starts no lower.
            if (!_quickSearchForNumber.ContainsKey(valueInt) || _quickSearchForNumber[valueInt] < numeric.GetValueOrDefault())
                _quickSearchForNumber[valueInt] = numeric.GetValueOrDefault();

            _loadedAndGenerated.Add(value);
            return value;
        }

        private string TrimSuffix(string value) => _suffix.IsNotEmpty() && value.EndsWith(_suffix) ? value.Remove(value.Length - _suffix.Length) : value;

        /// <summary>
        /// Collects the run of numeric characters at the end of the text; "Setup12" gives 12 and
        /// "Setup" gives null.
        /// </summary>
        private BigInteger? GetLastNumeric(string text)
        {
            var numerics = new Stack<char>();
            for (int x = text.Length - 1; x >= 0; x--)
            {
                var textChar = text[x];
                if (!char.IsNumber(textChar))
                    break;

                numerics.Push(textChar);
            }

            return numerics.Any() ? (BigInteger?)BigInteger.Parse(new string(numerics.ToArray())) : null;
        }
    }
}
