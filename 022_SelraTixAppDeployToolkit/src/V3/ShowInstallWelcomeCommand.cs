/*
 * Exposes the Show-InstallationWelcome call in an owning fragment as typed properties, each read
 * from or written to one of the command's arguments. Switch-style options map to the presence of a
 * bare argument, and numeric ones read a missing or non-numeric value as 0. The close-apps
 * countdown lives in either -CloseAppsCountdown or -ForceCloseAppsCountdown, chosen by
 * IsForceCountdownTime. Because CountdownTime follows whichever of those is present,
 * IsForceCountdownTime should be set before CountdownTime.
 */
using System;
using System.Collections.Generic;
using SelraTix.AppDeployToolkit.RegularExpressions;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.V3
{
    public class ShowInstallWelcomeCommand : PsCommand, IShowInstallWelcomeCommand
    {
        #region Constructors
        public const string CommandName = "Show-InstallationWelcome";

        public ShowInstallWelcomeCommand(CompositeTextFragment ownerFragment, IReadOnlyCollection<string> commandOrder)
            : base(ownerFragment, "Show-InstallationWelcome", commandOrder)
        {
        }
        #endregion

        #region Properties
     
        public bool ShowInstallationWelcome 
        {
            get { return CommandLine is not null; }
            set
            {
                if (value)
                {
                    AddCommand();
                }
                else
                {
                    RemoveCommand();
                }
            }
        }

        public string ProcessesToClose
        {
            get
            {
                // The -CloseApps value is returned with its enclosing quotes removed.
                return ScriptUtils.UnEncloseString(GetArgumentValue("-CloseApps"));
            }

            set
            {
                // An empty or null list removes -CloseApps; any other value is wrapped in single
                // quotes with no separate escaping step.
                if (value.IsEmpty())
                {
                    RemoveCommandArgument("-CloseApps");
                }
                else
                {
                    string val = ScriptUtils.EncloseString(value, "'");
                    UpdateCommandArgument("-CloseApps", val);
                }
            }
        }

        public int CountdownTime
        {
            get
            {
                string arg = "-CloseAppsCountdown";

                // -ForceCloseAppsCountdown takes precedence whenever it is present.
                if (IsForceCountdownTime)
                {
                    arg = "-ForceCloseAppsCountdown";
                }

                string val = GetArgumentValue(arg);

                return val.IsNumeric() ? val.ToInt() : 0;
            }

            set
            {
                string arg = "-CloseAppsCountdown";

                if (IsForceCountdownTime)
                {
                    arg = "-ForceCloseAppsCountdown";
                }

                // Writes to whichever countdown argument is present now, so after a mode switch
                // the value goes to the new argument.
                UpdateCommandArgument(arg, value.ToString());
            }
        }

        public bool IsForceCountdownTime
        {
            get { return HasArgument("-ForceCloseAppsCountdown"); }
            set
            {
                if (value)
                {
                    // CountdownTime is read before the old argument is removed, so switching modes
                    // carries over the previous countdown.
                    int countdown = CountdownTime;
                    RemoveCommandArgument("-CloseAppsCountdown");
                    AddCommandArgument("-ForceCloseAppsCountdown", countdown.ToString());
                }
                else
                {
                    // Mirror of the branch above: the forced value moves back to
                    // -CloseAppsCountdown.
                    int countdown = CountdownTime;
                    RemoveCommandArgument("-ForceCloseAppsCountdown");
                    AddCommandArgument("-CloseAppsCountdown", countdown.ToString());
                }
            }
        }

        public bool AllowDefer
        {
            get { return HasArgument("-AllowDefer"); }
            set
            {
                if (value)
                {
                    AddCommandArgument("-AllowDefer");
                }
                else
                {
                    RemoveCommandArgument("-AllowDefer");
                }
            }
        }

        public bool AllowDeferCloseApps
        {
            get { return HasArgument("-AllowDeferCloseApps"); }
            set
            {
                if (value)
                {
                    AddCommandArgument("-AllowDeferCloseApps");
                }
                else
                {
                    RemoveCommandArgument("-AllowDeferCloseApps");
                }
            }
        }

        public int DeferTimes
        {
            get
            {
                string val = GetArgumentValue("-DeferTimes");
                return val.IsNumeric() ? val.ToInt() : 0;
            }
            set
            {
                // A zero or negative count removes -DeferTimes.
                if (value > 0)
                {
                    UpdateCommandArgument("-DeferTimes", value.ToString());
                }
                else
                {
                    RemoveCommandArgument("-DeferTimes");
                }
            }
        }

        public bool MinimizeWindows
        {
            get
            {
                bool exists = HasArgument("-MinimizeWindows");
                string val = GetArgumentValue("-MinimizeWindows");
                // Defaults to true: an absent argument, a bare -MinimizeWindows and "$true" all
                // read as true. The comparison is ordinal and case-sensitive, so "$True" reads as
                // false.
                return !exists || val.IsEmpty() || "$true".Equals(val);                
            }
            // The setter always writes an explicit $true or $false, so a default-true reading
            // becomes an explicit argument.
            set { UpdateCommandArgument("-MinimizeWindows", $"${value.ToString().ToLower()}"); }

        }

        public bool BlockExecution 
        {
            get { return HasArgument("-BlockExecution"); }
            set 
            {
                if (value)
                {
                    AddCommandArgument("-BlockExecution");
                }
                else
                {
                    RemoveCommandArgument("-BlockExecution");
                }
            }
        }
        #endregion
    }
}
