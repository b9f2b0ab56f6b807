/*
 * Reads a .intunewin package, which is a zip archive, and turns its encrypted payload back into
 * files. Open builds the instance, and the constructor checks at once that the Metadata and
 * Contents folders, Detection.xml and the payload entry named in it are present, keeping the
 * parsed Detection.xml. Decode runs the payload through CryptoStreamHelpers.Decode with the key
 * and vector from that metadata, writing the result into a working directory beside the package.
 * Extract calls Decode, then unzips the result into a fresh folder beside the package while
 * reporting two equal progress stages. Cleanup removes the working directory, and GetFile hands
 * out one entry together with its open archive.
 */
using SelraTix.Commons;

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using System.Security;

namespace SelraTix.Intune
{
    public class IntunewinFile
    {
        private IntunewinFile(string filePath, string workingDirectory)
        {
            FilePath = filePath;
            FileName = Path.GetFileName(filePath);
            WorkingDir = workingDirectory;
            MetadataFolderPath = Path.Combine("IntuneWinPackage", "Metadata");
            ContentsFolderPath = Path.Combine("IntuneWinPackage", "Contents");
            DetectionFilePath = Path.Combine(MetadataFolderPath, "Detection.xml");

            using (ZipArchive zipArchive = ZipFile.OpenRead(FilePath))
            {
                // Each entry is stored under its folder and under its full path, both built with
                // Path.GetDirectoryName and Path.Combine so they match the Path.Combine paths
                // above; a folder counts as present even without its own directory entry, and case
                // is ignored.
                var zipArchiveEntries = new Dictionary<string, ZipArchiveEntry>(StringComparer.OrdinalIgnoreCase);
                foreach (var entry in zipArchive.Entries)
                {
                    var entryDirectory = Path.GetDirectoryName(entry.FullName);
                    var entryFilename = Path.GetFileName(entry.FullName);

                    zipArchiveEntries[entryDirectory] = entry;
                    zipArchiveEntries[Path.Combine(entryDirectory, entryFilename)] = entry;
                }

                if (!zipArchiveEntries.ContainsKey(MetadataFolderPath))
                {
                    throw new IntunewinProcessingException(@"IntuneWinPackage\Metadata folder is missing.");
                }

                if (!zipArchiveEntries.ContainsKey(ContentsFolderPath))
                {
                    throw new IntunewinProcessingException(@"IntuneWinPackage\Contents folder is missing.");
                }

                if (!zipArchiveEntries.ContainsKey(DetectionFilePath))
                {
                    throw new IntunewinProcessingException(@"IntuneWinPackage\Metadata\Detection.xml file is missing.");
                }

                using Stream detectionFileStream = zipArchiveEntries[DetectionFilePath].Open();
                // DTDs are ignored and no external resources are resolved while Detection.xml is
                // read.
                using var detectionFileReader = XmlReader.Create(
                    detectionFileStream,
                    new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null });

                var xmlSerializer = new XmlSerializer(typeof(IntunewinFileMetadata));
                DetectionFile = (IntunewinFileMetadata)xmlSerializer.Deserialize(detectionFileReader);
                // The payload entry is named by Detection.xml: a FileName of
                // IntunePackage.intunewin gives IntuneWinPackage\Contents\IntunePackage.intunewin
                // under Path.Combine.
                ContentsFilePath = Path.Combine(ContentsFolderPath, DetectionFile.FileName);

                if (!zipArchiveEntries.ContainsKey(ContentsFilePath))
                {
                    throw new IntunewinProcessingException($@"IntuneWinPackage\Contents\{DetectionFile.FileName} file is missing.");
                }
            }
        }

        public string FilePath { get; }
        public string FileName { get; }
        public string WorkingDir { get; }
        public string MetadataFolderPath { get; }
        public string ContentsFolderPath { get; }
        public string DetectionFilePath { get; }
        public string ContentsFilePath { get; }
        public IntunewinFileMetadata DetectionFile { get; private set; }

