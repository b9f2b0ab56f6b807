using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;
using SelraTix.Msix.Package;

namespace SelraTix.Msix.Builder
{
    /// <summary>
    /// Replaces the manifest's dependency list with the requested packages rather than merging with
    /// existing items.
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
            // Any dependency items already on the manifest are overwritten here.
            context.Manifest.Dependencies.Items = packageDependencies.Cast<object>().ToArray();
        }
    }
}
