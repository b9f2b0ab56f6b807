/*
 * Adds or removes the Show-ADTInstallationRestartPrompt call and manages its countdown arguments.
 * Countdown switches between a bare -NoCountdown switch and the pair -CountdownSeconds and
 * -CountdownNoHideSeconds. The two number setters do nothing while -NoCountdown is present, so
 * they cannot bring back countdown values after the countdown was turned off.
 */
using System.Collections.Generic;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.V4
{
    public class ShowInstallRestartPromptCommand : PsCommand, IShowInstallRestartPromptCommand
    {
        public const string CommandName = "Show-ADTInstallationRestartPrompt";

        public ShowInstallRestartPromptCommand(CompositeTextFragment ownerFragment,
            IReadOnlyCollection<string> commandOrder)
            : base(ownerFragment, CommandName, commandOrder)
        {
        }

        public bool ShowInstallationRestartPrompt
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

        public bool Countdown
        {
            // Countdown reads as on only when both seconds arguments are present; either one alone
            // reads as off.
            get => HasArgument("-CountdownSeconds") && HasArgument("-CountdownNoHideSeconds");
            set
            {
                if (value)
                {
                    RemoveCommandArgument("-NoCountdown");
                    // Turning the countdown on sets both values to 0, and the number properties
                    // then fill them in.
                    AddCommandArgument("-CountdownSeconds", "0");
                    AddCommandArgument("-CountdownNoHideSeconds", "0");
                }
                else
                {
                    AddCommandArgument("-NoCountdown", "");
                    RemoveCommandArgument("-CountdownSeconds");
                    RemoveCommandArgument("-CountdownNoHideSeconds");
                }
            }
        }

        public int CountdownSeconds
        {
            get
            {
                var value = GetArgumentValue("-CountdownSeconds");
                // A missing or non-numeric value reads as 0.
                return value.IsNumeric() ? value.ToInt() : 0;
            }
            set
            {
                // While -NoCountdown is set the write is dropped, so set Countdown to true before
                // assigning seconds.
                if (HasArgument("-NoCountdown"))
                {
                    return;
                }

                UpdateCommandArgument("-CountdownSeconds", value.ToString());
            }
        }

        public int CountdownNoHideSeconds
        {
            get
            {
                var value = GetArgumentValue("-CountdownNoHideSeconds");
                return value.IsNumeric() ? value.ToInt() : 0;
            }
            set
            {
                // Same guard as CountdownSeconds: with -NoCountdown present, the value is ignored.
                if (HasArgument("-NoCountdown"))
                {
                    return;
                }

                UpdateCommandArgument("-CountdownNoHideSeconds", value.ToString());
            }
        }
    }
}
