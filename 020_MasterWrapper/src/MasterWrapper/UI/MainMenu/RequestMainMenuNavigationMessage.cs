using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MasterWrapper.UI.MainMenu;

/// <summary>
/// Asks the main menu to show a page; the reply is the menu item shown, whose Name the sender may
/// change (e.g. "Add template").
/// </summary>
internal class RequestMainMenuNavigationMessage : RequestMessage<MainMenuPageItem>
{
    public RequestMainMenuNavigationMessage(MainMenuPageItemId pageId)
    {
        PageId = pageId;
    }

    public MainMenuPageItemId PageId { get; }
}
