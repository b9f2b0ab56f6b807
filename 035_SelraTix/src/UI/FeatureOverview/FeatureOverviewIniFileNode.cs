using SelraTix.Database;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.UI.FeatureOverview
{
    /// <summary>
    /// Ini-File ja sen arvot
    /// </summary>
    public class FeatureOverviewIniFileNode : FeatureOverviewNode
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="row"></param>
        public FeatureOverviewIniFileNode(MsiDataRow row) : base(row)
        {
            // An ini file node covers several rows, so this constructor refuses a single row.
            throw new NotSupportedException("Init with constructor that accepts list of rows");
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="rows"></param>
        public FeatureOverviewIniFileNode(List<MsiDataRow> rows) : base(rows.First())
        {
            // Row is the first entry of rows; Name is read from that row only, so all rows are
            // expected to share the same IniFile key.
            Rows = rows;
        }

        /// <inheritdoc/>
        public override string Icon => "pack://application:,,,/SelraTix;component/Resources/Icons/IniFile.png";
        
        /// <inheritdoc/>
        public override string Name => Row["IniFile"].ValueAsString();

        /// <inheritdoc/>
        public override string DisplayValue => Name;

        /// <summary>
        /// Rivit, jotka kuvaavat ja sisältävät tiedoston arvot
        /// </summary>
        public List<MsiDataRow> Rows { get; }        
    }
}
