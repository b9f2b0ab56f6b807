/*
 * Chooses the single registered IExecuteInstallerCommandBuilder whose IsSupported accepts a path,
 * after asking every builder registered in Ioc.Default.
 */
using System;
using System.Linq;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;

namespace MasterWrapper.UI.Services
{
    internal class ExecuteInstallerCommandBuilderLocator
    {
        public IExecuteInstallerCommandBuilder FindBuilder(string filePath)
        {
            var services = Ioc.Default.GetServices<IExecuteInstallerCommandBuilder>()
                .Where(service => service.IsSupported(filePath)).ToList();
            // Both zero and several matches throw NotSupportedException, so each extension must be
            // claimed by exactly one registered builder.
            if (services.Count > 1)
            {
                throw new NotSupportedException(
                    $"There is more than one execute install script builder configured for file path: {filePath}");
            }

            if (services.Count == 0)
            {
                throw new NotSupportedException(
                    $"Execute install script builder not configured for file path: {filePath}");
            }

            return services.First();
        }
    }
}
