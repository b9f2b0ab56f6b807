/*
 * A messenger request that gathers string replies from its recipients.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace SelraTix.Toolbox.UI.Messages;

internal class AppClosingMessage : CollectionRequestMessage<string>
{
    public AppClosingMessage()
    {
    }
}
