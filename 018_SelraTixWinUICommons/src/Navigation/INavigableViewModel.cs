/*
 * Contract for view models reached by navigation; both members have default bodies, so
 * implementers may skip them.
 */
using System.ComponentModel;

namespace SelraTix.WinUI.Commons.Navigation
{
    public interface INavigableViewModel : INotifyPropertyChanged
    {
        public void OnNavigatedTo()
        {
        }
        public string Header => string.Empty;
    }
}