        /// <summary>
        /// The working directory sits beside the package, so C:\pkgs\App.intunewin gives
        /// C:\pkgs\App_wkdir. The constructor reads the package, so a malformed or incomplete
        /// package throws from Open.
        /// </summary>
        public static IntunewinFile Open(string path)
        {
            var fileName = Path.GetFileNameWithoutExtension(path);
            var workingDirectory = Path.Combine(Path.GetDirectoryName(path), $"{fileName}_wkdir");

            return new IntunewinFile(path, workingDirectory);
        }

        /// <summary>
        /// Validation failures are thrown before the try and so are not rewrapped; other failures
        /// become IntunewinProcessingException, with a dedicated message when the package path is
        /// too long.
        /// </summary>
        public string Decode(IntuneProgressCallback? progressCallback = null)
        {
            progressCallback?.SetMessage($"Decoding '{FilePath}'.");

            if (DetectionFile.EncryptionInfo == null)
            {
                throw new IntunewinProcessingException("Encryption information is missing in Detection.xml file.");
            }

            if (DetectionFile.EncryptionInfo.EncryptionKey.IsEmpty())
            {
                throw new IntunewinProcessingException("Encryption key is missing in Detection.xml file.");
            }

            if (DetectionFile.EncryptionInfo.InitializationVector.IsEmpty())
            {
                throw new IntunewinProcessingException("Initialization vector is missing in Detection.xml file.");
            }

            try
            {
                // App.intunewin decodes to App_decoded.intunewin in WorkingDir, and
                // FileMode.Create overwrites a file left by an earlier decode.
                var decodedFileName = $"{Path.GetFileNameWithoutExtension(FileName)}_decoded{Path.GetExtension(FileName)}";
                var decodedFilePath = Path.Combine(WorkingDir, decodedFileName);

                if (!Directory.Exists(WorkingDir))
                {
                    Directory.CreateDirectory(WorkingDir);
                }

                using var archive = ZipFile.OpenRead(FilePath);
                // ContentsFilePath uses the separator from Path.Combine, so it is turned into the
                // forward-slash form that zip entry names use.
                using var sourceStream = archive.GetEntry(ToZipPath(ContentsFilePath)).Open();
                using var targetStream = File.Open(decodedFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);

                CryptoStreamHelpers.Decode(
                    sourceStream,
                    targetStream,
                    DetectionFile.EncryptionInfo.EncryptionKey,
                    DetectionFile.EncryptionInfo.InitializationVector,
                    progressCallback);

                return decodedFilePath;
            }
            catch (Exception exception)
            {
                if (PathExtensions.IsFilePathTooLongException(exception, FilePath))
                {
                    throw new IntunewinProcessingException(
                        "Failed to decode .intunewin file. Path needed to decode .intunewin file is too long. " +
                        "Please move the file to a directory with a shorter path or enable long path support in Windows and try again.",
                        exception);
                }

                throw new IntunewinProcessingException(
                    "Failed to decode .intunewin file. " + exception.Message,
                    exception);
            }
        }

