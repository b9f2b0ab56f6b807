/*
 * Fails a URL shortcut name that occurs more than once among shortcuts that are combined into one
 * output. That is the common Package shortcuts together with those of its MSI or MSIX section.
 * When the parent is the top-level Package, each present section is checked against the common
 * list. When the parent is a section, that section is checked against the enclosing Package.
 * Duplicates from every combination are merged, and the validated name fails if it is among them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Package.Metadata;

namespace SelraTix.Package.Validation
{
    [ValidationMetadata(
        Name = "unique url shortcut name",
        Description = "Validates that the names of all defined url shortcuts are unique.")]
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    internal class UniqueUrlShortcutNameAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var name = value as string;
            // Null or empty names pass, and empty names are also left out of duplicate detection
            // below.
            if (name == null || name.IsEmpty())
            {
                return ValidationResult.Success;
            }

            var nameDupes = new List<string>();

            var package = validationContext.GetParentInstance<BasePackage>();
            List<string> duplicateNames;

            // Common shortcuts are compared with each section separately, so a name used once in
            // MSI and once in MSIX is not flagged. If neither section exists, nothing is compared
            // and the name passes.
            if (package is Package)
            {
                var concretePackage = package as Package;
                if (concretePackage.Msi != null)
                {
                    nameDupes.AddRange(CheckForDuplicates(concretePackage, concretePackage.Msi));
                }

                if (concretePackage.Msix != null)
                {
                    nameDupes.AddRange(CheckForDuplicates(concretePackage, concretePackage.Msix));
                }
            }
            else
            {
                // Here the parent is a section, so the enclosing Package is looked up further up
                // the chain. It is used without a null check.
                var concretePackage = validationContext.GetParentInstance<Package>();
                nameDupes.AddRange(CheckForDuplicates(concretePackage, package));
            }

            // The same common duplicate can come back from both the MSI and the MSIX combination,
            // so repeats are removed here.
            duplicateNames = nameDupes.Distinct().ToList();
            if (duplicateNames.IsNotEmpty() && duplicateNames.Contains(name))
            {
                return new ValidationResult(
                    $"Url shortcut names must be unique. Duplicate name detected - \"{name}\"",
                    validationContext.MemberName.ToSingletonList());
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Merges the non-empty names of the common and section-specific shortcut lists and returns
        /// the names that occur more than once. For example, common ["Docs"] and section
        /// ["Docs","Home"] yield ["Docs"].
        /// </summary>
        private List<string> CheckForDuplicates(Package package, BasePackage specificPakage)
        {
            var allNames = new List<string>();
            var nameDupes = new List<string>();

            if (package.UrlShortcuts.IsNotEmpty())
            {
                allNames.AddRange(package.UrlShortcuts.Where(url => url.Name.IsNotEmpty()).Select(url => url.Name));
            }

            if (specificPakage.UrlShortcuts.IsNotEmpty())
            {
                allNames.AddRange(specificPakage.UrlShortcuts.Where(url => url.Name.IsNotEmpty()).Select(url => url.Name));
            }

            // Comparing the count with the distinct count skips grouping when every name is
            // unique.
            if (allNames.Count != allNames.Distinct().Count())
            {
                nameDupes.AddRange(ExtractDuplicateNames(allNames));
            }

            return nameDupes;
        }

        /// <summary>
        /// Groups identical names, keeps groups of two or more, and returns one copy of each such
        /// name.
        /// </summary>
        private List<string> ExtractDuplicateNames(List<string> allNames)
        {
            return allNames.GroupBy(name => name).Where(nameGroup => nameGroup.Count() > 1).SelectMany(nameGroup => nameGroup).Distinct().ToList();
        }
    }
}
