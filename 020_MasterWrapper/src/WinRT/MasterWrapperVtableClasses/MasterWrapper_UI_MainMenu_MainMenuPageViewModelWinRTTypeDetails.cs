/*
 * Tells the WinRT interop layer which COM interfaces the main menu page view model exposes to
 * native code: only INotifyPropertyChanged, so native bindings can receive its property-change
 * events.
 */
#pragma warning disable CS0169, CS0414, CS0649
#nullable enable

using System.Diagnostics.CodeAnalysis;
using WinRT;
using MasterWrapper.UI.MainMenu;

namespace WinRT.MasterWrapperVtableClasses
{
    internal sealed class MasterWrapper_UI_MainMenu_MainMenuPageViewModelWinRTTypeDetails : global::WinRT.IWinRTExposedTypeDetails
    {
        public global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[] GetExposedInterfaces()
        {
            return new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry[]
            {
                new global::System.Runtime.InteropServices.ComWrappers.ComInterfaceEntry
                {
                    // Each entry pairs the interface IID with the vtable that native callers use
                    // to reach the managed implementation.
                    IID = global::ABI.System.ComponentModel.INotifyPropertyChangedMethods.IID,
                    Vtable = global::ABI.System.ComponentModel.INotifyPropertyChangedMethods.AbiToProjectionVftablePtr
                }
            };
        }
    }
}
