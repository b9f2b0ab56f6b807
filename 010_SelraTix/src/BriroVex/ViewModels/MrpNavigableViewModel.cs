using System.Threading.Tasks;
using SelraTix.Presentation;
using SelraTix.Shared;

namespace BriroVex.ViewModels
{
    /// <summary>
    /// Base of the repackager's steps (tabs): each step prepares itself when its tab is selected.
    /// Properties are validated as they are set (NotifyDataErrorInfoSupport2).
    /// </summary>
    public abstract class MrpNavigableViewModel : NotifyDataErrorInfoSupport2
    {
        /// <summary>
        /// Called when the step's tab is selected; backwards is true when coming back from a later step.
        /// </summary>
        public abstract Task HandleTabItemSelected(bool backwards = false);

        protected Task ShowProRequiredWindow()
        {
            return ProLicenseFeatureController.ShowProRequiredWindow();
        }
    }
}
