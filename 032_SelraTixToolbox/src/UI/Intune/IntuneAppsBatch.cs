/*
 * Pairs a collection of IntuneApp items with a next-link string as observable properties, so bound
 * views are notified when either is replaced.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace SelraTix.Toolbox.UI.Intune;

internal partial class IntuneAppsBatch : ObservableObject
{
    [ObservableProperty] private ObservableCollection<IntuneApp> _apps;

    [ObservableProperty] private string _oDataNextLink;

    public IntuneAppsBatch()
    {
        _apps = new ObservableCollection<IntuneApp>();
    }

    public IntuneAppsBatch(ObservableCollection<IntuneApp> apps, string oDataNextLink)
    {
        // Assigning the backing fields directly skips the generated setters, so construction
        // raises no change notifications.
        _apps = apps;
        _oDataNextLink = oDataNextLink;
    }
}
