/*
 * Extends the V4 session variables with V41 entries read from and written to the ADT session
 * hashtable. These are the processes-to-close list, available both parsed and as raw text, plus
 * three boolean flags. Each property forwards to a variable object built in the constructor over
 * the inherited AdtSession. Both views of AppProcessesToClose go through the same variable object,
 * so a write through one is seen by the other.
 */
using System.Collections.Generic;
using SelraTix.AppDeployToolkit.RegularExpressions;
using SelraTix.AppDeployToolkit.V4;

namespace SelraTix.AppDeployToolkit.V41
{
    public class AdtSessionVariables : V4.AdtSessionVariables, IAdtSessionVariables
    {
        private readonly AdtSessionAppProcessesToCloseVariable _appProcessesToCloseVariable;
        private readonly V4.AdtSessionBoolVariable _requireAdminVariable;
        private readonly V4.AdtSessionBoolVariable _noOobeDetectionVariable;
        private readonly V4.AdtSessionBoolVariable _noSessionDetectionVariable;

        /// <summary>
        /// The pattern matches the SuppressRebootPassThru switch declaration with an optional =
        /// $true or = $false and a trailing comma. Group 2, the optional assignment, is the part
        /// handed to BooleanAssignmentTransformation.
        /// </summary>
        protected override RegexGroupParser<bool> SuppressRebootPassThruParser { get; } =
            new(
                @"(\[System\.Management\.Automation\.SwitchParameter\]\s*\$SuppressRebootPassThru)(\s*=\s*(?:\$true|\$false))?,?",
                [2],
                typeof(BooleanAssignmentTransformation));

        public AdtSessionVariables(RootFragment rootFragment)
            : base(rootFragment)
        {
            // The variable objects are built from AdtSession, which the base constructor has
            // already set up.
            _appProcessesToCloseVariable = new AdtSessionAppProcessesToCloseVariable(AdtSession);
            _requireAdminVariable = new V4.AdtSessionBoolVariable(AdtSession, "RequireAdmin", true);
            _noOobeDetectionVariable = new V4.AdtSessionBoolVariable(AdtSession, "NoOobeDetection", true);
            _noSessionDetectionVariable = new V4.AdtSessionBoolVariable(AdtSession, "NoSessionDetection", true);
        }

        public IReadOnlyList<AppProcessToClose> AppProcessesToClose
        {
            get => _appProcessesToCloseVariable.Value;
            set => _appProcessesToCloseVariable.Value = value;
        }

        /// <summary>
        /// This gives the raw text of the same entry; a value set here is written unformatted, and
        /// the list view parses it again on its next read.
        /// </summary>
        public string AppProcessesToCloseAsString
        {
            get => _appProcessesToCloseVariable.RawValue;
            set => _appProcessesToCloseVariable.RawValue = value;
        }

        public bool RequireAdmin
        {
            get => _requireAdminVariable.Value;
            set => _requireAdminVariable.Value = value;
        }

        public bool NoOobeDetection
        {
            get => _noOobeDetectionVariable.Value;
            set => _noOobeDetectionVariable.Value = value;
        }

        public bool NoSessionDetection
        {
            get => _noSessionDetectionVariable.Value;
            set => _noSessionDetectionVariable.Value = value;
        }
    }
}
