/*
 * Application event with one flag, RegistryModified, which is set at construction and is false
 * unless the publisher passes true.
 */
using SelraTix.Commons.Events;

namespace SelraTix.Events
{
    public class DirectoriesAndFilesModifiedEvent : ApplicationEvent
    {
        public DirectoriesAndFilesModifiedEvent(bool registryModified = false) : base(string.Empty)
        {
            RegistryModified = registryModified;
        }

        public bool RegistryModified { get; }

    }
}
