using SelraTix.Commons;

using SelraTix.AppDeployToolkit.RegularExpressions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SelraTix.AppDeployToolkit.V3
{
    /// <summary>
    /// This is how removing MSI installs using product name is scripted in v3.8.*
    /// </summary>
    /// <example>
    /// # ProductName: Citrix Workspace*
    /// Remove-MSIApplications -Name 'Citrix Workspace*' -Exact -ContinueOnError $true -FilterApplication @(@("Publisher", "Cisco Systems, Inc.", "Contains"), @("Publisher", "Cisco Systems, Inc.", "Contains")) -ExcludeFromUninstall @(@("DisplayName", "Cisco Systems VPN Adapter for 64-bit Windows", "Contains"), @("DisplayName", "Cisco Systems VPN Adapter for 64-bit Windows", "Contains"))
    /// </example>
    /// <example>
    /// # ProductName: Mozilla Firefox*
    /// Remove-MSIApplications -Name 'Mozilla Firefox*' -Exact -ContinueOnError $true
    /// </example>
    /// <example>
    /// # ProductName: Dell SupportAssist Client Application
    /// $filterApplication = @(, @("DisplayName", "Dell SupportAssist Client Application", "Contains") )
    /// Remove-MSIApplications -Name 'Dell SupportAssist Client Application' -ContinueOnError $true -FilterApplication $filterApplication
    /// </example>
    public partial class RemoveMsiUsingProductNameScript : SelraTix.AppDeployToolkit.RemoveMsiUsingProductNameScript, IRemoveMsiUsingProductNameScript
    {
        /// <summary>
        /// Group 2 holds everything after '=' up to the end of the line; an assignment with nothing
        /// on that line leaves group 2 empty, and the filter list then reads as empty.
        /// </summary>
        private static readonly RegexGroupParser<string> FilterApplicationParser = new RegexGroupParser<string>(@"\$filterApplication\s*=(\s*?(?=\r|\n)|\s*(.*[^\r\n]))", new[] { 2 });
        private static readonly RegexGroupParser<string> ExcludeFromUninstallParser = new RegexGroupParser<string>(@"\$excludeFromUninstall\s*=(\s*?(?=\r|\n)|\s*(.*[^\r\n]))", new[] { 2 });

        #region Fields
        private bool _exact;
        private List<RemoveMsiUsingProductNameFilterScript> _includedApplications;
        private List<RemoveMsiUsingProductNameFilterScript> _excludedApplications;
        #endregion

        #region Constructors

        public RemoveMsiUsingProductNameScript(int level) : base(level)
        {
            IncludedApplications = new List<RemoveMsiUsingProductNameFilterScript>();
            ExcludedApplications = new List<RemoveMsiUsingProductNameFilterScript>();
        }

        public RemoveMsiUsingProductNameScript(RegionFragment region) : base(region)
        {
            PsCommand command = new PsCommand(region, "Remove-MSIApplications");

            ProductName = UnEscapeParameter(command.GetArgumentValue("-Name"));
            // -Exact is a switch, so its presence alone sets Exact and any value after it is
            // ignored.
            Exact = command.HasArgument("-Exact");
            var exists = command.HasArgument("-ContinueOnError");
            var val = command.GetArgumentValue("-ContinueOnError");
            // Both the switch and a literal $true (any case) are required; a bare -ContinueOnError
            // or $false reads as false.
            ContinueOnError = ("$true".Equals(val, StringComparison.OrdinalIgnoreCase) && exists);
            Parameters = UnEscapeParameter(command.GetArgumentValue("-AddParameters"));

            string text = region.Text;
            // Filters come from the $filterApplication and $excludeFromUninstall assignment lines,
            // not from the command arguments, which refer to those variables.
            IncludedApplications = ReadFilters(text, FilterApplicationParser);
            ExcludedApplications = ReadFilters(text, ExcludeFromUninstallParser);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether or not to match the application name in the registry exactly. Default: false
        /// </summary>
        public bool Exact
        {
            get { return _exact; }
            set { _exact = value; }
        }

        /// <summary>
        /// Gets or sets a collection of application property filters to include in filtering MSI removal. Default: null
        /// </summary>
        public List<RemoveMsiUsingProductNameFilterScript> IncludedApplications
        {
            get { return _includedApplications; }
            set { _includedApplications = value; }
        }

        /// <summary>
        /// Gets or sets a collection of application property filters to exclude from the MSI removal using filtering criteria. Default: null
        /// </summary>
        public List<RemoveMsiUsingProductNameFilterScript> ExcludedApplications
        {
            get { return _excludedApplications; }
            set { _excludedApplications = value; }
        }
        #endregion

        #region Methods
        protected override void BuildFragmentContents()
        {
            Fragment.Children.Add(new TextFragment($"{LeftPadding}#ProductName: {ProductName}"));
            Fragment.Children.Add(TextFragment.NewLine);

            // The variable assignments are written before the command because the command refers
            // to $filterApplication and $excludeFromUninstall by name.
            string filterApplication = BuildApplicationFilterString(IncludedApplications);
            if (filterApplication.IsNotEmpty())
            {
                Fragment.Children.Add(new TextFragment($"{LeftPadding}$filterApplication = {filterApplication}"));
                Fragment.Children.Add(TextFragment.NewLine);
            }

            string excludeFromUninstall = BuildApplicationFilterString(ExcludedApplications);
            if (excludeFromUninstall.IsNotEmpty())
            {
                Fragment.Children.Add(new TextFragment($"{LeftPadding}$excludeFromUninstall = {excludeFromUninstall}"));
                Fragment.Children.Add(TextFragment.NewLine);
            }

            PsCommand cmd = new PsCommand(Fragment, "Remove-MSIApplications");
            cmd.AddCommandLast(true);
            // The name is written double-quoted and escaped, although scripts read in may have
            // used single quotes.
            cmd.AddCommandArgument("-Name", @$"""{ScriptUtils.EscapeString(ProductName)}""");

            if (Exact)
            {
                cmd.AddCommandArgument("-Exact");
            }

            if (ContinueOnError)
            {
                cmd.AddCommandArgument("-ContinueOnError $true");
            }

            if (Parameters.IsNotEmpty())
            {
                cmd.AddCommandArgument("-AddParameters", @$"""{ScriptUtils.EscapeString(Parameters)}""");
            }

            if (filterApplication.IsNotEmpty())
            {
                cmd.AddCommandArgument("-FilterApplication", $"$filterApplication");
            }

            if (excludeFromUninstall.IsNotEmpty())
            {
                cmd.AddCommandArgument("-ExcludeFromUninstall", "$excludeFromUninstall");
            }
        }

        private static string BuildApplicationFilterString(List<RemoveMsiUsingProductNameFilterScript> filters)
        {
            // A null return means "no filter", so the caller writes neither the variable nor the
            // matching argument. A null list would throw here, and the int-level constructor
            // always sets empty lists.
            if (filters.Count == 0)
            {
                return null;
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("@(");

            // With one entry the output is @(, @("DisplayName", "x", "Contains")). The leading
            // comma keeps PowerShell from flattening a single inner array into its three strings.
            if (filters.Count == 1)
            {
                sb.Append(", "); // prepare as multiple items for ps to recognize it as an array
            }

            for (int i = 0; i < filters.Count; ++i)
            {
                var filter = filters[i];
                string val;

                // Is64BitApplication holds a PowerShell boolean such as $true, so it is written
                // bare; quoting it would turn it into a string.
                if (filter.Property == RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterProperty.Is64BitApplication)
                {
                    val = filter.Value;
                }
                else
                {
                    val = @$"""{ScriptUtils.EscapeString(filter.Value)}""";
                }

                sb.Append($@"@(""{filter.Property}"", {val}, ""{filter.MatchType}"")");

                if (i < filters.Count - 1)
                {
                    sb.Append(", ");
                }
            }

            sb.Append(')');

            return sb.ToString();
        }

        private static List<RemoveMsiUsingProductNameFilterScript> ReadFilters(string text, RegexGroupParser<string> parser)
        {
            List<RemoveMsiUsingProductNameFilterScript> filters = new List<RemoveMsiUsingProductNameFilterScript>();

            var filterText = parser.Read(text);
            if (filterText.IsEmpty())
            {
                return filters;
            }

            // box it for split
            // convert from: 
            //   @(, @("DisplayVersion", "16.*", "WildCard"), @("DisplayVersion", "16.*", "WildCard"), @("DisplayVersion", "16.*", "WildCard"), @("DisplayVersion", "16.*", "WildCard"), @("DisplayVersion", "16.*", "WildCard"), @("DisplayVersion", "16.*", "WildCard"))
            // to
            //   @("DisplayVersion", "16.*", "WildCard"), @("DisplayVersion", "16.*", "WildCard"), @("DisplayVersion", "16.*", "WildCard"), @("DisplayVersion", "16.*", "WildCard"), @("DisplayVersion", "16.*", "WildCard"), @("DisplayVersion", "16.*", "WildCard")
            filterText = filterText.Trim().TrimStart("@(".ToCharArray()).TrimStart(',').TrimEnd(')');

            // Splits on ')' followed by a comma and '@', so entries stay whole even when a value
            // holds a comma inside quotes. The bracket and '@' at the split point are consumed.
            string[] entries = PsArraySplitRegex().Split(filterText);

            foreach (var entry in entries)
            {
                // convert from: 
                //   @("DisplayVersion", "16.*", "WildCard")
                // to
                //   "DisplayVersion", "16.*", "WildCard"
                string[] evaledFilter = Regex.Matches(entry.Trim().TrimStart("@(".ToCharArray()).TrimEnd(')'), @"(?:""(?:`.|[^""`])*""|[^,""])+").Select(m => m.Value).ToArray();

                filters.Add(new RemoveMsiUsingProductNameFilterScript
                {
                    Property = ParsePsArrayValueToEnum<RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterProperty>(evaledFilter, 0),
                    Value = ParsePsArrayValueToString(evaledFilter, 1),
                    MatchType = ParsePsArrayValueToEnum<RemoveMsiUsingProductNameFilterScript.RemoveMsiUsingProductNameFilterMatchType>(evaledFilter, 2),
                });
            }

            return filters;
        }

        /// <summary>
        /// Returns null when the slot is missing or the text is not a member name; Enum.TryParse
        /// also accepts numeric strings.
        /// </summary>
        private static T? ParsePsArrayValueToEnum<T>(string[] values, int index) where T : struct
        {
            var valString = ParsePsArrayValueToString(values, index);

            if (!Enum.TryParse(valString, out T result))
            {
                return null;
            }

            return result;
        }

        private static string ParsePsArrayValueToString(string[] values, int index)
        {
            // Entries with fewer than three elements yield null for the missing slots instead of
            // throwing.
            if (values.Length <= index)
            {
                return null;
            }

            return UnEscapeParameter(values[index]?.Trim());
        }

        /// <summary>
        /// Json object array serialized as a Ps array:
        ///  @( @("Publisher","Cisco Systems, Inc.","Contains"), @("Publisher","Cisco Systems, Inc.","Contains") )
        /// </summary>
        [GeneratedRegex("\\),\\s*@")]
        private static partial Regex PsArraySplitRegex();
        #endregion
    }
}
