/*
 * Builds FileDetectionRule view models from either the toolkit's file rule or the API's
 * FileDetection model, and can also build an empty one, passing the dialog manager to each.
 */
using SelraTix.AppDeployToolkit.Detection;
using SelraTix.Blueprints.Api.Models;
using SelraTix.WinUI.Commons.Dialogs;

using System;

namespace MasterWrapper.UI.Detection;

internal interface IDetectionRuleFactory<in TInput> : IDetectionRuleFactory
{
  IAppDetectionRule Create(TInput input);

  /// <inheritdoc/>
  IAppDetectionRule IDetectionRuleFactory.Create(object input) => Create((TInput)input);
}

internal class FileDetectionRuleFactory : IDetectionRuleFactory<SelraTix.AppDeployToolkit.Detection.FileDetectionRule>, IDetectionRuleFactory<FileDetection>
{
  private readonly IDialogManager _dialogManager;

  public FileDetectionRuleFactory(IDialogManager dialogManager)
  {
    _dialogManager = dialogManager;
  }

  public IAppDetectionRule Create() => new FileDetectionRule(_dialogManager);

  public IAppDetectionRule Create(SelraTix.AppDeployToolkit.Detection.FileDetectionRule rule) => new FileDetectionRule(_dialogManager, rule);

  public IAppDetectionRule Create(FileDetection rule) => new FileDetectionRule(_dialogManager, rule);

  /// <summary>
  /// Both generic interfaces supply a default for this member, so the class must implement it
  /// itself; it picks the typed overload by pattern match and rejects any other type with
  /// ArgumentException. A null input throws NullReferenceException from GetType in the message.
  /// </summary>
  IAppDetectionRule IDetectionRuleFactory.Create(object input) => input switch
  {
    SelraTix.AppDeployToolkit.Detection.FileDetectionRule rule => Create(rule),
    FileDetection rule => Create(rule),
    _ => throw new ArgumentException($"Unsupported input type: {input.GetType()}"),
  };
}
