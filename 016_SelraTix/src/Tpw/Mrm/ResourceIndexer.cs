using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Text;


namespace SelraTix.Tpw.Mrm
{
    public class MsixResourceIndexerException : Exception
    {
        public MsixResourceIndexerException(string message) : base(message) { }
    }

    //
    // Wrapper for resource indexer functionality in mrmsupport.dll.
    //
    public class ResourcesIndexer : IDisposable
    {
        // Native handle for the indexer.
        private readonly IntPtr _resourceIndexerHandle;

        // Current indexer project root.
        private readonly string _projectRoot;


        #region Private methods from mrmsupport.dll
        [DllImport("kernel32.dll")]
        static extern IntPtr LoadLibrary(string dllToLoad);


        // Method to create a resource indexer
        [DllImport("mrmsupport.dll", CharSet = CharSet.Auto)]
        static extern int MrmCreateResourceIndexer(
            string packageFamilyName,
            string projectRoot,
            MrmPlatformVersion platformVersion,
            string defaultQualifiers,
            out IntPtr indexer);


        // Method to destroy a resource indexer
        [DllImport("mrmsupport.dll")]
        static extern int MrmDestroyIndexerAndMessages(
            IntPtr indexer);


        // Method to index a file
        [DllImport("mrmsupport.dll", CharSet = CharSet.Auto)]
        static extern int MrmIndexFileAutoQualifiers(
            IntPtr indexer,
            string filePath);


        // Method to create a resource file
        [DllImport("mrmsupport.dll", CharSet = CharSet.Auto)]
        static extern int MrmCreateResourceFile(
            IntPtr indexer,
            MrmPackagingMode packagingMode,
            MrmPackagingOptions packagingOptions,
            string outputDirectory);


        // Method to dump PRI data into a string for the input pri file
        [DllImport("mrmsupport.dll", CharSet = CharSet.Auto)]
        static extern int MrmDumpPriDataInMemory(
            byte[] inputPriData,
            uint inputPriSize,
            byte[] schemaPriData,
            uint schemaPriSize,
            MrmDumpType dumpType,
            out IntPtr outputXmlData,
            out uint outputXmlSize);

        // Method to free memory allocated by mrmsupport.dll
        [DllImport("mrmsupport.dll")]
        static extern void MrmFreeMemory(IntPtr ptr);
        #endregion

        #region Private enumeration types for interop method calls 

        // The MRM dump type
        private enum MrmDumpType
        {
            MrmDumpTypeBasic = 0,
        };

        // The MRM packaging mode
        private enum MrmPackagingMode
        {
            MrmPackagingModeStandaloneFile = 0,
            MrmPackagingModeAutoSplit,
            MrmPackagingModeResourcePack,
        };

        // The MRM packaging options
        private enum MrmPackagingOptions
        {
            MrmPackagingOptionsNone,
            MrmPackagingOptionsOmitSchemaFromResourcePacks,
            MrmPackagingOptionsSplitLanguageVariants,
        };

        // The MRM platform version
        private enum MrmPlatformVersion : uint
        {
            MrmPlatformVersion_Default = 0,
            MrmPlatformVersion_Windows10_0_0_0 = 17432576,
            MrmPlatformVersion_Windows10_0_0_5 = 17432581,
        };
        #endregion

        /// <summary>
        /// Runs once, before any native call, so mrmsupport.dll is already loaded from the platform
        /// folder when the DllImport methods first bind by module name. The result of LoadLibrary
        /// is ignored.
        /// </summary>
        static ResourcesIndexer()
        {
            // Load the native library dynamically. The library exists in the x64 or x86 folder only. So first figure out the directory name for
            // this app (typically something like .\x64\). Just in case it is undefined, use the default folder (same as the dll location).
            string thisAppFolderName = Path.GetDirectoryName(new Uri(typeof(ResourcesIndexer).Assembly.CodeBase).LocalPath);
            // The separators on both sides join the folder and file name, since GetDirectoryName
            // returns no trailing separator. For example, C:\app becomes C:\app\x64\mrmsupport.dll
            // in a 64-bit process.
            string platformFolderName = Environment.Is64BitProcess ? @"\x64\" : @"\x86\";
            LoadLibrary(thisAppFolderName + platformFolderName + "mrmsupport.dll");
        }

