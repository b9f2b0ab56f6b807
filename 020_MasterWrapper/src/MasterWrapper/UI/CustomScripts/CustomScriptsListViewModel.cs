/*
 * Lists the *.ps1 files from the application and user script folders and manages them as files on
 * disk. Add and edit open AddCustomScriptWindow modally and write the result into the user folder;
 * delete removes the file and its entry; the apply commands broadcast the selected script's text
 * with a target through WeakReferenceMessenger.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Commons;
using SelraTix.Licensing;
using SelraTix.Presentation;
using MasterWrapper.Events;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MasterWrapper.UI.Events;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;

namespace MasterWrapper.UI.CustomScripts;

internal class CustomScriptsListViewModel : ObservableObject
{
    private ObservableList<CustomScript> _models;
    private CustomScript? _selectedModel;
    private readonly string _userPSADTActionPath;

    public CustomScriptsListViewModel()
    {
        AddNewActionCommand = new RelayCommand(AddNewAction);
        // Every command except add is paired with a check that SelectedModel is set, and the
        // action methods dereference it with the null-forgiving operator.
        EditActionCommand = new CommandDelegate(EditAction, () => SelectedModel is not null);
        DeleteActionCommand = new CommandDelegate(DeleteAction, () => SelectedModel is not null);
        ApplyToInstallCommand = new CommandDelegate(ApplyToInstall, () => SelectedModel is not null);
        ApplyToUninstallCommand = new CommandDelegate(ApplyToUninstall, () => SelectedModel is not null);
        ApplyToRepairCommand = new CommandDelegate(ApplyToRepair, () => SelectedModel is not null);

        _models = [];
       
        _userPSADTActionPath = Ioc.Default.GetService<MwAppSettingsConfig>().UserPSADTActionPath.ExpandEnvVars();
        var appPSADTActionPath = Ioc.Default.GetService<MwAppSettingsConfig>().AppPSADTActionPath.ExpandEnvVars();
        // When both settings expand to the same string (compared case-sensitively), the HashSet
        // keeps it once, so that folder is not listed twice.
        HashSet<string> actionPaths = [appPSADTActionPath, _userPSADTActionPath];
        
        foreach (var pSADTActionPath in actionPaths)
        {
            try
            {
                if (!System.IO.Directory.Exists(pSADTActionPath))
                {
                    continue;
                }
                // Only the top folder is searched, and because enumeration is lazy, a failure
                // partway through leaves the files already added in the list.
                foreach (var pSADTActionFile in System.IO.Directory.EnumerateFiles(pSADTActionPath, "*.ps1"))
                {
                    _models.Add(new CustomScript(pSADTActionFile, System.IO.Path.GetFileNameWithoutExtension(pSADTActionFile)));
                }
            }
            catch (Exception e)
            {
                // Cosmetic, so continue on error
                SelraTix.Logging.Logger.Warn("Failed to load PSADT Scripts", e);
            }
        }
    }


    private void AddNewAction()
    {          
        var vm = new AddCustomScriptWindowViewModel();
        WindowManager.CreateWindow<AddCustomScriptWindow>(vm, true, false);
      
        // ShowModalWindow blocks until the dialog closes, so Confirmed and Name are read only
        // after the user has finished.
        vm.ShowModalWindow();
        if (vm.Confirmed && vm.Name.IsNotEmpty())
        {
            // New scripts always go to the user folder: Name "Cleanup" gives <user
            // folder>\Cleanup.ps1, and since the suffix check is case-sensitive, "Cleanup.PS1"
            // becomes "Cleanup.PS1.ps1".
            var filePath = System.IO.Path.Combine(_userPSADTActionPath, vm.Name);
            if(!filePath.EndsWith(".ps1"))
            {
                filePath += ".ps1";
            }
            // should be available, but just to be sure
            if (!System.IO.Directory.Exists(_userPSADTActionPath))
            {
                System.IO.Directory.CreateDirectory(_userPSADTActionPath);
            }
            System.IO.File.WriteAllText(filePath, vm.Script);

            Models.Add(new CustomScript(filePath, System.IO.Path.GetFileNameWithoutExtension(filePath)));
        }
    }

    private void EditAction()
    {
       var vm = new AddCustomScriptWindowViewModel
        {
             Name = System.IO.Path.GetFileNameWithoutExtension(SelectedModel!.Path),
             Script = SelectedModel!.GetScript()
        };
        WindowManager.CreateWindow<AddCustomScriptWindow>(vm, true, false);
      
        vm.ShowModalWindow();
        if (vm.Confirmed && vm.Name.IsNotEmpty())
        {
            var filePath = System.IO.Path.Combine(_userPSADTActionPath, vm.Name);
            if(!filePath.EndsWith(".ps1"))
            {
                filePath += ".ps1";
            }

            if (!System.IO.Directory.Exists(_userPSADTActionPath))
            {
                System.IO.Directory.CreateDirectory(_userPSADTActionPath);
            }
            System.IO.File.WriteAllText(filePath, vm.Script);

            // The new file is written before the old one is deleted, so a failed write keeps the
            // original; a script from the application folder ends up moved into the user folder.
            if(!SelectedModel.Path.Equals(filePath, StringComparison.OrdinalIgnoreCase))
            {
                // physical delete
                System.IO.File.Delete(SelectedModel.Path);
            }            
            // The entry is updated in place rather than replaced, so the list keeps the same
            // object and SelectedModel still refers to it.
            SelectedModel.Name = System.IO.Path.GetFileNameWithoutExtension(filePath);
            SelectedModel.Path = filePath;
        }
    }

    
    private void DeleteAction()
    {
        // The file is deleted before the entry is removed, so if the delete throws, the list still
        // shows the script.
        System.IO.File.Delete(SelectedModel!.Path);
        Models.Remove(SelectedModel);        
    }

    private void ApplyToInstall()
    {
        // The text is read from disk when the command runs; the other two apply methods differ
        // only in the target value.
        WeakReferenceMessenger.Default.Send(new CustomScriptAppliedEvent(SelectedModel!.GetScript(), CustomScriptTarget.Install));
    }

    private void ApplyToUninstall()
    {
        WeakReferenceMessenger.Default.Send(new CustomScriptAppliedEvent(SelectedModel!.GetScript(), CustomScriptTarget.Uninstall));
    }

    private void ApplyToRepair()
    {
        WeakReferenceMessenger.Default.Send(new CustomScriptAppliedEvent(SelectedModel!.GetScript(), CustomScriptTarget.Repair));
    }


    public ICommand AddNewActionCommand { get; }
    public ICommand EditActionCommand { get; }
    public ICommand DeleteActionCommand { get; }
    public ICommand ApplyToInstallCommand { get; }
    public ICommand ApplyToUninstallCommand { get; }
    public ICommand ApplyToRepairCommand { get; }

    public ObservableList<CustomScript> Models
    {
        get => _models;
        set => SetProperty(ref _models, value);
    }

    public CustomScript? SelectedModel
    {
        get => _selectedModel;
        set => SetProperty(ref _selectedModel, value);
    }

    public bool IsProLicense
    {
        get
        {
            // The license is looked up on each read and no change notification is raised for this
            // property here.
            var licenseManager = Ioc.Default.GetService<LicenseManager>();
            return licenseManager.IsProLicense;
        }
    }
}
