/*
 * Generates random eight-character names that are not already in use. The constructor collects the
 * short target names found in one column of a table. GenerateNewName takes the base64 text of a
 * new GUID, strips '=', '+' and '/', keeps the first eight characters and retries until the name
 * is unused, recording each result. Only names from retries are lower-cased, and the set compares
 * case-sensitively.
 */
using SelraTix.Commons;

using SelraTix.Database;

using System;

using System.Collections.Generic;

using System.Linq;


namespace SelraTix.Shared {
    public class ShortNameGenerator {

        private readonly HashSet<string> GeneratedNames = new HashSet<string>();

        public ShortNameGenerator(MsiDataTable table, string columnName) {
            GeneratedNames.Clear();

            foreach (MsiDataRow row in table.Rows) {

                var shortName = DbFileNameUtils.GetTargetName(row[columnName].ValueAsString(), true);

                if (shortName.IsNotEmpty()) {
                    GeneratedNames.Add(shortName);
                }
            }
        }

        public string GenerateNewName() {
            var guid = Guid.NewGuid();

            var newName = Convert.ToBase64String(guid.ToByteArray()).ToString();
            // 16 GUID bytes give 24 base64 characters ending in two '='.
            newName = newName.Replace("=", "").Replace("+", "").Replace("/", "").Substring(0, 8);

            while (GeneratedNames.Contains(newName.ToString())) {
                guid = Guid.NewGuid();

                newName = Convert.ToBase64String(guid.ToByteArray()).ToString();
                newName = newName.Replace("=", "").Replace("+", "").Replace("/", "").Substring(0, 8).ToLower();
            }

            GeneratedNames.Add(newName);

            return newName;
        }
    }
}
