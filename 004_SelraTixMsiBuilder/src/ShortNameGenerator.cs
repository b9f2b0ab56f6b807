/*
 * Hands out eight-character names that differ from the short target names already in one column of
 * a table and from names this instance generated before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Database;
using SelraTix.Commons;

namespace SelraTix.Msi.Builder
{
    public class ShortNameGenerator
    {
        private readonly HashSet<string> _generatedNames = new HashSet<string>();

        public ShortNameGenerator(MsiDataTable table, string columnName)
        {
            _generatedNames.Clear();
            foreach (var row in table.Rows)
            {
                var name = DbFileNameUtils.GetTargetName(row[columnName].ValueAsString(), useShortNames: true);
                if (name.IsNotEmpty())
                {
                    _generatedNames.Add(name);
                }
            }
        }

        public string GenerateNewName()
        {
            var guid = Guid.NewGuid();
            var name = Convert.ToBase64String((guid.ToByteArray())).ToString();
            // The GUID's 16 bytes give 24 Base64 characters; removing the padding, + and / and
            // keeping the first eight gives the candidate.
            name = name.Replace("=", String.Empty).Replace("+", String.Empty).Replace("/", String.Empty).Substring(0, 8);
            // Collisions are checked case-sensitively, and a new candidate is drawn until one is
            // not in the set.
            while (_generatedNames.Contains(name.ToString()))
            {
                guid = Guid.NewGuid();
                name = Convert.ToBase64String((guid.ToByteArray())).ToString();
                name = name.Replace("=", String.Empty).Replace("+", String.Empty).Substring(0, 8).ToLower();
            }

            // Recording the name keeps later calls on this instance from returning it again.
            _generatedNames.Add(name);
            return name;
        }
    }
}
