/*
 * UI detection rule that raises property-change notices and converts itself to the toolkit's
 * detection rule of the same name.
 */
using SelraTix.AppDeployToolkit.Detection;
using System.ComponentModel;

namespace MasterWrapper.UI.Detection;

public interface IAppDetectionRule : INotifyPropertyChanged
{
    string DisplayValue { get; }

    string Description { get; }

    SelraTix.AppDeployToolkit.Detection.IAppDetectionRule ToPackageInfoDetectionRule();
}
