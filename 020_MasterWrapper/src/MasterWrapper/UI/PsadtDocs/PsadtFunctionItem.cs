using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Language;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;

namespace MasterWrapper.UI.PsadtDocs;

/// <summary>
/// Wraps the documentation of one PSAppDeployToolkit function.
/// </summary>
internal partial class PsadtFunctionItem : ObservableObject
{
    /// <summary>
    /// Backs <see cref="IsDescriptionExpanded"/>.
    /// </summary>
    private static bool _isDescriptionExpanded = true;

    /// <summary>
    /// Backs <see cref="IsParametersExpanded"/>.
    /// </summary>
    private static bool _isParametersExpanded = true;

    /// <summary>
    /// Backs <see cref="IsExamplesExpanded"/>.
    /// </summary>
    private static bool _isExamplesExpanded = true;

    /// <summary>
    /// Backs <see cref="IsInputsExpanded"/>.
    /// </summary>
    private static bool _isInputsExpanded = true;

    /// <summary>
    /// Backs <see cref="IsOutputsExpanded"/>.
    /// </summary>
    private static bool _isOutputsExpanded = true;

    /// <summary>
    /// Backs <see cref="IsNotesExpanded"/>.
    /// </summary>
    private static bool _isNotesExpanded = true;

    /// <summary>
    /// The AST definition of the function.
    /// </summary>
    private readonly FunctionDefinitionAst _function;

    /// <summary>
    /// The parsed comment-based help of the function, if any.
    /// </summary>
    private readonly CommentHelpInfo _help;

    /// <summary>
    /// Backs <see cref="Parameters"/>.
    /// </summary>
    private IReadOnlyList<PsadtParameterItem> _parameters;

    /// <summary>
    /// Backs <see cref="Examples"/>.
    /// </summary>
    private IReadOnlyList<PsadtExampleItem> _examples;

    /// <summary>
    /// Backs <see cref="Inputs"/>.
    /// </summary>
    private IReadOnlyList<PsadtTypeItem> _inputs;

    /// <summary>
    /// Backs <see cref="Outputs"/>.
    /// </summary>
    private IReadOnlyList<PsadtTypeItem> _outputs;

    /// <summary>
    /// Backs <see cref="Notes"/>.
    /// </summary>
    private string _notes;

    /// <summary>
    /// Initializes a new instance of the <see cref="PsadtFunctionItem"/> class.
    /// </summary>
    /// <param name="function">The AST definition of the function.</param>
    /// <param name="help">The parsed comment-based help of the function, if any.</param>
    public PsadtFunctionItem(FunctionDefinitionAst function, CommentHelpInfo help)
    {
        // The help is kept unparsed here; parameters, examples and type items are built lazily on
        // first access, so listing many functions stays cheap.
        this._function = function;
        this._help = help;

        this.Name = function.Name;
        // Synopsis is read eagerly because Matches searches it for every function on each
        // keystroke.
        this.Synopsis = help?.Synopsis?.Trim();
    }

    /// <summary>
    /// Gets the name of the function.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets the synopsis of the function.
    /// </summary>
    public string Synopsis { get; }

    /// <summary>
    /// Gets the description of the function.
    /// </summary>
    public string Description => this._help?.Description?.Trim();

    /// <summary>
    /// Gets the parameters of the function.
    /// </summary>
    public IReadOnlyList<PsadtParameterItem> Parameters => this._parameters ??= PsadtParameterItem.Create(this._function, this._help);

    /// <summary>
    /// Gets a summary of the parameters of the function.
    /// </summary>
    public string ParametersSummary => FormatCount(this.Parameters.Count, "parameter");

    /// <summary>
    /// Gets the examples of the function, without the PowerShell prompts which prefix their lines.
    /// </summary>
    public IReadOnlyList<PsadtExampleItem> Examples
    {
        get
        {
            if (this._examples is null)
            {
                // Functions without comment help get an empty list, not null, so the count summary
                // reads "No examples".
                var examples = this._help?.Examples ?? [];
                var items = new List<PsadtExampleItem>(examples.Count);

                for (var i = 0; i < examples.Count; i++)
                {
                    // Numbering starts at 1 so the captions read "Example 1", "Example 2" and so
                    // on.
                    items.Add(new PsadtExampleItem(i + 1, examples[i]));
                }

                this._examples = items;
            }

            return this._examples;
        }
    }

    /// <summary>
    /// Gets a summary of the examples of the function.
    /// </summary>
    public string ExamplesSummary => FormatCount(this.Examples.Count, "example");

    /// <summary>
    /// Gets the types of the input values of the function.
    /// </summary>
    public IReadOnlyList<PsadtTypeItem> Inputs => this._inputs ??= CreateTypeItems(this._help?.Inputs);

    /// <summary>
    /// Gets the types of the output values of the function.
    /// </summary>
    public IReadOnlyList<PsadtTypeItem> Outputs => this._outputs ??= CreateTypeItems(this._help?.Outputs);

