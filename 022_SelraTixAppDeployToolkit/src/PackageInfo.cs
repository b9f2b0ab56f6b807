using System.Collections.Generic;
using SelraTix.AppDeployToolkit.Detection;

namespace SelraTix.AppDeployToolkit;

/// <summary>
/// Represents extended package information for metadata and detection.
/// </summary>
public class PackageInfo
{
    public string Description { get; set; }

    public string Notes { get; set; }

    public string InformationUrl { get; set; }

    public List<string> IntuneAppCategories { get; set; }

    /// <summary>
    /// Detection rules are serialised through the source-generated context below.
    /// </summary>
    public List<IAppDetectionRule> DetectionRules { get; set; }
}
