/*
 * Adds or removes the Show-ADTInstallationProgress call in the owning script fragment through the
 * PsCommand base, and reports the call as shown from whether a command line is present.
 */
using System.Collections.Generic;

namespace SelraTix.AppDeployToolkit.V4
{
    public class ShowInstallProgressCommand : PsCommand, IShowInstallProgressCommand
    {
        public const string CommandName = "Show-ADTInstallationProgress";

        public ShowInstallProgressCommand(CompositeTextFragment ownerFragment,
            IReadOnlyCollection<string> commandOrder)
            : base(ownerFragment, CommandName, commandOrder)
        {
        }

        public bool ShowInstallationProgress
        {
            // A non-null CommandLine is taken to mean the command is present in the script.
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
    }
}
