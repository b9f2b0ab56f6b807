namespace MasterWrapper.UI.Messages;

/// <summary>
/// Sent when the template list or its default changed.
/// </summary>
internal class TemplatesUpdatedMessage
{
}
