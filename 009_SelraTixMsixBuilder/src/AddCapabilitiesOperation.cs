using System;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Msix.Package;

namespace SelraTix.Msix.Builder
{
    /// <summary>
    /// Declares the capabilities and device capabilities the request asks for, next to those the
    /// other operations found from the package content.
    /// </summary>
    internal class AddCapabilitiesOperation : IMsixBuildOperation
    {
        public void Execute(MsixBuildContext context)
        {
            if (context.Request.Capabilities.IsEmpty() && context.Request.DeviceCapabilities.IsEmpty())
            {
                return;
            }

            context.ProgressCallback.SetMessage("Adding capabilities...");

            var capabilities = context.Manifest.Capabilities ??= new CT_Capabilities();
            var general = capabilities.CapabilityChoice?.ToList() ?? new List<object>();
            var restricted = capabilities.CustomCapabilityChoice?.ToList() ?? new List<object>();

            foreach (var capability in context.Request.Capabilities ?? Enumerable.Empty<SelraTix.Package.MsixCapabilityName>())
            {
                // A capability without an element and name type (offlineMapsManagement) is not
                // declared.
                if (!MsixHelpers.TryGetCapability(capability, out var capabilityType, out var capabilityNameType))
                {
                    continue;
                }

                // Capability names are the manifest's names, so they parse into the name types.
                var name = capabilityNameType == typeof(string) ? capability.ToString() : Enum.Parse(capabilityNameType, capability.ToString());
                var declared = capabilityType == typeof(Capability2) ? restricted : general;

                // A capability declared already (runFullTrust, allowElevation...) is not repeated.
                if (declared.Any(existing => existing.GetType() == capabilityType && Equals(NameOf(existing), name)))
                {
                    continue;
                }

                var element = Activator.CreateInstance(capabilityType);
                capabilityType.GetProperty("Name").SetValue(element, name);
                declared.Add(element);
            }

            var deviceCapabilities = capabilities.DeviceCapability?.ToList() ?? new List<CT_DeviceCapability>();
            foreach (var deviceCapability in context.Request.DeviceCapabilities ?? Enumerable.Empty<SelraTix.Package.MsixDeviceCapability>())
            {
                deviceCapabilities.Add(new CT_DeviceCapability
                {
                    Name = deviceCapability.Name.ToString(),
                    Device = deviceCapability.Devices?.Select(device => new CT_Device
                    {
                        Id = device.Id,
                        Function = device.Functions?.Select(function => new CT_DeviceFunction { Type = function.Type }).ToArray()
                    }).ToArray()
                });
            }

            capabilities.CapabilityChoice = general.IsNotEmpty() ? general.ToArray() : null;
            capabilities.CustomCapabilityChoice = restricted.IsNotEmpty() ? restricted.ToArray() : null;
            capabilities.DeviceCapability = deviceCapabilities.IsNotEmpty() ? deviceCapabilities.ToArray() : null;
        }

        private static object NameOf(object capability)
        {
            return capability.GetType().GetProperty("Name")?.GetValue(capability);
        }
    }
}
