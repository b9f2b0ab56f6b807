using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using SelraTix.AppDeployToolkit;

namespace MasterWrapper.UI.PreActions
{
    /// <summary>
    /// Represents the Pre-Installation actions for a deployment package.
    /// </summary>
    internal class PreInstallViewModel : BasePreActionViewModel
    {
        /// <summary>
        /// Initializes a new instance of the PreInstallViewModel class, providing the appropriate Pre-Installation phase
        /// fragment from the specified Deployment Project.
        /// </summary>
        public PreInstallViewModel()
            : base(project => project.DeployApplicationPs1File.PreInstall)
        {
        }
    }
}
