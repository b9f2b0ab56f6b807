/*
 * Identifiers for main menu entries, including a Separator value alongside the page names.
 */
namespace MasterWrapper.UI.MainMenu;

public enum MainMenuPageItemId
{
    General,

    MainActions,

    Processes,

    PreActions,

    PostActions,

    Upgrade,

    Upgrade_Action,

    Editor,

    Configuration,

    GetPro,

    DigitalSignature,

    Template,
    
    Templates,

    Settings,

    Separator
}
