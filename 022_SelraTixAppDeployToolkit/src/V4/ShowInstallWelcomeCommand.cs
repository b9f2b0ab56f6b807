/*
 * Edits the Show-ADTInstallationWelcome call of a script phase: whether it exists, which processes
 * it closes, the close countdown, deferral options, window minimizing and execution blocking. Each
 * property reads or writes one switch or named argument through the PsCommand base. The countdown
 * is stored under either -CloseProcessesCountdown or -ForceCloseProcessesCountdown, and
 * IsForceCountdownTime decides which. CountdownTime and IsForceCountdownTime therefore share that
 * state, and the argument name in use depends on the force flag.
 */
using System.Collections.Generic;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.V4
{
    public class ShowInstallWelcomeCommand : PsCommand, IShowInstallWelcomeCommand
    {
        public const string CommandName = "Show-ADTInstallationWelcome";

        public ShowInstallWelcomeCommand(CompositeTextFragment ownerFragment,
            IReadOnlyCollection<string> commandOrder)
            : base(ownerFragment, CommandName, commandOrder)
        {
        }

        public bool ShowInstallationWelcome
        {
            get => CommandLine != null;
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
            get => GetArgumentValue("-CloseProcesses");
            set
            {
                // An empty value removes -CloseProcesses; any other text is written exactly as
                // given, with no quoting added.
                if (value.IsEmpty())
                {
                    RemoveCommandArgument("-CloseProcesses");
                }
                else
                {
                    UpdateCommandArgument("-CloseProcesses", value);
                }
            }
        }

        public int CountdownTime
        {
            get
            {
                // The value lives under whichever name the force flag selects, so reading makes
                // the same choice as writing.
                var name = "-CloseProcessesCountdown";
                if (IsForceCountdownTime)
                {
                    name = "-ForceCloseProcessesCountdown";
                }

                var value = GetArgumentValue(name);
                return value.IsNumeric() ? value.ToInt() : 0;
            }
            set
            {
                var name = "-CloseProcessesCountdown";
                if (IsForceCountdownTime)
                {
                    name = "-ForceCloseProcessesCountdown";
                }

                // A countdown of 0 removes the argument, and a missing value reads back as 0, so 0
                // means no countdown.
                if (value == 0)
                {
                    RemoveCommandArgument(name);
                }
                else
                {
                    UpdateCommandArgument(name, value.ToString());
                }
            }
        }

        public bool IsForceCountdownTime
        {
            get => HasArgument("-ForceCloseProcessesCountdown");
            set
            {
                // The value is read before the switch, while it is still under the old name; e.g.
                // with -CloseProcessesCountdown 60, setting true writes
                // -ForceCloseProcessesCountdown 60.
                var countdown = CountdownTime;
                if (value)
                {
                    RemoveCommandArgument("-CloseProcessesCountdown");
                    AddCommandArgument("-ForceCloseProcessesCountdown", countdown.ToString());
                }
                else
                {
                    RemoveCommandArgument("-ForceCloseProcessesCountdown");
                    AddCommandArgument("-CloseProcessesCountdown", countdown.ToString());
                }
            }
        }

        public bool AllowDefer
        {
            get => HasArgument("-AllowDefer");
            set
            {
                if (value)
                {
                    // Switches are added with an empty value, so only the argument name appears in
                    // the script.
                    AddCommandArgument("-AllowDefer", "");
                }
                else
                {
                    RemoveCommandArgument("-AllowDefer");
                }
            }
        }

        public bool AllowDeferCloseApps
        {
            get => HasArgument("-AllowDeferCloseProcesses");
            set
            {
                if (value)
                {
                    AddCommandArgument("-AllowDeferCloseProcesses", "");
                }
                else
                {
                    RemoveCommandArgument("-AllowDeferCloseProcesses");
                }
            }
        }

        public int DeferTimes
        {
            get
            {
                var value = GetArgumentValue("-DeferTimes");
                return value.IsNumeric() ? value.ToInt() : 0;
            }
            set
            {
                // Zero or negative counts remove -DeferTimes, matching the getter, which reads a
                // missing value as 0.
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

        public virtual bool MinimizeWindows
        {
            // This property is inverted: windows are minimized unless -NoMinimizeWindows is
            // present, so setting true removes that switch.
            get => !HasArgument("-NoMinimizeWindows");
            set
            {
                if (!value)
                {
                    AddCommandArgument("-NoMinimizeWindows", "");
                }
                else
                {
                    RemoveCommandArgument("-NoMinimizeWindows");
                }
            }
        }

        public bool BlockExecution
        {
            get => HasArgument("-BlockExecution");
            set
            {
                if (value)
                {
                    AddCommandArgument("-BlockExecution", "");
                }
                else
                {
                    RemoveCommandArgument("-BlockExecution");
                }
            }
        }
    }
}