        /// <summary>
        /// Progress runs through the Decoding stage, weighted 50, then the Extracting stage.
        /// Decode's own errors pass through unchanged because it is called outside this try. The
        /// decoded file stays in WorkingDir until Cleanup.
        /// </summary>
        public string Extract(IntuneProgressCallback progressCallback = null)
        {
            progressCallback?.SetMessage($"Extracting '{FilePath}'.");
            progressCallback?.SetStages(ExtractingStages);
            progressCallback?.NextStage();

            var decodedFilePath = Decode(progressCallback);

            try
            {
                // Determine output directory where content will be extracted
                var targetDirectoryName = Path.Combine(Path.GetDirectoryName(FilePath), Path.GetFileNameWithoutExtension(FilePath));
                // The first free name wins: C:\pkgs\App, then C:\pkgs\App (2), then C:\pkgs\App
                // (3), so an existing folder is not reused.
                var targetDirectoryIdx = 2;
                var targetDirectoryPath = targetDirectoryName;

                while (Directory.Exists(targetDirectoryPath))
                {
                    targetDirectoryPath = $"{targetDirectoryName} ({targetDirectoryIdx})";
                    ++targetDirectoryIdx;
                }

                // Moves to Extracting, so Progress starts from 0.5 while the base counters track
                // the unzip.
                progressCallback?.NextStage();

                // Extract decoded contents to determined output directory
                ExtractToDirectoryWithProgress(decodedFilePath, targetDirectoryPath, progressCallback);
                progressCallback?.CompleteStages();

                progressCallback?.SetMessage($"Successfully extracted to '{targetDirectoryPath}' directory.");

                return targetDirectoryPath;
            }
            catch (Exception exception)
            {
                if (PathExtensions.IsFilePathTooLongException(exception, FilePath))
                {
                    throw new IntunewinProcessingException(
                        $"Failed to extract content from '{FilePath}' file. " +
                        "Path needed to extract the .intunewin file is too long. " +
                        "Please move the file to a directory with a shorter path or enable long path support in Windows and try again.",
                        exception);
                }

                throw new IntunewinProcessingException(
                    $"Failed to extract content from '{FilePath}' file. " + exception.Message,
                    exception);
            }
        }

        /// <summary>
        /// Deletes the working directory recursively, including the decoded payload left by Decode
        /// or Extract.
        /// </summary>
        public void Cleanup()
        {
            if (Directory.Exists(WorkingDir))
            {
                Directory.Delete(WorkingDir, true);
            }
        }

        /// <summary>
        /// The archive opened here is owned by the returned Entry and closed when the Entry is
        /// disposed, so callers must dispose it.
        /// </summary>
        public Entry GetFile(string filePath)
        {
            var archive = ZipFile.OpenRead(FilePath);
            var archiveEntry = archive.GetEntry(ToZipPath(filePath));

            return new Entry(archive, archiveEntry);
        }

        private string ToZipPath(string filePath)
        {
            return filePath.Replace("\\", "/");
        }

