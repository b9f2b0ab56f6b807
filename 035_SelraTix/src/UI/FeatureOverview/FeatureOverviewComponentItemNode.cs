namespace SelraTix.UI.FeatureOverview
{
    /// <summary>
    /// Tiedostot, rekisterit, pikakuvakkeet yms. ryhmittele sisältö
    /// </summary>
    public class FeatureOverviewComponentItemNode : FeatureOverviewNode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        public FeatureOverviewComponentItemNode(string name) : base(null)
        {
            // Group nodes have no row of their own; Id and identity come from the parent
            // component.
            Icon = "pack://application:,,,/SelraTix;component/Resources/Icons/folder.png";
            Name = name;
        }

        /// <inheritdoc/>
        public override string Id => Parent.Row.Table.TableName + Parent.Row.PrimaryKey?.ToString() + Name;

        /// <inheritdoc/>
        public override string Icon { get; }

        /// <inheritdoc/>
        public override string Name { get;}

        /// <inheritdoc/>
        public override string DisplayValue => $"{Name} [{ChildCountInNode}]";
    }    
}
