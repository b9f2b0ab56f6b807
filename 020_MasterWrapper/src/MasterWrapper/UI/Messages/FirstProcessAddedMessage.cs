namespace MasterWrapper.UI.Messages;

/// <summary>
/// Sent when the list of processes to close stops being empty.
/// </summary>
internal class FirstProcessAddedMessage
{
}
