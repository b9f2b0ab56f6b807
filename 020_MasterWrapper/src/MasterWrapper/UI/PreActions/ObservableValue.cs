/*
 * Wraps one string so UI bindings are notified when it changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace MasterWrapper.UI.PreActions
{
    internal partial class ObservableValue : ObservableObject
    {
        /// <summary>
        /// Generates a public Value property that raises change notifications when set.
        /// </summary>
        [ObservableProperty]
        private string _value;
    }
}
