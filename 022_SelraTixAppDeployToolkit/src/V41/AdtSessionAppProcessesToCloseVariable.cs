/*
 * Maps the AppProcessesToClose entry of the ADT session hashtable to and from a list of processes.
 * Reading parses the raw text with the PowerShell parser and flattens comma lists and @( ) blocks
 * into single expressions. Each string or hashtable expression then becomes an AppProcessToClose,
 * and anything else is skipped. Writing turns each process back into either a single-quoted name
 * or an @{ Name = ...; Description = ... } literal and joins them with commas. UseShortFormat
 * records which form an entry was read in, so each process is written back in the same form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation.Language;
using SelraTix.AppDeployToolkit.V4;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.V41
{
    internal class AdtSessionAppProcessesToCloseVariable : AdtSessionVariable<IReadOnlyList<AppProcessToClose>>
    {
        public AdtSessionAppProcessesToCloseVariable(HashTable adtSession)
            : base(adtSession, "AppProcessesToClose", false, "@()")
        {
        }

        public override IReadOnlyList<AppProcessToClose> Value
        {
            get => [.. ReadValue(RawValue)];
            set
            {
                // A null or empty list is written as @(), so the entry stays an empty array.
                if (value == null || value.Count == 0)
                {
                    RawValue = "@()";
                    return;
                }

                var elements = value.Select(process =>
                {
                    // A short-format entry is written back as a bare quoted string, e.g.
                    // 'notepad'.
                    if (process.UseShortFormat)
                    {
                        return QuoteString(process.Name);
                    }

                    var namePair = "Name = " + QuoteString(process.Name);
                    // Without a description only the name pair is written, e.g. @{ Name = 'app' }.
                    if (process.Description.IsEmpty())
                    {
                        return "@{ " + namePair + " }";
                    }

                    var descriptionPair = "Description = " + QuoteString(process.Description);
                    return "@{ " + namePair + "; " + descriptionPair + " }";
                });

                // Two processes give text such as 'a', @{ Name = 'b'; Description = 'B' }, with no
                // @( ) around it.
                RawValue = string.Join(", ", elements) ?? "";
            }
        }

        private static List<AppProcessToClose> ReadValue(string? value)
        {
            // Blank text gives an empty list without calling the parser.
            if (string.IsNullOrWhiteSpace(value))
            {
                return [];
            }

            // Parse errors are discarded; only pipeline statements in the end block that the
            // parser still produces are examined.
            var pipelines = Parser.ParseInput(value, out _, out _)
                .EndBlock?.Statements
                .OfType<PipelineAst>();

            var result = new List<AppProcessToClose>();

            foreach (var expression in (pipelines ?? []).SelectMany(CollectElements))
            {
                var process = ParseElement(expression);
                if (process != null)
                {
                    result.Add(process);
                }
            }

            return result;
        }

        private static List<ExpressionAst> CollectElements(PipelineAst pipeline)
        {
            // A pipeline that starts with an expression, such as 'a', 'b' or @( ... ), is
            // unwrapped directly. Otherwise the text was parsed as a command, and its expression
            // elements are unwrapped instead.
            var commandExpressionAst = pipeline?.PipelineElements.OfType<CommandExpressionAst>().FirstOrDefault();
            var exprElement = commandExpressionAst?.Expression;
            if (exprElement != null)
            {
                return UnwrapExpression(exprElement);
            }

            return pipeline?.PipelineElements.OfType<CommandAst>()
                       .SelectMany(cmd => cmd.CommandElements.OfType<ExpressionAst>())
                       .SelectMany(UnwrapExpression)
                       .ToList()
                   ?? [];
        }

        private static List<ExpressionAst> UnwrapExpression(ExpressionAst expression)
        {
            switch (expression)
            {
                case ArrayLiteralAst lit:
                    return [.. lit.Elements];
                // Each statement inside @( ... ) is read, so entries on separate lines without
                // commas are all kept.
                case ArrayExpressionAst arrExpr:
                    // @( ... ) is opened by reading every statement inside it, so entries on
                    // separate lines without commas are all kept.
                    return [.. arrExpr.SubExpression.Statements.OfType<PipelineAst>().SelectMany(CollectElements)];
                // Any other expression is passed on as a single element, and ParseElement decides
                // whether to keep it.
                default:
                    return [expression];
            }
        }

        private static AppProcessToClose? ParseElement(ExpressionAst expression)
        {
            switch (expression)
            {
                // A plain string becomes a name-only process marked as short format.
                case StringConstantExpressionAst str:
                    return new AppProcessToClose
                    {
                        Name = str.Value,
                        UseShortFormat = true
                    };
                case HashtableAst hashtable:
                {
                    string? name = string.Empty;
                    string? description = string.Empty;

                    foreach (var tuple in hashtable.KeyValuePairs)
                    {
                        // A key that is not a plain string constant gives a null key and matches
                        // neither name; a value that is not a single string constant reads as
                        // null.
                        var key = (tuple.Item1 as StringConstantExpressionAst)?.Value;
                        var value = GetStatementStringValue(tuple.Item2);

                        // Keys are matched case-insensitively, and when a key repeats, the last
                        // value wins.
                        if (string.Equals(key, "Name", StringComparison.OrdinalIgnoreCase))
                        {
                            name = value;
                        }
                        else if (string.Equals(key, "Description", StringComparison.OrdinalIgnoreCase))
                        {
                            description = value;
                        }
                    }

                    // A hashtable without a Name string is dropped instead of producing a process
                    // with no name.
                    if (name.IsEmpty())
                    {
                        return null;
                    }

                    return new AppProcessToClose
                    {
                        Name = name,
                        Description = description,
                        UseShortFormat = false
                    };
                }
                default:
                    // Other expressions, such as variables or numbers, give null and are skipped
                    // by ReadValue.
                    return null;
            }
        }

        private static string? GetStatementStringValue(StatementAst statement)
        {
            // The value counts only if it is exactly one string-constant expression; e.g. "x$y" is
            // an expandable string and gives null.
            return statement is PipelineAst pipeline &&
                   pipeline.PipelineElements.OfType<CommandExpressionAst>().FirstOrDefault()
                       ?.Expression is StringConstantExpressionAst str
                ? str.Value
                : null;
        }

        private static string QuoteString(string value)
        {
            // Escaping comes before enclosing, so single quotes inside names do not end the
            // literal.
            var newValue = ScriptUtils.EscapeString(value, "'");
            return ScriptUtils.EncloseString(newValue, "'");
        }
    }
}
