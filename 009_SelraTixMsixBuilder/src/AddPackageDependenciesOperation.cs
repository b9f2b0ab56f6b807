/*
 * Builds one manifest dependency entry per requested package from its name, publisher and minimum
 * version. It then rewrites the manifest dependency items so that the requested entries come last
 * and replace earlier entries with matching names.
 */
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Msix.Package;

namespace SelraTix.Msix.Builder
{
    /// <summary>
    /// Adds the requested packages to the manifest's dependency list; an existing item with the same
    /// name gives way to the requested one.
    /// </summary>
    internal class AddPackageDependenciesOperation : IMsixBuildOperation
    {
        public void Execute(MsixBuildContext context)
        {
            if (context.Request.PackageDependencies.IsEmpty())
            {
                return;
            }

            context.ProgressCallback.SetMessage("Adding package dependencies...");

            var packageDependencies = new List<CT_DependenciesPackageDependency>();
            foreach (var item in context.Request.PackageDependencies)
            {
                var dep = new CT_DependenciesPackageDependency
                {
                    Name = item.Name,
                    Publisher = item.Publisher,
                    MinVersion = item.MinVersion
                };
                packageDependencies.Add(dep);
            }

            context.Manifest.Dependencies ??= new CT_Dependencies();
            // Items that are not package dependencies are always kept. An existing package
            // dependency is dropped only when a requested one has the same name ignoring case, so
            // an existing 'Foo.Runtime' is replaced by a requested 'foo.runtime'. Duplicates
            // within the request itself are not merged.
            context.Manifest.Dependencies.Items = (context.Manifest.Dependencies.Items ?? new object[0])
                .Where(item => !(item is CT_DependenciesPackageDependency existing) || !packageDependencies.Any(dep => string.Equals(dep.Name, existing.Name, System.StringComparison.OrdinalIgnoreCase)))
                .Concat(packageDependencies.Cast<object>()).ToArray();
        }
    }
}
