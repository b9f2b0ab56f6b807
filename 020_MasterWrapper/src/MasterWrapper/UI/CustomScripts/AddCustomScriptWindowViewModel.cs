/*
 * Backs the add and edit script dialog: Name and Script are bound fields, and the confirm and
 * cancel commands record the outcome in Confirmed before closing the window. Callers read Name,
 * Script and Confirmed after the modal show returns.
 */
using System.Windows.Input;
using SelraTix.Commons;
using CommunityToolkit.Mvvm.Input;
using SelraTix.Presentation;

namespace MasterWrapper.UI.CustomScripts;

internal class AddCustomScriptWindowViewModel : WindowViewModel
{
    private string? name;
    private string? script;
    private bool confirmed;

    public ICommand ConfirmCommand { get; }
    public ICommand CancelCommand { get; }

    public string? Name
    {
        get => name;
        set => SetProperty(ref name, value);
    }

    public string? Script
    {
        get => script;
        set => SetProperty(ref script, value);
    }

    public bool Confirmed
    {
        get => confirmed;
        private set => SetProperty(ref confirmed, value);
    }


    public AddCustomScriptWindowViewModel()
    {
        ConfirmCommand = new RelayCommand(Confirm);
        CancelCommand = new RelayCommand(Cancel);
        ShowWindowRequest += (o, e) => InitWindow();
        // Both show requests run InitWindow, so a Script set in the object initializer before the
        // window exists is announced again to the bindings.
        ShowModalWindowRequest += (o, e) => InitWindow();
    }

    private void InitWindow()
    {
        // This is necessary to enforce evaluation (no value change notification otherwise)
        if (Script.IsEmpty())
        {
            Script = string.Empty;
            return;
        }
        
        var scriptCached = Script!;
        Script = string.Empty;
        Script = scriptCached;
    }

    private void Confirm()
    {
        // Confirmed is set only here and in Cancel, and the list view model saves nothing unless
        // it is true.
        Confirmed = true;
        CloseWindow();
    }

    private void Cancel()
    {
        Confirmed = false;
        CloseWindow();
    }
}
