using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using SelraTix.AppDeployToolkit;

namespace MasterWrapper.UI.PreActions
{
    /// <summary>
    /// Represents the Pre-Uninstall actions for a deployment package.
    /// </summary>
    internal class PreUninstallViewModel : BasePreActionViewModel
    {
        /// <summary>
        /// Initializes a new instance of the PreUninstallViewModel class, providing the appropriate Pre-Uninstallation phase
        /// fragment from the specified Deployment Project.
        /// </summary>
        public PreUninstallViewModel()
            : base(project => project.DeployApplicationPs1File.PreUninstall)
        {
        }
    }
}
