using System;
using CommunityToolkit.Mvvm.ComponentModel;

namespace MasterWrapper.UI.MainMenu;

/// <summary>
/// One entry of the project's main menu: its id, the text shown, the icon glyph and the page it
/// opens (none for separators and GetPro).
/// </summary>
internal partial class MainMenuPageItem : ObservableObject
{
    [ObservableProperty]
    private string _name;

    [ObservableProperty]
    private bool _isVisible;

    public MainMenuPageItem(MainMenuPageItemId id, string name, string glyph, Type? pageType, bool isVisible = true)
    {
        Id = id;
        _name = name;
        Glyph = glyph;
        PageType = pageType;
        _isVisible = isVisible;
    }

    public MainMenuPageItemId Id { get; }

    public string Glyph { get; }

    public Type? PageType { get; }
}
