namespace MasterWrapper.UI.Messages;

/// <summary>
/// Sent by a page when the user changed the open project; the project manager marks it modified.
/// </summary>
internal class ProjectModifiedMessage
{
}