        //
        // Creates an instance of the indexer for the specified package/project.
        //
        public ResourcesIndexer(string packageName, string projectRoot, string defaultQualifiers = null)
        {
            // Kept because GenerateResourceFile writes its output into this same folder.
            _projectRoot = projectRoot;

            // Create a resource indexer pointing at the project root.
            int hr = MrmCreateResourceIndexer(packageName, projectRoot, MrmPlatformVersion.MrmPlatformVersion_Default, defaultQualifiers, out _resourceIndexerHandle);
            // Any nonzero HRESULT counts as failure here, including positive success codes.
            if (hr != 0)
            {
                throw new MsixResourceIndexerException(string.Format("Failed to create resource indexer. MrmCreateResourceIndexer error: {0}", hr));
            }
        }

        //
        //  Dump the specified resource in pri format to a textual representation.
        //
        public static string Dump(byte[] resourcePriFileData)
        {
            // Starts at zero so the finally block can tell whether native memory was handed back.
            IntPtr outputData = IntPtr.Zero;

            try
            {
                // The input array must not be null, because its Length is read here.
                int hr = MrmDumpPriDataInMemory(resourcePriFileData, (uint)resourcePriFileData.Length, null, 0,  // No schema is used for basic dump
                    MrmDumpType.MrmDumpTypeBasic, out outputData, out uint outputDataSize);

                if (hr != 0)
                {
                    throw new MsixResourceIndexerException(string.Format("Failed to dump PRI file. Reason {0}", hr));
                }

                // Allocate the output buffer as specified by the native method and convert the results to a string.
                byte[] byteArray = new byte[outputDataSize];
                // outputDataSize is a byte count and is cast to int for Marshal.Copy.
                Marshal.Copy(outputData, byteArray, 0, (int)outputDataSize);
                return Encoding.UTF8.GetString(byteArray);
            }
            finally
            {
                // This also runs when the dump fails or the copy throws. The buffer is released
                // through mrmsupport.dll, which allocated it.
                if (outputData != IntPtr.Zero)
                {
                    MrmFreeMemory(outputData);
                }
            }
        }

        //
        //  Indexes the specified resource file.
        //
        public void IndexFile(string filePath)
        {
            int hr = MrmIndexFileAutoQualifiers(_resourceIndexerHandle, filePath);
            if (hr != 0)
            {
                throw new MsixResourceIndexerException(string.Format("Failed to index file. MrmIndexFile error: {0}, path: {1}", hr, filePath));
            }
        }

        //
        //  Creates a Resource.pri file based on the files indexed so far.
        //
        public string GenerateResourceFile()
        {
            //
            //  Package the Resource.pri file
            //
            int hr = MrmCreateResourceFile(_resourceIndexerHandle, MrmPackagingMode.MrmPackagingModeStandaloneFile,
                MrmPackagingOptions.MrmPackagingOptionsNone, _projectRoot);
            if (hr != 0)
            {
                throw new MsixResourceIndexerException(string.Format("Failed to create resource file. MrmCreateResourceFile error: {0}", hr));
            }

            // The returned path is built from the folder and a fixed name. The native call does
            // not report it.
            return Path.Combine(_projectRoot, @"Resources.pri");
        }


        /// <summary>
        /// Releases the native indexer if Dispose was never called.
        /// </summary>
        ~ResourcesIndexer()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            // After explicit disposal there is nothing left for the finalizer to do.
            GC.SuppressFinalize(this);
        }


        #region Disposal
        // The current status of this object
        private bool _disposedValue = false;

        // Disposes of free'able resources
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls destroy the handle only once.
            if (!_disposedValue)
            {
                // The handle is unmanaged, so it is released whether or not disposing is true.
                MrmDestroyIndexerAndMessages(_resourceIndexerHandle);
                _disposedValue = true;
            }
        }
        #endregion
    }
}
