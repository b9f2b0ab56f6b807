using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.AppDeployToolkit;
using SelraTix.Blueprints.Api.Models;
using SelraTix.Commons;
using SelraTix.WinUI.Commons.Dialogs;
using MasterWrapper.UI.Detection;
using MasterWrapper.UI.Messages;
using Microsoft.UI.Xaml.Controls;

namespace MasterWrapper.UI.General;

/// <summary>
/// The General page: the application (session variables), description, notes, information URL,
/// logo and the detection rules of the package info. A blueprint fills all of them.
/// </summary>
internal partial class GeneralPageViewModel : AbstractAppDeployToolkitViewModel
{
    private readonly IDialogManager _dialogManager;
    private readonly IEnumerable<IDetectionRuleFactory> _detectionRuleFactories;
    private List<string>? _intuneAppCategories;

    [ObservableProperty]
    private GeneralInfo _generalInfo = new();

    [ObservableProperty]
    private string? _notes;

    [ObservableProperty]
    private string? _informationUrl;

    [ObservableProperty]
    private LogoSource? _logo;

    public GeneralPageViewModel(IDialogManager dialogManager, IEnumerable<IDetectionRuleFactory> detectionRuleFactories)
    {
        _dialogManager = dialogManager;
        _detectionRuleFactories = detectionRuleFactories;
        DetectionRules.CollectionChanged += DetectionRules_CollectionChanged;

        Messenger.Register<GeneralPageViewModel, ApplyBlueprintMessage>(this, (r, m) => r.ApplyBlueprint(m));
    }

    public ObservableCollection<IAppDetectionRule> DetectionRules { get; } = [];

    protected override void DoRead(AppDeployToolkitProject project, ProjectAction projectAction)
    {
        var variables = project.DeployApplicationPs1File.SessionVariables!;
        GeneralInfo = new GeneralInfo
        {
            AppVendor = variables.AppVendor,
            AppName = variables.AppName,
            AppVersion = variables.AppVersion,
            AppArchitecture = variables.AppArchitecture,
            AppLanguage = variables.AppLanguage,
            AppRevision = variables.AppRevision,
            AppScriptAuthor = variables.AppScriptAuthor,
            AppScriptDate = variables.AppScriptDate,
            Description = project.PackageInfo?.Description,
        };
        Notes = project.PackageInfo?.Notes;
        InformationUrl = project.PackageInfo?.InformationUrl;
        _intuneAppCategories = project.PackageInfo?.IntuneAppCategories;
        Logo = project.AppLogo;

        // Re-reading after the script editor keeps the rules: they live in the package info, not in
        // the script.
        if (projectAction == ProjectAction.Open)
        {
            DetectionRules.Clear();
            foreach (var rule in project.PackageInfo?.DetectionRules ?? [])
            {
                if (_detectionRuleFactories.GetFactory(rule.GetType()) is { } factory)
                {
                    DetectionRules.Add(factory.Create(rule));
                }
            }
        }

        RefreshPredefinedDetection(project.DetectionKey);
    }

    protected override void DoWrite(AppDeployToolkitProject project)
    {
        var variables = project.DeployApplicationPs1File.SessionVariables!;
        variables.AppVendor = GeneralInfo.AppVendor;
        variables.AppName = GeneralInfo.AppName;
        variables.AppVersion = GeneralInfo.AppVersion;
        variables.AppArchitecture = GeneralInfo.AppArchitecture;
        variables.AppLanguage = GeneralInfo.AppLanguage;
        variables.AppRevision = GeneralInfo.AppRevision;
        variables.AppScriptAuthor = GeneralInfo.AppScriptAuthor;
        variables.AppScriptDate = GeneralInfo.AppScriptDate;

        if (project.PackageInfo is { } packageInfo)
        {
            packageInfo.Description = GeneralInfo.Description;
            packageInfo.Notes = Notes;
            packageInfo.InformationUrl = InformationUrl;
            packageInfo.IntuneAppCategories = _intuneAppCategories;
            // The predefined registry rule is the script's own detection key, not a package rule.
            packageInfo.DetectionRules = DetectionRules
                .Where(rule => rule is not RegistryDetectionRule { IsPredefinedDetection: true })
                .Select(rule => rule.ToPackageInfoDetectionRule())
                .ToList();
        }

        project.AppLogo = Logo;
    }

    protected override void DoReset()
    {
        GeneralInfo = new GeneralInfo();
        Notes = null;
        InformationUrl = null;
        Logo = null;
        _intuneAppCategories = null;
        DetectionRules.Clear();
    }

    protected override bool EvaluateIfEditable(AppDeployToolkitProject project)
    {
        return project.DeployApplicationPs1File.SessionVariables is not null;
    }

    [RelayCommand]
    private async Task EditGeneralInfo()
    {
        var copy = GeneralInfo.Clone();
        if (await _dialogManager.ShowDialogAsync(copy) == ContentDialogResult.Primary)
        {
            GeneralInfo.CopyFrom(copy);
            SendProjectModifiedMessages();
        }
    }

