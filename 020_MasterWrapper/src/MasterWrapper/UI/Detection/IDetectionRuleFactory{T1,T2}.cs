/*
 * Typed factory that creates detection rules, either new or from an existing rule, and bridges
 * them to the non-generic factory interface.
 */
using SelraTix.AppDeployToolkit.Detection;

namespace MasterWrapper.UI.Detection;

internal interface IDetectionRuleFactory<in T1, out T2> : IDetectionRuleFactory
    where T1 : SelraTix.AppDeployToolkit.Detection.IAppDetectionRule
    where T2 : IAppDetectionRule
{
    Type SupportedRuleType => typeof(T1);

    T2 Create();
    T2 Create(T1 rule);

    IAppDetectionRule IDetectionRuleFactory.Create() => Create();
    /// <summary>
    /// The cast throws InvalidCastException when rule is not a T1.
    /// </summary>
    IAppDetectionRule IDetectionRuleFactory.Create(object rule) => Create((T1)rule);
}