    /// <summary>
    /// Gets the notes of the function, without the boilerplate footer PSADT appends after the actual notes.
    /// </summary>
    public string Notes => this._notes ??= NotesBoilerplateMatcher().Replace(this._help?.Notes ?? string.Empty, string.Empty).Trim();

    /// <summary>
    /// Gets or sets a value indicating whether the description of the function is shown expanded in the UI.
    /// </summary>
    /// <remarks>
    /// Static, so that this is remembered across functions and page navigations.
    /// </remarks>
    public bool IsDescriptionExpanded
    {
        // The backing fields are static, so a change raises PropertyChanged only on the item whose
        // setter was called; other items see the new value the next time they are bound.
        get => _isDescriptionExpanded;
        set => this.SetProperty(ref _isDescriptionExpanded, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the parameters of the function are shown expanded in the UI.
    /// </summary>
    /// <remarks>
    /// Static, so that this is remembered across functions and page navigations.
    /// </remarks>
    public bool IsParametersExpanded
    {
        get => _isParametersExpanded;
        set => this.SetProperty(ref _isParametersExpanded, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the examples of the function are shown expanded in the UI.
    /// </summary>
    /// <remarks>
    /// Static, so that this is remembered across functions and page navigations.
    /// </remarks>
    public bool IsExamplesExpanded
    {
        get => _isExamplesExpanded;
        set => this.SetProperty(ref _isExamplesExpanded, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the inputs of the function are shown expanded in the UI.
    /// </summary>
    /// <remarks>
    /// Static, so that this is remembered across functions and page navigations.
    /// </remarks>
    public bool IsInputsExpanded
    {
        get => _isInputsExpanded;
        set => this.SetProperty(ref _isInputsExpanded, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the outputs of the function are shown expanded in the UI.
    /// </summary>
    /// <remarks>
    /// Static, so that this is remembered across functions and page navigations.
    /// </remarks>
    public bool IsOutputsExpanded
    {
        get => _isOutputsExpanded;
        set => this.SetProperty(ref _isOutputsExpanded, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the notes of the function are shown expanded in the UI.
    /// </summary>
    /// <remarks>
    /// Static, so that this is remembered across functions and page navigations.
    /// </remarks>
    public bool IsNotesExpanded
    {
        get => _isNotesExpanded;
        set => this.SetProperty(ref _isNotesExpanded, value);
    }

    /// <summary>
    /// Gets a value indicating whether the terms match this function.
    /// </summary>
    /// <remarks>
    /// At least one of the parameters of the function must match a term prefixed with '-'; a lone '-' matches any function.
    /// All other terms must match either the name or the synopsis of the function.
    /// </remarks>
    /// <param name="terms">The search terms.</param>
    public bool Matches(IReadOnlyList<string> terms)
    {
        // Terms are ANDed: the first term that fails rejects the function, so "-Path copy" needs
        // both a parameter match and a name or synopsis match.
        foreach (var term in terms)
        {
            if (term.StartsWith('-'))
            {
                // The leading dash is stripped, so "-Pa" is matched against the parameters as
                // "Pa".
                var parameterTerm = term[1..];
                if (parameterTerm.Length is 0 || this.Parameters.Any(parameter => parameter.Matches(parameterTerm)))
                {
                    continue;
                }

                return false;
            }

            // Name is taken as non-null from the AST, while Synopsis may be null for functions
            // without help, hence the "is true" comparison.
            if (this.Name.Contains(term, StringComparison.OrdinalIgnoreCase) || this.Synopsis?.Contains(term, StringComparison.OrdinalIgnoreCase) is true)
            {
                continue;
            }

            return false;
        }

        return true;
    }

    /// <summary>
    /// Formats a count as "No foos", "1 foo" or "X foos".
    /// </summary>
    /// <param name="count">The count.</param>
    /// <param name="word">The word in its singular form.</param>
    private static string FormatCount(int count, string word) => count switch
    {
        0 => $"No {word}s",
        1 => $"1 {word}",
        _ => $"{count} {word}s"
    };

    /// <summary>
    /// Converts the type sections of comment-based help into their item wrappers.
    /// </summary>
    /// <remarks>
    /// If all types are "None", no items are returned.
    /// </remarks>
    /// <param name="sections">The sections, or null.</param>
    private static List<PsadtTypeItem> CreateTypeItems(IEnumerable<string> sections)
    {
        // Blank sections are skipped, and null sections become an empty list.
        var items = sections?.Where(section => !string.IsNullOrWhiteSpace(section)).Select(section => new PsadtTypeItem(section)).ToList() ?? [];
        // All() is true on an empty list, so an empty list stays empty. A list mixing "None" with
        // real types keeps every item, including the "None" ones.
        return items.All(item => item.TypeName.Equals("None", StringComparison.OrdinalIgnoreCase)) ? [] : items;
    }

    /// <summary>
    /// Matches the boilerplate footer which PSADT appends after the actual notes of a function.
    /// </summary>
    [GeneratedRegex(@"^[ \t]*(Tags|Website|Copyright|License):.*$", RegexOptions.Multiline | RegexOptions.IgnoreCase)]
    private static partial Regex NotesBoilerplateMatcher();
}
