using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Language;

namespace MasterWrapper.UI.PsadtDocs;

internal partial class PsadtParameterItem
{
    /// <summary>
    /// A parameter of the dynamic parameter block, defined by a RuntimeDefinedParameter constructor
    /// call: the name and type are its first two arguments, the attributes follow. A dynamic
    /// parameter has no default value in its definition.
    /// </summary>
    private PsadtParameterItem(
        InvokeMemberExpressionAst definition,
        CommentHelpInfo? help,
        IReadOnlyList<string> functionParameterSets)
        : this(
            GetDynamicParameterName(definition)!,
            definition.Arguments?.Count > 1 && definition.Arguments[1] is TypeExpressionAst type ? type.TypeName : null,
            GetParameterAttributes(definition),
            GetStrings(GetAttributeArguments(definition, typeof(AliasAttribute))),
            GetStrings(GetAttributeArguments(definition, typeof(ValidateSetAttribute))),
            defaultValue: null,
            isDynamic: true,
            help,
            functionParameterSets)
    {
    }
}
