/*
 * Adds the V42 session hashtable entries TerminalServerMode and DisableLogging on top of the V41
 * set. It overrides the inherited IsTerminalServerMode and DisableLogging properties to read and
 * write these entries as boolean variables over AdtSession.
 */
using SelraTix.AppDeployToolkit.V4;

namespace SelraTix.AppDeployToolkit.V42
{
    internal class AdtSessionVariables : V41.AdtSessionVariables
    {
        private readonly V4.AdtSessionBoolVariable _terminalServerModeVariable;
        private readonly V4.AdtSessionBoolVariable _disableLoggingVariable;

        public AdtSessionVariables(RootFragment rootFragment) : base(rootFragment)
        {
            // These entries are added after the base constructor has set up AdtSession and the V41
            // entries.
            _terminalServerModeVariable = new V4.AdtSessionBoolVariable(AdtSession, "TerminalServerMode", true);
            _disableLoggingVariable = new V4.AdtSessionBoolVariable(AdtSession, "DisableLogging", true);
        }

        public override bool IsTerminalServerMode
        {
            get => _terminalServerModeVariable.Value;
            set => _terminalServerModeVariable.Value = value;
        }

        public override bool DisableLogging
        {
            get => _disableLoggingVariable.Value;
            set => _disableLoggingVariable.Value = value;
        }
    }
}
