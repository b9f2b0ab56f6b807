/*
 * V41 session variables: processes to close, both as a list and as one string, plus the admin,
 * Oobe and session detection flags.
 */
namespace SelraTix.AppDeployToolkit.V41;

public interface IAdtSessionVariables
{
    IReadOnlyList<AppProcessToClose> AppProcessesToClose { get; set; }

    string AppProcessesToCloseAsString { get; set; }

    bool RequireAdmin { get; set; }

    bool NoOobeDetection { get; set; }

    bool NoSessionDetection { get; set; }
}
