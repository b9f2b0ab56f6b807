using System;
using SelraTix.Blueprints.Api.Models;
using SelraTix.WinUI.Commons.Dialogs;

namespace MasterWrapper.UI.Detection;

/// <summary>
/// Makes the editable registry rule from a stored rule or a blueprint's registry detection.
/// </summary>
internal class RegistryDetectionRuleFactory(IDialogManager dialogManager) : IDetectionRuleFactory<SelraTix.AppDeployToolkit.Detection.RegistryDetectionRule>, IDetectionRuleFactory<RegistryDetection>
{
    public IAppDetectionRule Create() => new RegistryDetectionRule(dialogManager);

    public IAppDetectionRule Create(SelraTix.AppDeployToolkit.Detection.RegistryDetectionRule rule) => new RegistryDetectionRule(dialogManager, rule);

    public IAppDetectionRule Create(RegistryDetection rule) => new RegistryDetectionRule(dialogManager, rule);

    IAppDetectionRule IDetectionRuleFactory.Create(object input) => input switch
    {
        SelraTix.AppDeployToolkit.Detection.RegistryDetectionRule rule => Create(rule),
        RegistryDetection rule => Create(rule),
        _ => throw new ArgumentException($"Unsupported input type: {input.GetType()}", nameof(input)),
    };
}
