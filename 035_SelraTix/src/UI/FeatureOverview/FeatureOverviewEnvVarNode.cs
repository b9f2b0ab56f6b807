using System;
using SelraTix.Database;

namespace SelraTix.UI.FeatureOverview
{
    /// <summary>
    /// Ympäristömuuttuja (EnvVar)
    /// </summary>
    public class FeatureOverviewEnvVarNode : FeatureOverviewNode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="row"></param>
        public FeatureOverviewEnvVarNode(MsiDataRow row) : base(row)
        {
        }

        /// <inheritdoc/>
        public override string Icon => "pack://application:,,,/SelraTix;component/Resources/Icons/EnvVar.png";

        /// <inheritdoc/>
        public override string Name => Row["Environment"].ValueAsString();

        /// <inheritdoc/>
        public override string DisplayValue => Name;        
    }
}
