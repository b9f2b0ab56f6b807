using System;
using SelraTix.Blueprints.Api.Models;
using SelraTix.WinUI.Commons.Dialogs;

namespace MasterWrapper.UI.Detection;

/// <summary>
/// Makes the editable script rule from a stored rule or a blueprint's script detection.
/// </summary>
internal class ScriptDetectionRuleFactory(IDialogManager dialogManager) : IDetectionRuleFactory<SelraTix.AppDeployToolkit.Detection.ScriptDetectionRule>, IDetectionRuleFactory<ScriptDetection>
{
    public IAppDetectionRule Create() => new ScriptDetectionRule(dialogManager);

    public IAppDetectionRule Create(SelraTix.AppDeployToolkit.Detection.ScriptDetectionRule rule) => new ScriptDetectionRule(dialogManager, rule);

    public IAppDetectionRule Create(ScriptDetection rule) => new ScriptDetectionRule(dialogManager, rule);

    IAppDetectionRule IDetectionRuleFactory.Create(object input) => input switch
    {
        SelraTix.AppDeployToolkit.Detection.ScriptDetectionRule rule => Create(rule),
        ScriptDetection rule => Create(rule),
        _ => throw new ArgumentException($"Unsupported input type: {input.GetType()}", nameof(input)),
    };
}
