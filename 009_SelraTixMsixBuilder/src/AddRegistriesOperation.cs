/*
 * Writes each requested registry value into the package through the package writer, first
 * rewriting file system paths found in string data to their package form. Nothing happens when
 * there is no writer or no registry entries.
 */
using System;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Msix.Package;
using SelraTix.Package;

namespace SelraTix.Msix.Builder
{
    internal class AddRegistriesOperation : IMsixBuildOperation
    {
        public void Execute(MsixBuildContext context)
        {
            if (context.PackageWriter is null || context.Request.Registries.IsEmpty())
            {
                return;
            }

            context.ProgressCallback.SetMessage("Adding registries...");

            foreach (var registry in context.Request.Registries)
            {
                var registryValue = this.GetRegistryValue(registry.Value, registry.Type, context);
                var entry = new MsixRegistryItem(registry.Key, registry.Name, registryValue);
                context.PackageWriter.AddRegistry(entry);
            }
        }

        /// <summary>
        /// Only String, ExpandString and MultiString data is rewritten; other types and null values
        /// pass through unchanged. MultiString data must be a string array, and each element is
        /// converted on its own.
        /// </summary>
        private object GetRegistryValue(object value, RegistryType type, MsixBuildContext context)
        {
            if (value is not null)
            {
                if (type == RegistryType.String || type == RegistryType.ExpandString)
                {
                    return context.PathConverter.ConvertPathsInTextToMsixPaths(value.ToString(), true);
                }
                else if (type == RegistryType.MultiString)
                {
                    return ((string[])value)
                        .Select(str => context.PathConverter.ConvertPathsInTextToMsixPaths(str, true))
                        .ToArray();
                }
            }

            return value;
        }
    }
}
