/*
 * Adds or removes the Show-ADTInstallationPrompt call in its owner fragment and edits its -Message
 * argument as plain text. Turning the prompt on adds the command with an empty single-quoted
 * message and an Ok middle button. CustomMessageText removes quoting and escapes when it reads the
 * message, and writes new text back in double quotes.
 */
using System.Collections.Generic;
using SelraTix.Commons;

namespace SelraTix.AppDeployToolkit.V4
{
    public class ShowInstallPromptCommand : PsCommand, IShowInstallPromptCommand
    {
        public const string CommandName = "Show-ADTInstallationPrompt";

        public ShowInstallPromptCommand(CompositeTextFragment ownerFragment, IReadOnlyCollection<string> commandOrder)
            : base(ownerFragment, CommandName, commandOrder)
        {
        }

        public bool ShowCustomMessage
        {
            get => CommandLine != null;
            set
            {
                if (value)
                {
                    AddCommand();
                    // Starting values: an empty message and an Ok label on the middle button.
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
                var value = GetArgumentValue("-Message");
                if (value.IsNotEmpty())
                {
                    // The first character gives the quote style, so the text is unescaped for
                    // whichever quote the script used.
                    var quote = value[0].ToString();
                    value = ScriptUtils.UnEncloseString(value);
                    value = ScriptUtils.UnEscapeString(value, quote);
                }

                return value;
            }
            set
            {
                string newValue;
                // Empty or null text is written as '' rather than as an empty double-quoted
                // string.
                if (value.IsEmpty())
                {
                    newValue = "''";
                }
                else
                {
                    // Escaping comes before enclosing, so double quotes inside the text do not end
                    // the string early.
                    newValue = ScriptUtils.EscapeString(value, "\"");
                    newValue = ScriptUtils.EncloseString(newValue, "\"");
                }

                UpdateCommandArgument("-Message", newValue);
            }
        }
    }
}