    [RelayCommand]
    private async Task EditNotes()
    {
        var viewModel = new EditNotesDialogViewModel { Notes = Notes };
        if (await _dialogManager.ShowDialogAsync(viewModel) == ContentDialogResult.Primary)
        {
            Notes = viewModel.Notes;
        }
    }

    [RelayCommand]
    private async Task EditInformationUrl()
    {
        var viewModel = new EditInformationUrlDialogViewModel { InformationUrl = InformationUrl };
        if (await _dialogManager.ShowDialogAsync(viewModel) == ContentDialogResult.Primary)
        {
            InformationUrl = viewModel.InformationUrl;
        }
    }

    [RelayCommand]
    private async Task SelectLogo()
    {
        var result = await _dialogManager.PickFile(".png", ".ico", ".exe");
        if (result is not null)
        {
            Logo = new LogoSource(result.Path);
        }
    }

    /// <summary>
    /// Adds a rule of the kind given (MSI, File, Registry or Script) once its dialog is confirmed.
    /// </summary>
    [RelayCommand]
    private async Task AddDetectionRule(string kind)
    {
        var ruleType = kind switch
        {
            "MSI" => typeof(SelraTix.AppDeployToolkit.Detection.MsiDetectionRule),
            "File" => typeof(SelraTix.AppDeployToolkit.Detection.FileDetectionRule),
            "Registry" => typeof(SelraTix.AppDeployToolkit.Detection.RegistryDetectionRule),
            _ => typeof(SelraTix.AppDeployToolkit.Detection.ScriptDetectionRule),
        };
        var rule = _detectionRuleFactories.GetFactory(ruleType)!.Create();
        if (await _dialogManager.ShowDialogAsync(rule) == ContentDialogResult.Primary)
        {
            DetectionRules.Add(rule);
        }
    }

    [RelayCommand]
    private void DeleteDetectionRule(IAppDetectionRule rule)
    {
        DetectionRules.Remove(rule);
    }

    private void ApplyBlueprint(ApplyBlueprintMessage message)
    {
        var lookup = message.BlueprintLookup;
        var blueprint = lookup?.Blueprint?.FirstOrDefault();
        if (!IsEditable || lookup is null || blueprint is null)
        {
            return;
        }

        var info = GeneralInfo.Clone();
        info.AppVendor = lookup.Publisher;
        info.AppName = lookup.ApplicationName;
        info.AppVersion = lookup.Version;
        info.AppArchitecture = blueprint.Architecture;
        info.AppLanguage = blueprint.Language;
        info.Description = blueprint.Description;
        GeneralInfo.CopyFrom(info);
        Notes = blueprint.Notes;
        InformationUrl = blueprint.Website;
        _intuneAppCategories = blueprint.IntuneCategories;
        if (LogoSource.CreateFromBase64DataUri(blueprint.Icon) is { } logo)
        {
            Logo = logo;
        }

        // The blueprint's detections replace the package rules; the predefined rule stays.
        foreach (var rule in DetectionRules.Where(rule => rule is not RegistryDetectionRule { IsPredefinedDetection: true }).ToList())
        {
            DetectionRules.Remove(rule);
        }

        var detections = blueprint.Detection;
        IEnumerable<object> inputs = [
            .. detections?.File ?? [],
            .. detections?.ProductCode ?? [],
            .. detections?.Registry ?? [],
            .. detections?.Script ?? []];
        foreach (var input in inputs)
        {
            if (_detectionRuleFactories.GetFactory(input.GetType()) is { } factory)
            {
                DetectionRules.Add(factory.Create(input));
            }
        }

        SendProjectModifiedMessages();
    }

    /// <summary>
    /// The registry key the script's detection command writes is shown as a read-only rule.
    /// </summary>
    private void RefreshPredefinedDetection(string? detectionKey)
    {
        var predefined = DetectionRules.OfType<RegistryDetectionRule>().FirstOrDefault(rule => rule.IsPredefinedDetection);
        if (predefined is not null)
        {
            DetectionRules.Remove(predefined);
        }

        if (detectionKey.IsNotEmpty())
        {
            var rule = (RegistryDetectionRule)_detectionRuleFactories.GetFactory(typeof(SelraTix.AppDeployToolkit.Detection.RegistryDetectionRule))!.Create();
            rule.KeyPath = detectionKey;
            rule.IsPredefinedDetection = true;
            DetectionRules.Insert(0, rule);
        }
    }

    private void DetectionRules_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        foreach (var rule in e.OldItems?.OfType<INotifyPropertyChanged>() ?? [])
        {
            rule.PropertyChanged -= DetectionRule_PropertyChanged;
        }

        foreach (var rule in e.NewItems?.OfType<INotifyPropertyChanged>() ?? [])
        {
            rule.PropertyChanged += DetectionRule_PropertyChanged;
        }

        SendProjectModifiedMessages();
    }

    private void DetectionRule_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is not (nameof(IAppDetectionRule.Description) or "HasErrors"))
        {
            SendProjectModifiedMessages();
        }
    }
}
