using SelraTix.Database;

namespace SelraTix.UI.FeatureOverview
{
    /// <summary>
    /// Pikakuvake (Shortcut)
    /// </summary>
    public class FeatureOverviewShortcutNode : FeatureOverviewNode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="row"></param>
        public FeatureOverviewShortcutNode(MsiDataRow row) : base(row)
        {
        }

        /// <inheritdoc/>
        public override string Icon => "pack://application:,,,/SelraTix;component/Resources/Icons/Shortcut.png";

        /// <inheritdoc/>
        public override string Name => Row["Shortcut"].ValueAsString();

        /// <inheritdoc/>
        public override string DisplayValue => Name;
    }
}
