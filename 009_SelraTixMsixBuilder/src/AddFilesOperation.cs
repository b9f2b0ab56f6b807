/*
 * Copies each requested file or folder into the package and records its package path in
 * FilesInPackage, which later operations check. For .exe and .dll files, a PE image whose
 * certificate data-directory entry lies past the highest section start is first rewritten to a
 * temp copy with that entry zeroed. The file, or that copy, is then added, and an empty folder is
 * represented by a zero-byte placeholder. Any temp file is deleted at the end of its iteration.
 */
using SelraTix.Commons;
using SelraTix.Msix.Package;
using PeNet;
using System;
using System.IO;
using System.Linq;

namespace SelraTix.Msix.Builder
{
    internal class AddFilesOperation :
        IMsixBuildOperation
    {
        public void Execute(MsixBuildContext context)
        {
            if (context.FilesInRequest.IsEmpty())
            {
                return;
            }
            context.ProgressCallback.SetMessage("Adding files...");
            foreach (var file in context.FilesInRequest.ToList())
            {
                string useFileInTemp = null;
                // The source path comes from FileSources under the same key, while the
                // FilesInRequest value is the target path inside the package.
                string sourcePath = context.FileSources[file.Key];
                new Action(() =>
                {
                    // Without a package writer nothing is written, so the PE headers are not read.
                    if (context.PackageWriter == null)
                    {
                        return;
                    }
                    string fileExt = Path.GetExtension(sourcePath);
                    if (".exe".Equals(fileExt, System.StringComparison.OrdinalIgnoreCase) ||
                        ".dll".Equals(fileExt, System.StringComparison.OrdinalIgnoreCase))
                    {
                        PeFile peFile = new PeFile(sourcePath);
                        // Entry 4 of the PE data directory is the certificate table, whose address
                        // is a file offset. When it lies beyond the highest section start, for
                        // example sections up to 0x5000 and the entry at 0x9A00, its address and
                        // size are zeroed and the image is written to a temp file.
                        uint pdbRawPointer = peFile.ImageSectionHeaders.Max(header => header.VirtualAddress);
                        if (peFile.ImageNtHeaders.OptionalHeader.DataDirectory.Length >= 5 && pdbRawPointer < peFile.ImageNtHeaders.OptionalHeader.DataDirectory[4].VirtualAddress)
                        {
                            string tempFile = context.PackageWriter.MsixPackageTempDir.GetTempFilePath();
                            peFile.ImageNtHeaders.OptionalHeader.DataDirectory[4].VirtualAddress = 0;
                            peFile.ImageNtHeaders.OptionalHeader.DataDirectory[4].Size = 0;
                            File.WriteAllBytes(tempFile, peFile.RawFile.ToArray());
                            useFileInTemp = tempFile;
                        }
                    }
                })
                .SafeInvoke();
                // Unlike the first step, which runs through SafeInvoke, this one uses a plain
                // Invoke, so an exception while adding propagates out of Execute.
                new Action(() =>
                {
                    var fileAttributes = File.GetAttributes(sourcePath);
                    if (fileAttributes.HasFlag(FileAttributes.Directory))
                    {
                        // Support for empty folder
                        if (!Directory.EnumerateFileSystemEntries(sourcePath).Any())
                        {
                            // The placeholder sits inside the empty folder, and its path is
                            // recorded in FilesInPackage even when there is no package writer; a
                            // non-empty folder is not added here at all.
                            var fileInPackage = Path.Combine(file.Value, "MP_EmptyFolderSupport.txt");
                                if (context.PackageWriter != null)
                                {
                                    useFileInTemp = context.PackageWriter.MsixPackageTempDir.GetTempFilePath();
                                    File.Create(useFileInTemp).Dispose();
                                    context.PackageWriter?.AddFile(useFileInTemp, fileInPackage);
                                }
                            context.FilesInPackage.Add(fileInPackage);
                        }
                    }
                    else
                    {
                        // The rewritten temp copy replaces the source when the first step made
                        // one; the package path is recorded either way.
                        context.PackageWriter?.AddFile(useFileInTemp ?? sourcePath, file.Value);
                        context.FilesInPackage.Add(file.Value);
                    }
                })
                .Invoke();
                // Removes whichever temp file this iteration created, either the rewritten image
                // or the empty-folder placeholder.
                if (useFileInTemp != null)
                {
                    new Action(() => { File.Delete(useFileInTemp); }).SafeInvoke();
                }
            }
        }
    }
}
