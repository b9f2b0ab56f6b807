using SelraTix.Commons.Events;

namespace SelraTix.UI.Permissions
{
    /// <summary>
    /// Published after a permission editor wrote its MsiLockPermissionsEx rows. It was missing from
    /// the code and is written for its publisher (BasePermissionEditorViewModel) and listeners.
    /// </summary>
    public class PermissionsAppliedEvent : ApplicationEvent
    {
        public PermissionsAppliedEvent() : base(string.Empty)
        {
        }
    }
}
