/*
 * Exposes the Show-InstallationRestartPrompt call as a switch plus countdown settings kept as
 * command arguments. Countdown toggles between a bare -NoCountdown and the pair -CountdownSeconds
 * and -CountdownNoHideSeconds. The two seconds properties edit that pair only while -NoCountdown
 * is absent, so Countdown has to be enabled before the seconds are set.
 */
using System.Collections.Generic;
using SelraTix.AppDeployToolkit.RegularExpressions;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.V3
{
    public class ShowInstallRestartPromptCommand : PsCommand, IShowInstallRestartPromptCommand
    {
        #region Constructors
        public const string CommandName = "Show-InstallationRestartPrompt";
        public ShowInstallRestartPromptCommand(CompositeTextFragment ownerFragment, IReadOnlyCollection<string> commandOrder) 
            : base(ownerFragment, "Show-InstallationRestartPrompt", commandOrder)
        {
        }
        #endregion

        #region Properties
     
        public bool ShowInstallationRestartPrompt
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

        public bool Countdown
        {
            // Both seconds arguments must be present; either one alone reads as no countdown.
            get { return HasArgument("-CountdownSeconds") && HasArgument("-CountdownNoHideSeconds"); }
            set
            {
                if (value)
                {
                    // Enabling resets both counts to 0, so seconds set earlier are lost and must
                    // be set afterwards.
                    RemoveCommandArgument("-NoCountdown");
                    AddCommandArgument("-CountdownSeconds", "0");
                    AddCommandArgument("-CountdownNoHideSeconds", "0");
                }
                else
                {
                    AddCommandArgument("-NoCountdown");
                    RemoveCommandArgument("-CountdownSeconds");
                    RemoveCommandArgument("-CountdownNoHideSeconds");
                }
            }
        }

        public int CountdownSeconds
        {
            get
            {
                string val = GetArgumentValue("-CountdownSeconds");
                // A missing or non-numeric value reads as 0.
                return val.IsNumeric() ? val.ToInt() : 0;
            }

            set
            {
                // While -NoCountdown is present the new value is dropped without any error.
                if (!HasArgument("-NoCountdown"))
                {
                    UpdateCommandArgument("-CountdownSeconds", value.ToString());
                }
                
            }
        }

        public int CountdownNoHideSeconds
        {
            get
            {
                string val = GetArgumentValue("-CountdownNoHideSeconds");
                return val.IsNumeric() ? val.ToInt() : 0;
            }
            set
            {
                if (!HasArgument("-NoCountdown"))
                {
                    UpdateCommandArgument("-CountdownNoHideSeconds", value.ToString());
                }
            }
        }
        #endregion
    }
}
