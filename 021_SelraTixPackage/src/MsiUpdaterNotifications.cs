/*
 * Configures update-available notifications: an on/off switch and the process names that trigger a
 * notice at launch.
 */
using System.Collections.Generic;
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;

namespace SelraTix.Package
{
    [ObjectMetadata(Description = "Update notification configuration. Configures which apps should show the update available notification.")]
    public class MsiUpdaterNotifications : PackageObject
    {
        /// <summary>
        /// Nullable yet Required, so a missing value stays distinct from false and has to be given
        /// explicitly.
        /// </summary>
        [Required]
        [PropertyMetadata(Description = "Indicates if notifications are enabled. Value can be overridden when installing the package with the UPDATE_NOTIFICATIONS_ENABLED property.")]
        public bool? Enabled { get; set; }

        /// <summary>
        /// Carries no validation attribute, so nothing here rejects a null or empty list.
        /// </summary>
        [PropertyMetadata(Description = "Application process names that trigger an update notification upon application launch.")]
        public List<string> Triggers { get; set; }
    }
}
