/*
 * Locates the $adtSession hashtable in a parsed script and exposes its settings through regex
 * parsers and the ForceWimDetection session variable. The constructor scans the root's top-level
 * children for a hashtable directly preceded by text matching the $adtSession assignment. If none
 * is found, it falls back to an empty table. Settings such as DeployMode come from typed param
 * declarations, while app metadata comes from keys inside the $adtSession literal.
 */
using System.Text.RegularExpressions;
using SelraTix.AppDeployToolkit.RegularExpressions;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.V4
{
    /// <summary>
    /// Session variables of an ADT 4 script, read from the <c>$adtSession</c> hashtable
    /// and the script parameters.
    /// </summary>
    public partial class AdtSessionVariables : SelraTix.AppDeployToolkit.AdtSessionVariables, IAdtSessionVariables
    {
        private readonly HashTable _adtSession;
        private readonly AdtSessionBoolVariable _forceWimDetectionVariable;

        public AdtSessionVariables(RootFragment rootFragment)
        {
            // Get the 'adtSession' hashtable.
            ITextFragment? prev = null;
            foreach (ITextFragment item in rootFragment.Children) {
                // Only the fragment directly before each hashtable is tested, after trimming
                // leading whitespace, for example "$adtSession = " followed by "@{...}". The first
                // match wins.
                if (item is HashTable hashTable && prev is TextFragment prevTextFragment && prevTextFragment.Text.IsNotEmpty() && AdtSessionAssignmentMatcher().IsMatch(prevTextFragment.Text.TrimStart())) {
                    _adtSession = hashTable;
                    break;
                }
                prev = item;
            }
            // The fallback table holds only "@{" and "}" and is not added to rootFragment, so
            // values set on it do not appear in the parsed script.
            if (_adtSession == null) {
                _adtSession = new HashTable(1);
                _adtSession.Children.Add(new TextFragment("@{"));
                _adtSession.Children.Add(new TextFragment("}"));
            }
            // Initialize other variables.
            _forceWimDetectionVariable = new AdtSessionBoolVariable(_adtSession, "ForceWimDetection", true);
        }

        /// <summary>
        /// Gets or sets the optional <c>ForceWimDetection</c> session variable.
        /// </summary>
        public bool ForceWimDetection {
            // The variable is optional with default "$false". Setting false removes the
            // ForceWimDetection line, and reading it while absent returns false.
            get => _forceWimDetectionVariable.Value;
            set => _forceWimDetectionVariable.Value = value;
        }

        protected HashTable AdtSession => _adtSession;

        /// <summary>
        /// In each pattern, group 2 captures the optional "= value" part, and that is the group
        /// index passed as [2].
        /// </summary>
        protected override RegexGroupParser<string> DeployModeParser { get; } = new RegexGroupParser<string>(@"(\[System\.String\]\$DeployMode)(\s*=\s*(?:(?:'.*')|(?:"".*"")))?(,|\s*$)", [2], typeof(StringAssignmentTransformation));

        /// <summary>
        /// The parsed switch is $AllowRebootPassThru, and it is paired with
        /// InvertedBooleanAssignmentTransformation rather than the plain boolean transformation
        /// used for TerminalServerMode.
        /// </summary>
        protected override RegexGroupParser<bool> SuppressRebootPassThruParser { get; } = new RegexGroupParser<bool>(@"(\[System\.Management\.Automation\.SwitchParameter\]\s*\$AllowRebootPassThru)(\s*=\s*(?:\$true|\$false))?(,|\s*$)", [2], typeof(InvertedBooleanAssignmentTransformation));

        /// <summary>
        /// Unlike the DeployMode and AllowRebootPassThru patterns, this one ends with an optional
        /// comma instead of requiring a comma or line end, so it also matches when more text
        /// follows the name.
        /// </summary>
        protected override RegexGroupParser<bool> IsTerminalServerModeParser { get; } = new RegexGroupParser<bool>(@"(\[System\.Management\.Automation\.SwitchParameter\]\s*\$TerminalServerMode)(\s*=\s*(?:\$true|\$false))?,?", [2], typeof(BooleanAssignmentTransformation));

        /// <summary>
        /// The lazy [\s\S]*? lets the match cross newlines from "$adtSession = @{" to the first
        /// AppName key followed by '='. The value must be quoted, and the greedy .* inside the
        /// quotes runs to the last matching quote on that line.
        /// </summary>
        protected override RegexGroupParser<string> AppNameParser { get; } = new RegexGroupParser<string>(@"\$adtSession\s*=\s*@\{[\s\S]*?(AppName)(\s*=\s*(?:(?:'.*')|(?:"".*"")))", [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));

        protected override RegexGroupParser<string> AppVersionParser { get; } = new RegexGroupParser<string>(@"\$adtSession\s*=\s*@\{[\s\S]*?(AppVersion)(\s*=\s*(?:(?:'.*')|(?:"".*"")))", [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));

        protected override RegexGroupParser<string> AppVendorParser { get; } = new RegexGroupParser<string>(@"\$adtSession\s*=\s*@\{[\s\S]*?(AppVendor)(\s*=\s*(?:(?:'.*')|(?:"".*"")))", [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));

        protected override RegexGroupParser<string> AppArchitectureParser { get; } = new RegexGroupParser<string>(@"\$adtSession\s*=\s*@\{[\s\S]*?(AppArch)(\s*=\s*(?:(?:'.*')|(?:"".*"")))", [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));

        protected override RegexGroupParser<string> AppLanguageParser { get; } = new RegexGroupParser<string>(@"\$adtSession\s*=\s*@\{[\s\S]*?(AppLang)(\s*=\s*(?:(?:'.*')|(?:"".*"")))", [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));

        protected override RegexGroupParser<string> AppRevisionParser { get; } = new RegexGroupParser<string>(@"\$adtSession\s*=\s*@\{[\s\S]*?(AppRevision)(\s*=\s*(?:(?:'.*')|(?:"".*"")))", [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));

        protected override RegexGroupParser<string> AppScriptDateParser { get; } = new RegexGroupParser<string>(@"\$adtSession\s*=\s*@\{[\s\S]*?(AppScriptDate)(\s*=\s*(?:(?:'.*')|(?:"".*"")))", [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));

        protected override RegexGroupParser<string> AppScriptAuthorParser { get; } = new RegexGroupParser<string>(@"\$adtSession\s*=\s*@\{[\s\S]*?(AppScriptAuthor)(\s*=\s*(?:(?:'.*')|(?:"".*"")))", [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));

        protected override RegexGroupParser<string> DeployAppScriptVersionParser { get; } = new RegexGroupParser<string>(@"\$adtSession\s*=\s*@\{[\s\S]*?(DeployAppScriptVersion)(\s*=\s*(?:(?:'.*')|(?:"".*"")))", [2], typeof(StringAssignmentWithNullAsEmptyStringTransformation));

        protected override RegexGroupParser<bool> DisableLoggingParser { get; } = new RegexGroupParser<bool>(@"(\[System\.Management\.Automation\.SwitchParameter\]\s*\$DisableLogging)(\s*=\s*(?:\$true|\$false))?,?", [2], typeof(BooleanAssignmentTransformation));

        /// <summary>
        /// The pattern is anchored at the start, which is why the constructor trims leading
        /// whitespace before testing. Only "$adtSession" and '=' are required; whatever follows is
        /// ignored.
        /// </summary>
        [GeneratedRegex(@"^\$adtSession\s*=", RegexOptions.Compiled)]
        private static partial Regex AdtSessionAssignmentMatcher();
    }
}
