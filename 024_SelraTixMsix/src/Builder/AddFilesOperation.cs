using System;
using System.IO;
using System.Linq;
using SelraTix.Commons;
using PeNet;

namespace SelraTix.Msix.Builder
{
    /// <summary>
    ///     Builder operation that adds files to the package
    /// </summary>
    internal class AddFilesOperation : IMsixBuildOperation
    {
        /// <summary>
        /// Adds each requested file, keyed by its source, under its package path; every step runs
        /// in SafeInvoke, so a failure in one step does not stop the rest or the next file.
        /// </summary>
        public void Execute(MsixBuildContext context)
        {
            foreach (var file in context.FilesInRequest)
            {
                // Stays null unless a modified copy was written, so the original source is added.
                string useFileInTemp = null;
                ActionsExtensions.SafeInvoke(() =>
                {
                    if (context.PackageWriter == null)
                    {
                        return;
                    }

                    var fileExtension = Path.GetExtension(context.FileSources[file.Key]);
                    if (!".exe".Equals(fileExtension, StringComparison.OrdinalIgnoreCase) &&
                        !".dll".Equals(fileExtension, StringComparison.OrdinalIgnoreCase))
                    {
                        return;
                    }

                    var peFile = new PeFile(context.FileSources[file.Key]);
                    var maxVirtualAddressLimit = peFile.ImageSectionHeaders.Select(header => header.VirtualAddress).Max();
                    // DataDirectory[4] is the certificate table; its address is a file offset, so
                    // an entry past the highest section start gets cleared in a temporary copy.
                    if (peFile.ImageNtHeaders.OptionalHeader.DataDirectory.Length >= 5 &&
                        maxVirtualAddressLimit < peFile.ImageNtHeaders.OptionalHeader.DataDirectory[4].VirtualAddress)
                    {
                        var tempPath = context.PackageWriter.MsixPackageTempDir.GetTempFilePath();
                        peFile.ImageNtHeaders.OptionalHeader.DataDirectory[4].VirtualAddress = 0;
                        peFile.ImageNtHeaders.OptionalHeader.DataDirectory[4].Size = 0;
                        File.WriteAllBytes(tempPath, peFile.RawFile.ToArray());
                        useFileInTemp = tempPath;
                    }
                });

                ActionsExtensions.SafeInvoke(() =>
                {
                    context.PackageWriter?.AddFile(useFileInTemp ?? context.FileSources[file.Key], file.Value);
                    // Recorded even when no PackageWriter exists, since the add above is skipped
                    // by the null check.
                    context.FilesInPackage.Add(file.Value);
                });

                // Only temporary copies are deleted, never the source files.
                if (useFileInTemp != null)
                {
                    ActionsExtensions.SafeInvoke(() => File.Delete(useFileInTemp));
                }
            }
        }
    }
}
