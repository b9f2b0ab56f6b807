using System;
using System.IO;

namespace SelraTix.Database
{
    /// <summary>
    /// Simple wrapper around a FileStream to hold open an mst file and make sure it doesn't get modified
    /// </summary>
    class MstFile : IDisposable
    {
        readonly string _path;
        readonly FileStream _file;

        public MstFile(string path)
        {
            _path = path;
            // When the file does not exist, nothing is held open and Path is still reported.
            // Dispose handles the null stream.
            if (File.Exists(path))
            {
                // Read sharing lets other readers open the file, but no one can open it for
                // writing or delete it while this handle is held.
                _file = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
        }

        public string Path => _path;

        bool _disposedValue;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing after the first one.
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _file?.Dispose();
                }

                _disposedValue = true;
            }
        }
    }
}
