/*
 * Reads and rewrites an uninstall step that runs an executable through Start-ADTProcess. The
 * region constructor recovers the product name, version, exe path, argument list and error action
 * from existing script text. BuildFragmentContents regenerates the step as a comment line, a
 * $uninstallExePath assignment and an if (Test-Path) block around the call. Reading a region back
 * depends on the parsers accepting exactly what BuildFragmentContents writes.
 */
using System;
using SelraTix.Commons;
namespace SelraTix.AppDeployToolkit.V4;
public class RemoveExeUsingCommandLineScript : SelraTix.AppDeployToolkit.RemoveExeUsingCommandLineScript
{
    public RemoveExeUsingCommandLineScript(int level) 
        : base(level)
    { }

    public RemoveExeUsingCommandLineScript(RegionFragment region) 
        : base(region)
    {
        string rawScript = Fragment.Text;

        PsCommand command = new PsCommand(region, "Start-ADTProcess");

        ProductName = ProductNameParser.Read(rawScript);
        ProductVersion = ProductVersionParser.Read(rawScript);
        UninstallExePath = GetUninstallExePath(rawScript);
        Parameters = UnEscapeParameter(command.GetArgumentValue("-ArgumentList"));

        // Without -ErrorAction, ContinueOnError keeps the base value; with it, only
        // "SilentlyContinue" in any case sets true.
        if (command.HasArgument("-ErrorAction"))
        {
            var rawErrorAction = UnEscapeParameter(command.GetArgumentValue("-ErrorAction"));
            ContinueOnError = "SilentlyContinue".Equals(rawErrorAction, StringComparison.OrdinalIgnoreCase);
        }
    }

    protected override void BuildFragmentContents()
    {
        Fragment.Children.Add(new TextFragment($"{LeftPadding}#ProductName: {ProductName}; ProductVersion: {ProductVersion}"));
        Fragment.Children.Add(TextFragment.NewLine);
        // Quotes inside the path are escaped so it can sit in a double-quoted PowerShell literal.
        Fragment.Children.Add(new TextFragment(LeftPadding + "$uninstallExePath = \"" + ScriptUtils.EscapeString(UninstallExePath, "\"") + "\""));
        Fragment.Children.Add(TextFragment.NewLine);

        // Child block one level deeper than this step, holding the if line, the command and the
        // closing brace.
        CodeBlock hasMatchesBlock = new(Fragment.Depth + 1);
        Fragment.Children.Add(hasMatchesBlock);
        hasMatchesBlock.Children.Add(new TextFragment(LeftPadding + "if (Test-Path $uninstallExePath) {"));
        hasMatchesBlock.Children.Add(TextFragment.NewLine);

        PsCommand command = new(hasMatchesBlock, "Start-ADTProcess");
        command.AddCommandLast(true);
        command.AddCommandArgument("-FilePath", "$uninstallExePath");
        // -ArgumentList is omitted entirely when there are no parameters.
        if (Parameters.IsNotEmpty())
        {
            command.AddCommandArgument("-ArgumentList", "\"" + ScriptUtils.EscapeString(Parameters, "\"") + "\"");
        }
        if (ContinueOnError)
        {
            // The flag and its value are written together as the argument name, with an empty
            // value.
            command.AddCommandArgument("-ErrorAction SilentlyContinue", "");
        }

        hasMatchesBlock.Children.Add(TextFragment.NewLine);

        hasMatchesBlock.Children.Add(new TextFragment(LeftPadding + "}"));
    }
}
