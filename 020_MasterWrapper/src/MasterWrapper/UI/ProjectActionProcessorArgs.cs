/*
 * Bundles the action and its project for processors, along with a flag a processor can set.
 */
using SelraTix.AppDeployToolkit;

namespace MasterWrapper.UI;

public class ProjectActionProcessorArgs
{
    public ProjectActionProcessorArgs(ProjectAction action, AppDeployToolkitProject project)
    {
        Action = action;
        Project = project;
    }

    public ProjectAction Action { get; }

    public AppDeployToolkitProject Project { get; }

    /// <summary>
    /// The only mutable member; it starts false until a processor sets it.
    /// </summary>
    public bool Handled { get; set; }
}
