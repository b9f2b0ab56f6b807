using SelraTix.Commons.Events;

namespace SelraTix.UI.Permissions
{
    /// <summary>
    /// Published after a permission editor wrote its MsiLockPermissionsEx rows.
    /// </summary>
    public class PermissionsAppliedEvent : ApplicationEvent
    {
        public PermissionsAppliedEvent() : base(string.Empty)
        {
        }
    }
}
