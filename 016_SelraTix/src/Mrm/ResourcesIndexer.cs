/*
 * Wraps the native mrmsupport.dll indexing API to build a Resources.pri file. The static
 * constructor loads the library before any instance exists, so later DllImport calls bind to that
 * copy. The constructor obtains a native indexer handle, IndexFile adds files to it, and
 * GenerateResourceFile writes a standalone file into the project root. Every native call returns
 * an int, and any nonzero value becomes MsixResourceIndexerException. Dispose or the finalizer
 * destroys the handle at most once.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SelraTix.Mrm
{
    public class ResourcesIndexer : IDisposable
    {
        private bool disposedValue;

        [DllImport("kernel32.dll")]
        static extern IntPtr LoadLibrary(string dllToLoad);

        private readonly IntPtr resourceIndexerHandle;
        private readonly string projectRoot;

        /// <summary>
        /// Runs once, before the type is first used. In a 64-bit process arch is "\x64\", giving
        /// &lt;assembly folder&gt;\x64\mrmsupport.dll; otherwise it is &lt;assembly
        /// folder&gt;\mrmsupport.dll.
        /// </summary>
        static ResourcesIndexer()
        {
            var currectDir = Path.GetDirectoryName(new Uri(typeof(ResourcesIndexer).Assembly.CodeBase).LocalPath);
            var arch = Environment.Is64BitProcess ? "\\x64\\" : "\\";
            LoadLibrary($"{currectDir}{arch}mrmsupport.dll");
        }

        public ResourcesIndexer(string packageName, string projectRoot, string defaultQualifiers = null)
        {
            // Kept because GenerateResourceFile writes its output into this same folder.
            this.projectRoot = projectRoot;
            // The handle arrives through the out parameter. Every later native call in this class
            // passes it back.
            var hr = MrmCreateResourceIndexer(packageName, projectRoot,
                MrmPlatformVersion.MrmPlatformVersion_Default, defaultQualifiers, out resourceIndexerHandle);

            // A nonzero result means creation failed, so the constructor throws with the native
            // code.
            if (hr != 0)
            {
                throw new MsixResourceIndexerException(
                    $"Failed to create resource indexer. MrmCreateResourceIndexer error: {hr}");
            }
        }

        public void IndexFile(string filePath)
        {
            // Each call adds one file to the same native indexer.
            var hr = MrmIndexFileAutoQualifiers(resourceIndexerHandle, filePath);
            if (hr != 0)
            {
                throw new MsixResourceIndexerException(
                    $"Failed to index file. MrmIndexFile error: {hr}, path: {filePath}");
            }
        }

        public string GenerateResourceFile()
        {
            // Standalone mode with no options produces a single output file in projectRoot.
            var hr = MrmCreateResourceFile(resourceIndexerHandle, MrmPackagingMode.MrmPackagingModeStandaloneFile,
                MrmPackagingOptions.MrmPackagingOptionsNone, projectRoot);

            if (hr != 0)
            {
                throw new MsixResourceIndexerException(
                    $"Failed to create resource file. MrmCreateResourceFile error: {hr}");
            }

            // The native call does not return this path. It is built from projectRoot and the
            // fixed name Resources.pri.
            return Path.Combine(projectRoot, "Resources.pri");
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes a second Dispose, or the finalizer after Dispose, skip the native
            // destroy call.
            if (!disposedValue)
            {
                var hr = MrmDestroyIndexerAndMessages(resourceIndexerHandle);
                disposedValue = true;
            }
        }

        ~ResourcesIndexer()
        {
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // After an explicit Dispose, the finalizer has nothing left to do, so it is
            // suppressed.
            GC.SuppressFinalize(this);
        }

        #region DLL Imports

        /// <summary>
        /// Backed by uint to match the native parameter. The constructor always passes the Default
        /// value, 0.
        /// </summary>
        private enum MrmPlatformVersion : uint
        {
            MrmPlatformVersion_Default = 0x00000000,
            MrmPlatformVersion_Windows10_0_0_0 = 0x01090000, // Windows 10.0.0.0, version= 17432576 
            MrmPlatformVersion_Windows10_0_0_5 = 0x01090005  // Windows 10.0.0.5, version= 17432581
        }

        [DllImport("mrmsupport.dll", CharSet = CharSet.Auto)]
        private static extern int MrmCreateResourceIndexer(string packageFamilyName, string projectRoot,
            MrmPlatformVersion platformVersion, string defaultQualifiers, out IntPtr indexer);

        [DllImport("mrmsupport.dll")]
        private static extern int MrmDestroyIndexerAndMessages(IntPtr indexer);

        [DllImport("mrmsupport.dll", CharSet = CharSet.Auto)]
        private static extern int MrmIndexFileAutoQualifiers(IntPtr indexer, string filePath);

        private enum MrmPackagingMode
        {
            /// <summary>
            /// Value 0 is the only mode this class passes.
            /// </summary>
            MrmPackagingModeStandaloneFile,
            MrmPackagingModeAutoSplit,
            MrmPackagingModeResourcePack
        }

        private enum MrmPackagingOptions
        {
            MrmPackagingOptionsNone = 0x0000,
            MrmPackagingOptionsOmitSchemaFromResourcePacks = 0x0001,
            MrmPackagingOptionsSplitLanguageVariants = 0x0002
        }

        [DllImport("mrmsupport.dll", CharSet = CharSet.Auto)]
        private static extern int MrmCreateResourceFile(IntPtr indexer, MrmPackagingMode packagingMode,
            MrmPackagingOptions packagingOptions, string outputDirectory);
        #endregion
    }
}
