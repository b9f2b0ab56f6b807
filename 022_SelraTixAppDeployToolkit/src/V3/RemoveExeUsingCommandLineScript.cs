/*
 * Maps the V3 script block that uninstalls an executable to the properties of the shared
 * RemoveExeUsingCommandLineScript and back. The region constructor parses product name and
 * version, the uninstall path and the Execute-Process arguments out of existing text.
 * BuildFragmentContents regenerates the block as a comment line, a $uninstallExePath assignment
 * and an if (Test-Path ...) block wrapping Execute-Process.
 */
using System;
using SelraTix.AppDeployToolkit;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.V3;

/// <summary>
/// This is how removing an exe is scripted in v3.8.*
/// </summary>
/// <example>
/// # ProductCode: None; ProductName: 7-Zip 19.00 (x64 edition); ProductVersion: 19.0.0
/// $uninstallExePath = "C:\Program Files\7-Zip\Uninstall.exe"
/// if (Test-Path $uninstallExePath) {
///     Execute-Process -Path $uninstallExePath -Parameters  -ContinueOnError $true
/// }
/// </example>
public class RemoveExeUsingCommandLineScript : SelraTix.AppDeployToolkit.RemoveExeUsingCommandLineScript
{
    public RemoveExeUsingCommandLineScript(int level) : base(level) { }

    /// <summary>
    /// ContinueOnError is assigned only when the argument is present, otherwise it keeps the value
    /// left by the base constructor; any value other than $true, compared case-insensitively, reads
    /// as false.
    /// </summary>
    public RemoveExeUsingCommandLineScript(RegionFragment region) : base(region)
    {
        string text = Fragment.Text;
        PsCommand command = new PsCommand(region, "Execute-Process");

        ProductName = ProductNameParser.Read(text);
        ProductVersion = ProductVersionParser.Read(text);
        UninstallExePath = GetUninstallExePath(text);
        Parameters = UnEscapeParameter(command.GetArgumentValue("-Parameters"));

        if (command.HasArgument("-ContinueOnError"))
        {
            string val = command.GetArgumentValue("-ContinueOnError");
            ContinueOnError = "$true".Equals(val, StringComparison.OrdinalIgnoreCase);
        }
    }


    protected override void BuildFragmentContents()
    {
        Fragment.Children.Add(new TextFragment($"{LeftPadding}#ProductName: {ProductName}; ProductVersion: {ProductVersion}"));
        Fragment.Children.Add(TextFragment.NewLine);
        Fragment.Children.Add(new TextFragment($@"{LeftPadding}$uninstallExePath = ""{ScriptUtils.EscapeString(UninstallExePath)}"""));
        Fragment.Children.Add(TextFragment.NewLine);

        // The block is one level deeper than the fragment; the command is created on it after the
        // opening if line and before the closing brace, which places Execute-Process inside the
        // braces.
        CodeBlock block = new CodeBlock(Fragment.Depth + 1);
        Fragment.Children.Add(block);
        block.Children.Add(new TextFragment($"{LeftPadding}if (Test-Path $uninstallExePath) {{"));
        block.Children.Add(TextFragment.NewLine);

        PsCommand cmd = new PsCommand(block, "Execute-Process");
        cmd.AddCommandLast(true);
        cmd.AddCommandArgument("-Path", "$uninstallExePath");

        // Empty Parameters leave out -Parameters entirely; non-empty ones are escaped and wrapped
        // in double quotes.
        if (Parameters.IsNotEmpty())
        {
            cmd.AddCommandArgument("-Parameters", @$"""{ScriptUtils.EscapeString(Parameters)}""");
        }

        if (ContinueOnError)
        {
            cmd.AddCommandArgument("-ContinueOnError $true");
        }

        block.Children.Add(TextFragment.NewLine);
        block.Children.Add(new TextFragment($"{LeftPadding}}}"));
    }

}
