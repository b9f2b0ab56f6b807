/*
 * Exposes the Show-InstallationProgress call in an owning fragment as one on/off switch that adds
 * or removes the whole command.
 */
using System.Collections.Generic;
using SelraTix.AppDeployToolkit.RegularExpressions;

namespace SelraTix.AppDeployToolkit.V3
{
    public class ShowInstallProgressCommand : PsCommand, IShowInstallProgressCommand
    {
        #region Constructors
        public const string CommandName = "Show-InstallationProgress";

        public ShowInstallProgressCommand(CompositeTextFragment ownerFragment, IReadOnlyCollection<string> commandOrder)
            : base(ownerFragment, "Show-InstallationProgress", commandOrder)
        {
        }
        #endregion

        #region Properties
     
        public bool ShowInstallationProgress 
        {
            // Enabled is read as the command line existing, so after setting false the property
            // reads false.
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

        #endregion
    }
}
