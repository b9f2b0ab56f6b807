/*
 * Copies every registry value in the request into the package writer. File paths inside string
 * values are first rewritten to their package locations. Without a package writer nothing is
 * written.
 */
using SelraTix.Msix.Package;
using Microsoft.Win32;
using System.Linq;

namespace SelraTix.Msix.Builder
{
    internal class AddRegistriesOperation : IMsixBuildOperation
    {
        public void Execute(MsixBuildContext context)
        {
            if (context.PackageWriter == null)
            {
                return;
            }

            foreach (var registry in context.Request.Registries)
            {
                var value = GetRegistryValue(registry.Value, registry.Type, context);
                var msixRegistry = new MsixRegistryItem(registry.Key, registry.Name, value, registry.Type);
                context.PackageWriter.AddRegistry(msixRegistry);
            }
        }

        private object GetRegistryValue(object? value, RegistryValueKind type, MsixBuildContext context)
        {
            if (value != null)
            {
                if (type == RegistryValueKind.String || type == RegistryValueKind.ExpandString)
                {
                    return context.PathConverter.ConvertPathsInTextToMsixPaths(value.ToString(), true);
                }
                else if (type == RegistryValueKind.MultiString)
                {
                    // Multi-string values must arrive as a string array; each element is converted
                    // on its own and a new array is returned.
                    return ((string[])value).Select(str => context.PathConverter.ConvertPathsInTextToMsixPaths(str, true)).ToArray();
                }
            }

            // Null values and all other value kinds pass through unchanged.
            return value;
        }
    }
}
