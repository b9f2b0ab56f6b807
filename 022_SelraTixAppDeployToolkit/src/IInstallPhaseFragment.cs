/*
 * An install phase fragment: its script text and whether it matched.
 */
namespace SelraTix.AppDeployToolkit;

public interface IInstallPhaseFragment
{
    public string? Script { get; set; }

    public bool IsMatch { get; }
}
