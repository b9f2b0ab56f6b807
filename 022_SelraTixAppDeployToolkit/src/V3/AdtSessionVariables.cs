/*
 * Supplies the regular expressions that pull session variables out of a version 3 deployment
 * script, one parser per variable, each overriding a base-class property. Every pattern has three
 * groups, and group 2, the only one listed, captures the value between the assignment prefix and
 * the closing quote or switch literal. Switch values pass through boolean transformations, and
 * some quoted values pass through a single-quote string transformation.
 */
using SelraTix.AppDeployToolkit.RegularExpressions;

namespace SelraTix.AppDeployToolkit.V3;

public class AdtSessionVariables : SelraTix.AppDeployToolkit.AdtSessionVariables
{
    /// <summary>
    /// The lazy .*? stops at the first quote after the value. The greedy patterns below run to the
    /// last quote on the line instead.
    /// </summary>
    protected override RegexGroupParser<string> DeployModeParser { get; } =
        new("(\\[string\\]\\$DeployMode\\s*=\\s*'\\s*)(.*?)(')", new[] { 2 });

    /// <summary>
    /// AllowRebootPassThru is read through an inverted transformation, so $true yields false for
    /// the suppress flag. The empty alternative still matches when neither literal follows the
    /// equals sign.
    /// </summary>
    protected override RegexGroupParser<bool> SuppressRebootPassThruParser { get; } =
        new("(\\[switch\\]\\$AllowRebootPassThru\\s*=\\s*)(\\$true|\\$false|)", new[] { 2 },
            typeof(InvertedBooleanTransformation));

    protected override RegexGroupParser<bool> IsTerminalServerModeParser { get; } =
        new("(\\[switch\\]\\$TerminalServerMode\\s*=\\s*)(\\$true|\\$false|)", new[] { 2 },
            typeof(BooleanTransformation));

    /// <summary>
    /// Greedy capture: for $appName = 'It''s' group 2 is It''s in full, where a lazy match would
    /// stop after It.
    /// </summary>
    protected override RegexGroupParser<string> AppNameParser { get; } =
        new("(\\[string\\]\\$appName\\s*=\\s*'\\s*)(.*)(')", new[] { 2 }, typeof(SingleQuoteStringTransformation));

    protected override RegexGroupParser<string> AppVersionParser { get; } =
        new("(\\[string\\]\\$appVersion\\s*=\\s*'\\s*)(.*)(')", new[] { 2 }, typeof(SingleQuoteStringTransformation));

    protected override RegexGroupParser<string> AppVendorParser { get; } =
        new("(\\[string\\]\\$appVendor\\s*=\\s*'\\s*)(.*)(')", new[] { 2 }, typeof(SingleQuoteStringTransformation));

    protected override RegexGroupParser<string> AppArchitectureParser { get; } = new("(\\[string\\]\\$appArch\\s*=\\s*'\\s*)(.*?)(')", new[] { 2 });

    protected override RegexGroupParser<string> AppLanguageParser { get; } =
        new("(\\[string\\]\\$appLang\\s*=\\s*'\\s*)(.*)(')", new[] { 2 }, typeof(SingleQuoteStringTransformation));

    protected override RegexGroupParser<string> AppRevisionParser { get; } = new("(\\[string\\]\\$appRevision\\s*=\\s*'\\s*)(.*?)(')", new[] { 2 });

    protected override RegexGroupParser<string> AppScriptDateParser { get; } = new("(\\[string\\]\\$appScriptDate\\s*=\\s*'\\s*)(.*?)(')", new[] { 2 });

    protected override RegexGroupParser<string> AppScriptAuthorParser { get; } =
        new("(\\[string\\]\\$appScriptAuthor\\s*=\\s*'\\s*)(.*)(')", new[] { 2 }, typeof(SingleQuoteStringTransformation));

    /// <summary>
    /// The prefix matches the [Version] cast on both sides of the assignment.
    /// </summary>
    protected override RegexGroupParser<string> DeployAppScriptVersionParser { get; } =
        new("(\\[Version\\]\\$deployAppScriptVersion\\s*=\\s*\\[Version\\]\\s*'\\s*)(.*)(')", new[] { 2 }, typeof(SingleQuoteStringTransformation));

    protected override RegexGroupParser<bool> DisableLoggingParser { get; } =
        new("(\\[switch\\]\\$DisableLogging\\s*=\\s*)(\\$true|\\$false|)", new[] { 2 }, typeof(BooleanTransformation));
}
