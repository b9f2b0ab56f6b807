/*
 * Lists why an operation stopped: not at all, by the user, or because files were in use.
 */
namespace SelraTix.Updater
{
    internal enum CancellationReason
    {
        None = 0,
        User = 1,
        FilesInUse = 2
    }
}
