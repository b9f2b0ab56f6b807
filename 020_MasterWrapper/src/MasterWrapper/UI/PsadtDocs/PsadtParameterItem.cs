/*
 * Turns the parsed PowerShell declaration of a function into display-ready parameter entries, one
 * per static parameter and one per distinct dynamic parameter. Create reads the param block or
 * inline parameters, finds each `[RuntimeDefinedParameter]::new(...)` call in the dynamicparam
 * block, and gathers the function's named parameter sets. Each entry then gets its text from
 * attribute values. Only constants and constant variables are read, so a value computed at runtime
 * shows up as missing. ResolveRequirement decides whether the parameter is required in every call
 * or only in some sets, and CreateBadges, CanListInline and FormatSetCount shape that result into
 * short labels and tooltips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Language;
using System.Text.RegularExpressions;

namespace MasterWrapper.UI.PsadtDocs;

/// <summary>
/// A single parameter of a PSADT function, ready to be rendered by the parameter reference UI.
/// </summary>
internal partial class PsadtParameterItem
{
    /// <summary>
    /// Limits used by CanListInline: at most three set names, whose lengths add up to at most 100
    /// characters, are written inline; longer lists fall back to a count with a tooltip.
    /// </summary>
    private const int MaxInlineParameterSetCount = 3;
    private const int MaxInlineParameterSetLength = 100;
    /// <summary>
    /// Raw alias names are kept apart from the formatted Aliases text so that Matches can search
    /// each alias on its own.
    /// </summary>
    private readonly List<string> _aliases;

    /// <summary>
    /// Builds an entry from a static declaration. It takes the name without the `$`, the first type
    /// constraint and the named arguments of each [Parameter()] attribute. Alias and ValidateSet
    /// values come from those attributes' positional arguments, and the default value is the source
    /// text of the default expression.
    /// </summary>
    private PsadtParameterItem(
        ParameterAst declaration,
        CommentHelpInfo? help,
        IReadOnlyList<string> functionParameterSets)
        : this(
            declaration.Name.VariablePath.UserPath,
            GetTypeName(declaration),
            GetParameterAttributes(declaration),
            GetStrings(GetAttributeArguments(declaration, typeof(AliasAttribute))),
            GetStrings(GetAttributeArguments(declaration, typeof(ValidateSetAttribute))),
            declaration.DefaultValue?.Extent.Text,
            isDynamic: false,
            help,
            functionParameterSets)
    {
    }

    /// <summary>
    /// Gets every display string from the already extracted values. The parameter set text depends
    /// on the result of ResolveRequirement, which must run first.
    /// </summary>
    private PsadtParameterItem(
        string name,
        ITypeName? typeName,
        List<Dictionary<string, object?>> parameterAttributes,
        List<string> aliases,
        List<string> acceptedValues,
        string? defaultValue,
        bool isDynamic,
        CommentHelpInfo? help,
        IReadOnlyList<string> functionParameterSets)
    {
        (bool isMandatory, List<string> parameterSets, List<string> mandatoryInParameterSets) = ResolveRequirement(parameterAttributes, functionParameterSets);

        string? description = null;
        // Comment-based help wins when it has non-blank text for this parameter; the lookup key is
        // the name upper-cased with the invariant culture.
        if (help is not null && help.Parameters.TryGetValue(name.ToUpperInvariant(), out string? helpMessage) && !string.IsNullOrWhiteSpace(helpMessage))
        {
            description = helpMessage;
        }
        else
        {
            // Falls back to the first non-blank HelpMessage among the Parameter attributes, in
            // declaration order; description stays null when neither source has one.
            description = parameterAttributes
                .Select(attribute => attribute.GetValueOrDefault("HelpMessage") as string)
                .FirstOrDefault(message => !string.IsNullOrWhiteSpace(message));
        }

        _aliases = aliases;
        Name = name;
        DisplayName = $"-{name}";
        TypeDisplay = CreateTypeDisplay(typeName);
        IsRequired = isMandatory;
        Badges = CreateBadges(parameterAttributes, isMandatory, mandatoryInParameterSets, isDynamic, functionParameterSets.Count);
        Description = description?.Trim();
        AcceptedValues = CreateListDisplay("Accepted values", acceptedValues);
        // Uses the default's source text as written, for example `Default value: $true`, and gives
        // no value when the declaration has no default.
        DefaultValue = defaultValue is null ? null : $"Default value: {defaultValue}";
        Aliases = CreateListDisplay("Aliases", aliases);

        // The set line is hidden when it would only repeat the "Required in" badge. With function
        // sets A, B and C and a parameter mandatory only in A, both lists are [A], so only the
        // badge shows. Two empty lists also count as equal, because All is true on an empty list.
        bool appliesToEverySet = mandatoryInParameterSets.Count == parameterSets.Count && parameterSets.All(parameterSet => mandatoryInParameterSets.Contains(parameterSet, StringComparer.OrdinalIgnoreCase));
        if (parameterSets.Count == 0 || appliesToEverySet)
        {
            ParameterSets = null;
            ParameterSetsToolTip = null;
        }
        else if (CanListInline(parameterSets))
        {
            ParameterSets = $"Parameter sets: {string.Join(", ", parameterSets)}";
            ParameterSetsToolTip = null;
        }
        else
        {
            ParameterSets = $"Belongs to {FormatSetCount(parameterSets.Count, functionParameterSets.Count)}";
            ParameterSetsToolTip = string.Join(Environment.NewLine, parameterSets);
        }
    }

    public string Name { get; }
    public string DisplayName { get; }
    public string? TypeDisplay { get; }
    public bool IsRequired { get; }
    public IReadOnlyList<PsadtParameterBadge> Badges { get; }
    public string? Description { get; }
    public string? AcceptedValues { get; }
    public string? DefaultValue { get; }
    public string? Aliases { get; }
    public string? ParameterSets { get; }
    public string? ParameterSetsToolTip { get; }

    /// <summary>
    /// Creates the description of all parameters the static and dynamic parameter declarations define for the function.
    /// </summary>
    public static List<PsadtParameterItem> Create(FunctionDefinitionAst function, CommentHelpInfo? help)
    {
        // A param block takes precedence over the inline `function Name($a)` parameter list; a
        // function with neither yields no static entries.
        IEnumerable<ParameterAst> parameterDeclarations = function.Body.ParamBlock?.Parameters ?? function.Parameters ?? Enumerable.Empty<ParameterAst>();
        HashSet<string> declaredNames = parameterDeclarations.Select(declaration => declaration.Name.VariablePath.UserPath).ToHashSet(StringComparer.OrdinalIgnoreCase);
        // Searches the whole dynamicparam block, including nested script blocks, for
        // RuntimeDefinedParameter constructor calls. Calls whose name is not a constant string are
        // dropped, and so are names that clash with a static parameter. For repeated names only
        // the first call is kept, comparing names case-insensitively.
        List<InvokeMemberExpressionAst> dynamicParameterDefinitions = function.Body.DynamicParamBlock?
            .FindAll(static ast => IsConstructorCall(ast, typeof(RuntimeDefinedParameter)), true)
            .Cast<InvokeMemberExpressionAst>()
            .Select(static definition => new { Name = GetDynamicParameterName(definition), Definition = definition })
            .Where(definition => !string.IsNullOrEmpty(definition.Name) && !declaredNames.Contains(definition.Name!))
            .DistinctBy(static definition => definition.Name!, StringComparer.OrdinalIgnoreCase)
            .Select(static definition => definition.Definition)
            .ToList() ?? [];

        IEnumerable<AttributeAst> cmdletBindings = function.Body.ParamBlock?.Attributes ?? Enumerable.Empty<AttributeAst>();
        // Collects every set the function refers to: the CmdletBinding DefaultParameterSetName,
        // then each named set on static and dynamic Parameter attributes. A CmdletBinding with no
        // usable default contributes null, which is removed next.
        List<string?> functionParameterSetReferences = [
            .. cmdletBindings
                .Where(static attribute => attribute.TypeName.GetReflectionAttributeType() == typeof(CmdletBindingAttribute))
                .Select(static attribute => GetNamedParameterSet(GetNamedArguments(attribute).GetValueOrDefault("DefaultParameterSetName"))),
            .. GetNamedParameterSets(parameterDeclarations.SelectMany(GetParameterAttributes)),
            .. GetNamedParameterSets(dynamicParameterDefinitions.SelectMany(GetParameterAttributes))
        ];
        // Keeps the first spelling of each set name, in the order found, ignoring case; the counts
        // in ResolveRequirement and FormatSetCount are taken against this list.
        List<string> functionParameterSets = [.. functionParameterSetReferences
            .OfType<string>()
            .Distinct(StringComparer.OrdinalIgnoreCase)];

        // Static parameters come first in declaration order, followed by dynamic ones in the order
        // their constructor calls were found.
        List<PsadtParameterItem> parameters =
        [
            .. parameterDeclarations.Select(declaration => new PsadtParameterItem(declaration, help, functionParameterSets)),
            .. dynamicParameterDefinitions.Select(definition => new PsadtParameterItem(definition, help, functionParameterSets))
        ];

        return parameters;
    }

    /// <summary>
    /// Determines whether the item matches the given filter term, searching the name and all aliases.
    /// </summary>
    public bool Matches(string term) => Name.Contains(term, StringComparison.OrdinalIgnoreCase)
        || _aliases.Any(alias => alias.Contains(term, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Resolves whether the parameter is required considering all of its named parameter sets.
    /// </summary>
    private static (bool IsRequired, List<string> ParameterSets, List<string> MandatoryInParameterSets) ResolveRequirement(
        List<Dictionary<string, object?>> parameterAttributes,
        IReadOnlyList<string> functionParameterSets)
    {
        // Returns the sets the parameter is limited to, which is empty when it applies to all of
        // them, and the sets it is mandatory in, which is empty when it is required in every call.
        List<string> parameterSets = [];
        List<string> mandatoryParameterSets = [];
        // A parameter without any Parameter attribute belongs to every set and is optional, so it
        // starts as set-independent and not mandatory in every declaration.
        bool hasSetIndependentDeclaration = parameterAttributes.Count == 0;
        bool isMandatoryWithoutParameterSet = false;
        bool isMandatoryInEveryDeclaration = parameterAttributes.Count > 0;

        foreach (Dictionary<string, object?> parameterAttribute in parameterAttributes)
        {
            string? parameterSet = GetParameterSet(parameterAttribute);
            bool isMandatoryInDeclaration = IsMandatory(parameterAttribute);
            isMandatoryInEveryDeclaration &= isMandatoryInDeclaration;

            // A declaration with no name, an empty name or the all-sets name applies across sets;
            // if it is mandatory, the parameter is required in every call.
            if (parameterSet is null)
            {
                hasSetIndependentDeclaration = true;
                isMandatoryWithoutParameterSet |= isMandatoryInDeclaration;
                continue;
            }

            if (!parameterSets.Contains(parameterSet, StringComparer.OrdinalIgnoreCase))
            {
                parameterSets.Add(parameterSet);
            }

            if (isMandatoryInDeclaration && !mandatoryParameterSets.Contains(parameterSet, StringComparer.OrdinalIgnoreCase))
            {
                mandatoryParameterSets.Add(parameterSet);
            }
        }

        // Belonging to as many sets as the function has is treated as belonging to all of them.
        // For example, mandatory in A and optional in B, in a function with sets A and B, clears
        // the list, and only the "Required in: A" badge remains.
        if (hasSetIndependentDeclaration || parameterSets.Count == functionParameterSets.Count)
        {
            parameterSets.Clear();
        }

        // Required overall when a set-independent declaration is mandatory or every declaration is
        // mandatory; a per-set list would then add nothing, so it is cleared.
        bool isMandatory = isMandatoryWithoutParameterSet || isMandatoryInEveryDeclaration;
        if (isMandatory)
        {
            mandatoryParameterSets.Clear();
        }

        // A parameter that is mandatory in every one of its declarations but limited to some sets
        // is required only when one of those sets is used. With sets A, B and C and
        // [Parameter(Mandatory, ParameterSetName='A')], the result is not required, and the
        // parameter is mandatory in [A].
        if (isMandatory && parameterSets.Count > 0 && functionParameterSets.Any(parameterSet => !parameterSets.Contains(parameterSet, StringComparer.OrdinalIgnoreCase)))
        {
            isMandatory = false;
            mandatoryParameterSets = parameterSets;
        }

        return (isMandatory, parameterSets, mandatoryParameterSets);
    }

    private static string? CreateTypeDisplay(ITypeName? typeName)
    {
        if (typeName is null)
        {
            return null;
        }

        // Strips every namespace prefix, so `System.Management.Automation.SwitchParameter` becomes
        // `SwitchParameter`, which then shows as Switch; any other type is wrapped, as in
        // `<String[]>`.
        string typeNameText = NamespaceMatcher().Replace(typeName.Extent.Text, string.Empty);
        if (typeNameText.Equals("SwitchParameter", StringComparison.OrdinalIgnoreCase) || typeNameText.Equals("switch", StringComparison.OrdinalIgnoreCase))
        {
            return "Switch";
        }

        return $"<{typeNameText}>";
    }

    private static List<PsadtParameterBadge> CreateBadges(
        List<Dictionary<string, object?>> parameterAttributes,
        bool isMandatory,
        List<string> mandatoryInParameterSets,
        bool isDynamic,
        int functionParameterSetCount)
    {
        List<PsadtParameterBadge> badges = [];
        // The "Required in" badge appears only for parameters that are required in some sets but
        // not required overall; the tooltip always lists every set, even when the label shows only
        // a count.
        if (!isMandatory && mandatoryInParameterSets.Count > 0)
        {
            string mandatoryToolTip = $"Required when the call uses one of these parameter sets:{Environment.NewLine}{string.Join(Environment.NewLine, mandatoryInParameterSets)}";
            badges.Add(CanListInline(mandatoryInParameterSets)
                ? new PsadtParameterBadge($"Required in: {string.Join(", ", mandatoryInParameterSets)}", mandatoryToolTip)
                : new PsadtParameterBadge($"Required in {FormatSetCount(mandatoryInParameterSets.Count, functionParameterSetCount)}", mandatoryToolTip));
        }

        // Only constant integer positions count, and a position shared by several sets appears
        // once, so position 0 in two sets gives "Position 0".
        List<int> positions = [.. parameterAttributes
            .Select(attribute => attribute.GetValueOrDefault("Position"))
            .OfType<int>()
            .Distinct()];

        if (positions.Count > 0)
        {
            badges.Add(new PsadtParameterBadge($"Position {string.Join(", ", positions)}"));
        }

        // Either kind of pipeline binding, by value or by property name, produces the same single
        // badge.
        if (parameterAttributes.Any(attribute => LanguagePrimitives.IsTrue(attribute.GetValueOrDefault("ValueFromPipeline")) || LanguagePrimitives.IsTrue(attribute.GetValueOrDefault("ValueFromPipelineByPropertyName"))))
        {
            badges.Add(new PsadtParameterBadge("Pipeline input", "The parameter accepts input from the pipeline."));
        }

        if (isDynamic)
        {
            badges.Add(new PsadtParameterBadge("Dynamic", "The parameter is added at runtime by the dynamicparam block of the function."));
        }

        return badges;
    }

    private static string FormatSetCount(int count, int functionParameterSetCount)
    {
        // Shows the total only when the parameter covers fewer sets than the function has, for
        // example "2 of 5 parameter sets".
        return functionParameterSetCount > count ? $"{count} of {functionParameterSetCount} parameter sets" : $"{count} parameter sets";
    }

    /// <summary>
    /// An empty list gives null rather than a bare label, so the field can be hidden.
    /// </summary>
    private static string? CreateListDisplay(string label, List<string> values)
    {
        return values.Count == 0 ? null : $"{label}: {string.Join(", ", values)}";
    }

    /// <summary>
    /// Inline text joins names with ", ", so a name containing a comma would make the list
    /// ambiguous and forces the count form.
    /// </summary>
    private static bool CanListInline(IReadOnlyList<string> parameterSets)
    {
        return parameterSets.Count <= MaxInlineParameterSetCount
            && parameterSets.Sum(static name => name.Length) <= MaxInlineParameterSetLength
            && !parameterSets.Any(static name => name.Contains(','));
    }

    private static bool IsMandatory(Dictionary<string, object?> parameterAttribute)
    {
        // IsTrue accepts the true value stored for a bare `Mandatory` and a constant `$true`; a
        // missing or non-constant value counts as not mandatory.
        return LanguagePrimitives.IsTrue(parameterAttribute.GetValueOrDefault("Mandatory"));
    }

    private static string? GetParameterSet(Dictionary<string, object?> parameterAttribute)
    {
        return GetNamedParameterSet(parameterAttribute.GetValueOrDefault("ParameterSetName"));
    }

    /// <summary>
    /// Gets a concrete, named parameter set reference. Unnamed and special sets are ignored.
    /// </summary>
    private static string? GetNamedParameterSet(object? value)
    {
        // Non-string values, empty names and the all-sets name all return null, so callers treat
        // them as "no specific set".
        return value is not string parameterSet || parameterSet.Length == 0 || parameterSet == ParameterAttribute.AllParameterSets
            ? null
            : parameterSet;
    }

    private static IEnumerable<string> GetNamedParameterSets(IEnumerable<Dictionary<string, object?>> parameterAttributes)
    {
        return parameterAttributes.Select(GetParameterSet).OfType<string>();
    }

    private static ITypeName? GetTypeName(ParameterAst declaration)
    {
        // Only the first type constraint counts; any later constraint on the same parameter is
        // ignored.
        return declaration.Attributes
            .OfType<TypeConstraintAst>()
            .FirstOrDefault()?.TypeName;
    }

    private static List<Dictionary<string, object?>> GetParameterAttributes(ParameterAst declaration)
    {
        // GetReflectionAttributeType lets both `[Parameter()]` and `[ParameterAttribute()]` match.
        return [.. declaration.Attributes.OfType<AttributeAst>()
            .Where(attribute => attribute.TypeName.GetReflectionAttributeType() == typeof(ParameterAttribute))
            .Select(GetNamedArguments)];
    }

    private static List<Dictionary<string, object?>> GetParameterAttributes(InvokeMemberExpressionAst definition)
    {
        // The first two constructor arguments are skipped; the search covers the rest without
        // entering nested script blocks and picks up `[Parameter]@{...}` conversions.
        return [.. definition.Arguments.Skip(2)
            .SelectMany(static attributes => attributes.FindAll(IsParameterAttributeHashtable, false))
            .Cast<ConvertExpressionAst>()
            .Select(static convert => GetHashtableValues((HashtableAst)convert.Child))];
    }

    private static bool IsParameterAttributeHashtable(Ast ast)
    {
        return ast is ConvertExpressionAst convert
            && convert.Child is HashtableAst
            && IsType(convert.Type.TypeName, typeof(ParameterAttribute));
    }

    private static Dictionary<string, object?> GetHashtableValues(HashtableAst hashtable)
    {
        // Only literal keys are kept, such as `Mandatory` in `@{ Mandatory = $true }`; values that
        // are not constants become null. The first of any duplicate keys is kept, ignoring case,
        // because ToDictionary throws on a repeated key.
        return hashtable.KeyValuePairs
            .Select(static pair => new
            {
                Key = pair.Item1 is StringConstantExpressionAst key ? key.Value : null,
                Value = GetValue((pair.Item2 as PipelineBaseAst)?.GetPureExpression())
            })
            .Where(static entry => entry.Key is not null)
            .DistinctBy(static entry => entry.Key!, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(static entry => entry.Key!, static entry => entry.Value, StringComparer.OrdinalIgnoreCase);
    }

    private static Dictionary<string, object?> GetNamedArguments(AttributeAst attribute)
    {
        return attribute.NamedArguments.ToDictionary(
            static argument => argument.ArgumentName,
            static argument => argument.ExpressionOmitted ? true : GetValue(argument.Argument),
            StringComparer.OrdinalIgnoreCase);
    }

    private static IEnumerable<ExpressionAst> GetAttributeArguments(ParameterAst declaration, Type attributeType)
    {
        return declaration.Attributes.OfType<AttributeAst>()
            .Where(attribute => attribute.TypeName.GetReflectionAttributeType() == attributeType)
            .SelectMany(attribute => attribute.PositionalArguments);
    }

    private static IEnumerable<ExpressionAst> GetAttributeArguments(InvokeMemberExpressionAst definition, Type attributeType)
    {
        // For dynamic definitions, attributes appear as constructor calls such as
        // `[ValidateSet]::new('X', 'Y')`, whose arguments play the role of positional attribute
        // arguments.
        return definition.Arguments.Skip(2)
            .SelectMany(attributes => attributes.FindAll(ast => IsConstructorCall(ast, attributeType), false))
            .Cast<InvokeMemberExpressionAst>()
            .SelectMany(static constructorCall => constructorCall.Arguments);
    }

    private static List<string> GetStrings(IEnumerable<ExpressionAst> expressions)
    {
        // Each constant argument is converted to a string array and the results are concatenated,
        // so `[Alias('a', 'b')]` yields two aliases, in argument order.
        return [.. expressions
            .SelectMany(expression => LanguagePrimitives.ConvertTo<string[]>(GetValue(expression)) ?? [])];
    }

    private static string? GetDynamicParameterName(InvokeMemberExpressionAst definition)
    {
        // The name is the first constructor argument, and only when it is a constant string.
        return definition.Arguments?.Count > 0 ? GetValue(definition.Arguments[0]) as string : null;
    }

    private static bool IsConstructorCall(Ast ast, Type type)
    {
        // Matches static `::new` calls on a type literal, ignoring the case of `new`.
        return ast is InvokeMemberExpressionAst { Static: true, Expression: TypeExpressionAst typeExpression, Member: StringConstantExpressionAst method }
            && method.Value.Equals("new", StringComparison.OrdinalIgnoreCase)
            && IsType(typeExpression.TypeName, type);
    }

    private static bool IsType(ITypeName typeName, Type type)
    {
        // Falls back to attribute-name resolution so that a short attribute name such as Parameter
        // still matches ParameterAttribute.
        return (typeName.GetReflectionType() ?? typeName.GetReflectionAttributeType()) == type;
    }

    /// <summary>
    /// Gets the value of a constant expression. Attribute arguments defined by variables are resolved when the variable is constant.
    /// </summary>
    private static object? GetValue(ExpressionAst? expression)
    {
        // Only literals and constant variables such as `$true`, `$false` and `$null` give a value;
        // anything that would need the script to run yields null.
        return expression is ConstantExpressionAst || expression is VariableExpressionAst variable && variable.IsConstantVariable() ? expression!.SafeGetValue() : null;
    }

    /// <summary>
    /// Matches a run of word characters or backticks followed by a dot, so every namespace segment
    /// before the final type name is removed.
    /// </summary>
    [GeneratedRegex(@"[\w`]+\.")]
    private static partial Regex NamespaceMatcher();
}
