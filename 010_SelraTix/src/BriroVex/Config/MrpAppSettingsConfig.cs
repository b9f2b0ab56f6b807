using SelraTix.Commons.Config;
using SelraTix.Database;

namespace BriroVex.Config
{
    /// <summary>
    /// The repackager's MSI build defaults, read from BriroVex.config beside the program and the user's
    /// copy under %AppData%\SelraTix\BriroVex. The values used when neither file sets one: one cabinet
    /// "Data1.cab" inside the MSI, normal compression, no size limit.
    /// </summary>
    public class MrpAppSettingsConfig : AppSettingsConfig
    {
        public MrpAppSettingsConfig()
            : base(null, "BriroVex.config", @"%AppData%\SelraTix\BriroVex\BriroVex.config")
        {
        }

        public string DefaultCabName
        {
            get => Get<string>() ?? "Data1.cab";
            set => Set(value);
        }

        /// <summary>
        /// Cabinet size in MB for cabinets inside the MSI; 0 sets no limit.
        /// </summary>
        public int DefaultInnerCabSize
        {
            get => Get<int?>() ?? 0;
            set => Set(value);
        }

        /// <summary>
        /// Cabinet size in MB for cabinets beside the MSI; 0 sets no limit.
        /// </summary>
        public int DefaultOuterCabSize
        {
            get => Get<int?>() ?? 0;
            set => Set(value);
        }

        public CompressionLevel DefaultCompressionLevel
        {
            get => Get<CompressionLevel?>() ?? CompressionLevel.Normal;
            set => Set(value);
        }

        public CabBuildMethod DefaultBuildMethod
        {
            get => Get<CabBuildMethod?>() ?? CabBuildMethod.Inside;
            set => Set(value);
        }
    }
}
