/*
 * Reads and rewrites an uninstall step that calls Uninstall-ADTApplication with an MSI product
 * code. The region constructor reads name and version from the step's text through the parsers,
 * and the product code, extra arguments and error action from the command. BuildFragmentContents
 * writes a comment line and then the command.
 */
using System;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.V4;
/// <summary>
/// Remove application by using Product Code.
/// </summary>
public class RemoveMsiUsingProductCodeScript : SelraTix.AppDeployToolkit.RemoveMsiUsingProductCodeScript
{
    public RemoveMsiUsingProductCodeScript(int level) : base(level)
    { }

    public RemoveMsiUsingProductCodeScript(RegionFragment region) : base(region)
    {
        string rawScript = Fragment.Text;

        PsCommand command = new PsCommand(region, "Uninstall-ADTApplication");

        ProductName = ProductNameParser.Read(rawScript);
        ProductVersion = ProductVersionParser.Read(rawScript);
        ProductCode = UnEscapeParameter(command.GetArgumentValue("-ProductCode"));
        Parameters = UnEscapeParameter(command.GetArgumentValue("-AdditionalArgumentList"));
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

        // The MSI application type is part of the command text itself, so it is written every
        // time.
        PsCommand command = new PsCommand(Fragment, "Uninstall-ADTApplication -ApplicationType \"MSI\"");
        command.AddCommandLast(true);

        // The product code is wrapped in quotes without escaping, unlike Parameters below.
        command.AddCommandArgument("-ProductCode", "\"" + ProductCode + "\"");
        if (Parameters.IsNotEmpty())
        {
            command.AddCommandArgument("-AdditionalArgumentList", "\"" + ScriptUtils.EscapeString(Parameters, "\"") + "\"");
        }        
        if (ContinueOnError)
        {
            command.AddCommandArgument("-ErrorAction SilentlyContinue", "");
        }
    }
}
