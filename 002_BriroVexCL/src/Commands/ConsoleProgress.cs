using System;
using SelraTix.Commons;

namespace BriroVexCL.Commands
{
    /// <summary>
    /// A progress callback that prints each new message once (the callback also fires on every processed item).
    /// </summary>
    internal static class ConsoleProgress
    {
        internal static ProgressCallback Create()
        {
            string lastMessage = null;
            return new ProgressCallback(progress =>
            {
                if (progress.Message.IsNotEmpty() && progress.Message != lastMessage)
                {
                    lastMessage = progress.Message;
                    Console.WriteLine(progress.Message);
                }
            });
        }
    }
}
