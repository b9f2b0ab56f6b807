using System.IO;
using Microsoft.Deployment.WindowsInstaller;

namespace SelraTix.Database
{
    /// <summary>
    /// Read access to a stream field of a record; disposing it closes the stream, the record and
    /// the view it was fetched from.
    /// </summary>
    public class MsiStream : Stream
    {
        private readonly View _view;
        private readonly Record _record;
        private readonly Stream _stream;

        internal MsiStream(View view, Record record, Stream stream)
        {
            _view = view;
            _record = record;
            _stream = stream;
        }

        public override bool CanRead => _stream.CanRead;

        public override bool CanSeek => _stream.CanSeek;

        public override bool CanWrite => false;

        public override long Length => _stream.Length;

        public override long Position
        {
            get => _stream.Position;
            set => _stream.Position = value;
        }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _stream.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _stream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            throw new System.NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new System.NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _stream.Dispose();
                _record.Close();
                _view.Close();
            }

            base.Dispose(disposing);
        }
    }
}
