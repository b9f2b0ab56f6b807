/*
 * Groups the custom actions of an MSI package into separate optional lists, one per kind of
 * action. Each list is marked Valid and carries a description through PropertyMetadata. None of
 * the lists declares a default, so any of them may be null.
 */
using SelraTix.Package.Metadata;
using SelraTix.Package.Validation;
using System.Collections.Generic;

namespace SelraTix.Package
{
    [ObjectMetadata("Defines different types of MSI custom actions.")]
    public class MsiCustomAction : PackageObject
    {
        [Valid]
        [PropertyMetadata(Description = "MSI custom actions with executable files.")]
        public IList<MsiCustomActionExe> Exe { get; set; }
        [Valid]
        [PropertyMetadata(Description = "MSI custom actions with DLL files.")]
        public IList<MsiCustomActionDll> Dll { get; set; }
        [Valid]
        [PropertyMetadata(Description = "MSI custom actions that register a DLL with regsvr32 executable.")]
        public IList<MsiCustomActionRegisterDll> RegisterDll { get; set; }
        [Valid]
        [PropertyMetadata(Description = "MSI custom actions with Powershell files.")]
        public IList<MsiCustomActionPowershell> Powershell { get; set; }
        [Valid]
        [PropertyMetadata(Description = "MSI custom actions with driver files.")]
        public IList<MsiCustomActionInstallDriver> InstallDriver { get; set; }

        /// <summary>
        /// Unlike the other kinds, these actions name no file. They only assign a property value,
        /// under an optional condition.
        /// </summary>
        [Valid]
        [PropertyMetadata(Description = "MSI custom actions that allow you to set conditional properties.")]
        public IList<MsiCustomActionSetProperty> SetProperty { get; set; }
    }
}
