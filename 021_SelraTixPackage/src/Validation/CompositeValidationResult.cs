/*
 * Validation result that groups the failures found inside a nested object under one member name,
 * with a fixed summary message.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using SelraTix.Commons;

namespace SelraTix.Package.Validation
{
    internal class CompositeValidationResult : ValidationResult
    {
        /// <summary>
        /// Stored only so consumers can read it through Flatten; this class does not act on it.
        /// </summary>
        private readonly bool _flatten;
        private readonly List<ValidationResult> _results = new();

        internal CompositeValidationResult(string memberName, bool flatten = false)
            : base("Composite object validation failed.", memberName.ToSingletonList())
        {
            _flatten = flatten;
        }

        internal bool Flatten => _flatten;
        /// <summary>
        /// A read-only wrapper over the live list, so results added later still show through it.
        /// </summary>
        internal ReadOnlyCollection<ValidationResult> Results => _results.AsReadOnly();

        internal void AddResult(ValidationResult validationResult) => _results.Add(validationResult);
        internal void AddResults(IEnumerable<ValidationResult> validationResults) => _results.AddRange(validationResults);
    }
}
