using System;
using SelraTix.AppDeployToolkit;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.V3;

/// <summary>
/// This is how removing an msi is scripted in v3.8.*
/// </summary>
/// <example>
/// # ProductCode: {6A4E10TH-A3F6-45J0-H09T-5D165HT8F865}; ProductName: Mozilla Maintenance Service; ProductVersion: 100.0.1
/// Execute-MSI -Action "Uninstall" -Path "{6A4E10TH-A3F6-45J0-H09T-5D165HT8F865}"
/// </example>
/// <example>
/// # ProductCode: {819AY2K5-26I2-4T2Z-802J-A309EXAFAEE9}; ProductName: Dell SupportAssist Remediation; ProductVersion: 3.11.0.11    
/// Execute-MSI -Action "Uninstall" -Path "{819AY2K5-26I2-4T2Z-802J-A309EXAFAEE9}" -ContinueOnError $true      
/// </example>
public class RemoveMsiUsingProductCodeScript : SelraTix.AppDeployToolkit.RemoveMsiUsingProductCodeScript
{
    public RemoveMsiUsingProductCodeScript(int level) : base(level) { }

    public RemoveMsiUsingProductCodeScript(RegionFragment region) : base(region)
    {
        string text = Fragment.Text;
        PsCommand command = new PsCommand(region, "Execute-MSI");

        ProductName = ProductNameParser.Read(text);
        ProductVersion = ProductVersionParser.Read(text);
        // The product code is written back quoted but not escaped, so a value read here is assumed
        // to hold no quote characters.
        ProductCode = UnEscapeParameter(command.GetArgumentValue("-Path"));
        Parameters = UnEscapeParameter(command.GetArgumentValue("-AddParameters"));

        if (command.HasArgument("-ContinueOnError"))
        {
            string val = command.GetArgumentValue("-ContinueOnError");
            // Only a literal $true, in any letter case, enables ContinueOnError; any other value
            // leaves the default.
            ContinueOnError = "$true".Equals(val, StringComparison.OrdinalIgnoreCase);
        }
    }

    
    protected override void BuildFragmentContents()
    {
        Fragment.Children.Add(new TextFragment($"{LeftPadding}#ProductName: {ProductName}; ProductVersion: {ProductVersion}"));
        Fragment.Children.Add(TextFragment.NewLine);

        // The fixed -Action "Uninstall" is part of the command name, so it always comes right
        // after Execute-MSI and before any added arguments.
        PsCommand cmd = new PsCommand(Fragment, "Execute-MSI -Action \"Uninstall\"");
        cmd.AddCommandLast(true);
        cmd.AddCommandArgument("-Path", $"\"{ProductCode}\"");

        if (Parameters.IsNotEmpty())
        {
            // Extra msiexec parameters are escaped for a double-quoted PowerShell string and are
            // left out entirely when empty.
            cmd.AddCommandArgument("-AddParameters", @$"""{ScriptUtils.EscapeString(Parameters)}""");
        }

        if (ContinueOnError)
        {
            cmd.AddCommandArgument("-ContinueOnError $true");
        }
    }

}
