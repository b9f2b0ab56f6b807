using System.ComponentModel.DataAnnotations;

namespace MasterWrapper.UI.PreActions;

/// <summary>
/// Display names are the labels shown to users; members map to toolkit deferral behaviour.
/// </summary>
internal enum AllowDefer
{
    /// <summary>
    /// Deferral is not allowed.
    /// </summary>
    [Display(Name = "Don't allow")]
    DontAllow,
    /// <summary>
    /// Deferral is allowed.
    ///</summary>
    [Display(Name = "Allow")]
    Allow,
    /// <summary>
    /// Deferral is allowed only if the toolkit determines that there are apps that need to be closed.
    /// Otherwise, it will run without deferral allowed.
    /// </summary>
    [Display(Name = "Allow only if there are running apps")]
    AllowOnlyIfHaveRunningApps
}
