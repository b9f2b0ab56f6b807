/*
 * Declares the settings of an app package template: owner and packager values, install and
 * uninstall command lines for PSADTv3 and PSADTv4, and three arrays of group assignments for
 * required, available and uninstall deployments.
 */
namespace SelraTix.Intune.Config
{
    public interface IIntunePackageTemplateSettings
    {
        string OwnerValue { get; set; }
        string PackagerValue { get; set; }
        string PSADTv3InstallCommand { get; set; }
        string PSADTv3UninstallCommand { get; set; }
        string PSADTv4InstallCommand { get; set; }
        string PSADTv4UninstallCommand { get; set; }

        IntuneAppGroupAssignmentsTemplateSettings[] RequiredGroups { get; set; }
        IntuneAppGroupAssignmentsTemplateSettings[] AvailableForEnrolledServicesGroups { get; set; }
        IntuneAppGroupAssignmentsTemplateSettings[] UninstallGroups { get; set; }
    }
}
