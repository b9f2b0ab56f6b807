/*
 * Creates detection rules, either blank or built from an untyped input object.
 */
namespace MasterWrapper.UI.Detection;

interface IDetectionRuleFactory
{
    IAppDetectionRule Create();

    IAppDetectionRule Create(object input);
}
