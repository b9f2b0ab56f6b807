/*
 * Request message that collects string replies sent at app shutdown.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace SelraTix.Toolbox.Messages
{
    internal class AppClosingMessage : CollectionRequestMessage<string>
    {
    }
}
