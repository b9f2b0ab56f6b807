/*
 * Pairs a Graph WindowsArchitecture value with a display label and a bindable IsSelected flag, so
 * architecture choices can be listed and ticked in the UI. The value and label are fixed once
 * constructed, and only IsSelected raises change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SelraTix.Toolbox.UI.Intune;

internal partial class IntuneAppArchitecture : ObservableObject
{
    private readonly Microsoft.Graph.Beta.Models.WindowsArchitecture _architecture;
    private readonly string _displayName;

    [ObservableProperty]
    public partial bool IsSelected { get; set; }

    public IntuneAppArchitecture()
    {
        IsSelected = false;
        _architecture = Microsoft.Graph.Beta.Models.WindowsArchitecture.None;
        _displayName = "None";
    }

    public IntuneAppArchitecture(Microsoft.Graph.Beta.Models.WindowsArchitecture architecture, string displayName)
    {
        IsSelected = false;
        _architecture = architecture;
        _displayName = displayName;
    }

    /// <summary>
    /// Copies the value, the label and the current selection, so the copy starts out ticked exactly
    /// when the source is.
    /// </summary>
    public IntuneAppArchitecture(IntuneAppArchitecture self)
    {
        IsSelected = self.IsSelected;
        _architecture = self._architecture;
        _displayName = self._displayName;
    }

    public Microsoft.Graph.Beta.Models.WindowsArchitecture Architecture => _architecture;
    public string DisplayName => _displayName;
}
