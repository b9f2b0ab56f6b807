using CommunityToolkit.Mvvm.Messaging;
using SelraTix.Commons;
using SelraTix.AppDeployToolkit;

namespace MasterWrapper.UI.PreActions
{
    /// <summary>
    /// Represents the Pre-Repair actions for a deployment package.
    /// </summary>
    internal class PreRepairViewModel : BasePreActionViewModel
    {
        /// <summary>
        /// Initializes a new instance of the PreRepairViewModel class, providing the appropriate Pre-Repair phase
        /// fragment from the specified Deployment Project.
        /// </summary>
        public PreRepairViewModel()
            : base(project => project.DeployApplicationPs1File.PreRepair)
        {
        }
    }
}
