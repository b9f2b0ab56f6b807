/*
 * Bindable state for one main-menu entry: its target page type, name, logo, whether invoking it
 * selects it, and its visibility, each raising change notifications through generated properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SelraTix.WinUI.Commons.Navigation;

namespace SelraTix.Toolbox.UI.MainMenu;

public partial class MainMenuItem : ObservableObject, INavigableViewModel
{
    [ObservableProperty] private Type _page;
    /// <summary>
    /// Header only mirrors Name, so a change to Name must also notify Header.
    /// </summary>
    [NotifyPropertyChangedFor(nameof(Header))]
    [ObservableProperty] private string _name;
    [ObservableProperty] private string _logo;
    [ObservableProperty] private bool _selectsOnInvoked;
    [ObservableProperty] private bool _isVisible;

    public MainMenuItem(Type page, string name, string logo, bool selectsOnInvoked = true, bool isVisible = true)
    {
        _page = page;
        _name = name;
        _logo = logo;
        _selectsOnInvoked = selectsOnInvoked;
        _isVisible = isVisible;
    }

    public string Header => Name;
}
