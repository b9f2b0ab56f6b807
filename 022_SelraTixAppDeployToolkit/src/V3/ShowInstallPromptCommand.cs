/*
 * Exposes the Show-InstallationPrompt call as a switch plus its message text. Turning it on adds
 * the command with an empty -Message and an Ok middle button; CustomMessageText then reads and
 * replaces the -Message argument.
 */
using System.Collections.Generic;
using SelraTix.AppDeployToolkit.RegularExpressions;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.V3
{
    public class ShowInstallPromptCommand : PsCommand, IShowInstallPromptCommand
    {
        #region Constructors
        public const string CommandName = "Show-InstallationPrompt";

        public ShowInstallPromptCommand(CompositeTextFragment ownerFragment, IReadOnlyCollection<string> commandOrder)
            : base(ownerFragment, "Show-InstallationPrompt", commandOrder)
        {
        }
        #endregion

        #region Properties
     
        public bool ShowCustomMessage
        {
            get { return CommandLine is not null; }
            set
            {
                if (value)
                {
                    // Enabling seeds both arguments, so the command starts with a -Message
                    // argument for CustomMessageText to update.
                    AddCommand();
                    AddCommandArgument("-Message", "''");
                    AddCommandArgument("-ButtonMiddleText", "'Ok'");

                }
                else
                {
                    RemoveCommand();
                }
            }
        }

        public string CustomMessageText
        {
            get
            {
                string messageValue = GetArgumentValue("-Message");

                if (messageValue.IsNotEmpty())
                {
                    // The first character is taken as the enclosing quote, so a value read in
                    // single quotes is unescaped by single-quote rules, e.g. "'Hi'" gives Hi.
                    var enclosure = messageValue[0].ToString();
                    messageValue = ScriptUtils.UnEncloseString(messageValue);
                    messageValue = ScriptUtils.UnEscapeString(messageValue, enclosure);
                }

                return messageValue;
            }

            set
            {
                string val;

                // Empty or null text writes '' instead of removing -Message; any other text is
                // escaped for and wrapped in double quotes, whichever quote it was read with.
                if (value.IsEmpty())
                {
                    val = "''";
                }
                else
                {
                    val = ScriptUtils.EscapeString(value, "\"");
                    val = ScriptUtils.EncloseString(val, "\"");
                }

                UpdateCommandArgument("-Message", val);
            }
        }
        #endregion
    }
}