        /// <summary>
        /// The progress total is the sum of the uncompressed entry lengths, and ExtractToFile adds
        /// bytes as they are written, so the two line up. Cancellation returns quietly and leaves
        /// whatever was already written.
        /// </summary>
        private void ExtractToDirectoryWithProgress(
            string sourceArchiveFileName,
            string destinationDirectoryName,
            IntuneProgressCallback progressCallback = null,
            CancellationToken ct = default)
        {
            if (sourceArchiveFileName == null)
            {
                throw new ArgumentNullException(nameof(sourceArchiveFileName));
            }

            if (destinationDirectoryName == null)
            {
                throw new ArgumentNullException(nameof(destinationDirectoryName));
            }

            using var archive = ZipFile.OpenRead(sourceArchiveFileName);
            var targetDirectoryPath = Directory.CreateDirectory(destinationDirectoryName).FullName;
            // The trailing separator stops a sibling such as C:\out2 from passing the prefix check
            // for C:\out.
            var targetDirectoryPrefix = targetDirectoryPath.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? targetDirectoryPath
                : targetDirectoryPath + Path.DirectorySeparatorChar;
            progressCallback?.AddTotal(archive.Entries.Sum(entry => entry.Length));

            foreach (var entry in archive.Entries)
            {
                if (ct.IsCancellationRequested)
                {
                    return;
                }

                // GetFullPath resolves segments such as ..\, so an entry named ..\x resolves
                // outside the target and is rejected below.
                var fileDestinationPath = Path.GetFullPath(Path.Combine(targetDirectoryPath, entry.FullName));

                if (!fileDestinationPath.StartsWith(targetDirectoryPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException("File is extracting to outside of the folder specified.");
                }

                // A name ending in a separator yields an empty file name and marks a directory
                // entry, which must carry no data.
                if (Path.GetFileName(fileDestinationPath).Length == 0)
                {
                    if (entry.Length != 0)
                    {
                        throw new IOException("Directory entry with data.");
                    }

                    Directory.CreateDirectory(fileDestinationPath);
                }
                else
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(fileDestinationPath));
                    ExtractToFile(entry, fileDestinationPath, progressCallback, ct);
                }

                progressCallback?.AddProcessed();
            }
        }

        /// <summary>
        /// Copies in 4096-byte chunks and reports each chunk's length. On cancellation it returns
        /// before the timestamp is set, leaving a partial file.
        /// </summary>
        private void ExtractToFile(
            ZipArchiveEntry source,
            string destinationFileName,
            ProgressCallback progressCallback,
            CancellationToken ct)
        {
            using (FileStream fileStream = new FileStream(destinationFileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                using Stream stream = source.Open();
                byte[] buffer = new byte[4096];
                int len = 0;

                while ((len = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }

                    fileStream.Write(buffer, 0, len);
                    progressCallback?.AddProcessed(len);
                }
            }

            // The extracted file takes the entry's last write time rather than the time of
            // extraction.
            File.SetLastWriteTime(destinationFileName, source.LastWriteTime.DateTime);
        }

        /// <summary>
        /// Pairs one zip entry with the archive it came from, so the archive stays open while the
        /// entry is read.
        /// </summary>
        public class Entry : IDisposable
        {
            private readonly ZipArchive _zipArchive;
            private readonly ZipArchiveEntry _zipArchiveEntry;
            private bool _disposedValue;

            public Entry(ZipArchive zipArchive, ZipArchiveEntry zipArchiveEntry)
            {
                _zipArchive = zipArchive;
                _zipArchiveEntry = zipArchiveEntry;
            }

            public long Length => _zipArchiveEntry.Length;

            /// <summary>
            /// Each read of this property opens a new stream, which the caller must dispose.
            /// </summary>
            public Stream Stream => _zipArchiveEntry.Open();

            public void Dispose()
            {
                Dispose(disposing: true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// _disposedValue makes repeat calls do nothing, and the archive is disposed only when
            /// disposing is true, that is, from Dispose().
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!_disposedValue)
                {
                    if (disposing)
                    {
                        _zipArchive.Dispose();
                    }

                    _disposedValue = true;
                }
            }
        }

        /// <summary>
        /// With equal weights, Decoding covers 0 to 0.5 of Progress and Extracting covers 0.5 to 1.
        /// </summary>
        private static readonly IReadOnlyCollection<IntuneProgressStage> ExtractingStages =
            new List<IntuneProgressStage>()
            {
                new IntuneProgressStage(IntuneProgressStage.Decoding, weight: 50),
                new IntuneProgressStage(IntuneProgressStage.Extracting, weight: 50),
            }.AsReadOnly();
    }

    /// <summary>
    /// Maps the ApplicationInfo root of Detection.xml; FileName names the payload under the
    /// Contents folder, and EncryptionInfo carries what Decode needs.
    /// </summary>
    [XmlRootAttribute("ApplicationInfo")]
    public class IntunewinFileMetadata
    {
        [XmlElement("Name")] public string Name { get; set; }
        [XmlElement("UnencryptedContentSize")] public long UnencryptedContentSize { get; set; }
        [XmlElement("FileName")] public string FileName { get; set; }
        [XmlElement("SetupFile")] public string SetupFile { get; set; }

        [XmlElement("EncryptionInfo")]
        public EncryptionInfoXml? EncryptionInfo { get; set; }
    }

    /// <summary>
    /// Raised for malformed packages and used to wrap failures while decoding, extracting or
    /// building packages; the second constructor keeps the cause as the inner exception.
    /// </summary>
    public class IntunewinProcessingException : Exception
    {
        public IntunewinProcessingException(string message) : base(message)
        {
        }

        public IntunewinProcessingException(string message, Exception e) : base(message, e)
        {
        }
    }
}
