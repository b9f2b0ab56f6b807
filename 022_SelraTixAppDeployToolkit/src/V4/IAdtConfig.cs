/*
 * Extends the shared config contract with V4 options: Oobe and session detection switches, dialog
 * style and accent colors, balloon title, company name and extra assets. It also has a method that
 * removes a named config option.
 */
namespace SelraTix.AppDeployToolkit.V4;

public interface IAdtConfig : SelraTix.AppDeployToolkit.IAdtConfig
{
    bool Toolkit_OobeDetection { get; set; }

    bool Toolkit_SessionDetection { get; set; }

    string? UI_DialogStyle { get; set; }

    string? UI_FluentAccentColor { get; set; }

    string? UI_FluentAccentColorDark { get; set; }

    string? UI_BalloonTitle { get; set; }

    string? Toolkit_CompanyName { get; set; }

    string? Assets_LogoDark { get; set; }

    string? Assets_TaskBarIcon { get; set; }

    void RemoveConfigOption(string option);
}
