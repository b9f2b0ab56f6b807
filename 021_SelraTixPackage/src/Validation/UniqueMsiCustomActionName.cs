/*
 * Checks that the names across a custom action's EXE and DLL lists are unique taken together, and
 * reports each duplicated name once in a single error. Values that are not an MsiCustomAction
 * pass.
 */
using SelraTix.Commons;
using SelraTix.Package.Metadata;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace SelraTix.Package.Validation
{
    [ValidationMetadata(Name = "unique custom action name", Description = "Validates that the names of all defined custom actions are unique.")]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    internal class UniqueMsiCustomActionName : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (!(value is MsiCustomAction customAction))
            {
                return ValidationResult.Success;
            }

            var customActionNames = new List<string>();
            if (customAction.Exe.IsNotEmpty())
            {
                customActionNames.AddRange(customAction.Exe.Select(ca => ca.Name));
            }
            if (customAction.Dll.IsNotEmpty())
            {
                customActionNames.AddRange(customAction.Dll.Select(ca => ca.Name));
            }

            // The counts are equal only when no name repeats; for example, EXE names a, b and DLL
            // names b, c, b give 5 names but only 3 distinct ones, so validation fails.
            if (customActionNames.Count == customActionNames.Distinct().Count())
            {
                return ValidationResult.Success;
            }

            // Grouping keeps the names seen more than once, and Distinct collapses each group to
            // one entry, so the example above reports just "b".
            var duplicates = customActionNames.GroupBy(name => name)
                .Where(nameGroup => nameGroup.Count() > 1)
                .SelectMany(nameGroup => nameGroup)
                .Distinct()
                .ToList();

            return new ValidationResult($"Custom action names must be unique. Duplicate names detected - \"{string.Join(", ", duplicates)}\"",
                memberNames: validationContext.MemberName.ToSingletonList());
        }
    }
}
