/*
 * Adds a single ForceWimDetection flag to the V4 session variables.
 */
namespace SelraTix.AppDeployToolkit.V4;

public interface IAdtSessionVariables
{
    bool ForceWimDetection { get; set; }
}
