/*
 * Rejects string values that contain any entry from a configured list of substrings.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SelraTix.Commons;
using SelraTix.Package.Metadata;

namespace SelraTix.Package.Validation
{
    [ValidationMetadata(Name = "illegal characters", Description = "Validates that the property's value does not " +
        "contain illegal characters. The list of illegal characters depends on the property being validated.")]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class IllegalCharactersAttribute : ValidationAttribute
    {
        public string[]? IllegalCharacters { get; set; }

        protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
        {
            // Empty values (as IsEmpty judges them) and non-strings pass, so this attribute never
            // enforces presence.
            if (value.IsEmpty() || value is not string s)
            {
                return ValidationResult.Success;
            }

            // Entries are checked in array order and only the first match is reported. Each entry
            // is a substring, so a multi-character entry matches only as a whole. For example,
            // with { "/", "\" } the value "a\b/c" is reported for "/".
            foreach (string illegal in IllegalCharacters!)
            {
                if (s.Contains(illegal))
                {
                    return new ValidationResult(
                        $"Value contains illegal character - \"{illegal}\".",
                        validationContext.MemberName.ToSingletonList());
                }
            }

            return ValidationResult.Success;
        }
    }
}
