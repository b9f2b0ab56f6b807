/*
 * A logo source backed by an in-memory byte array; the array itself is the Source, and Data casts
 * it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Toolbox.UI
{
    internal class MemoryLogoSource : LogoSource
    {
        private MemoryLogoSource(byte[] data) : base(data)
        {
        }

        public override byte[] Data => Source as byte[];

        public static MemoryLogoSource Create(byte[] bytes)
        {
            return new MemoryLogoSource(bytes);
        }

        public static MemoryLogoSource Create(System.IO.Stream stream)
        {
            // ToArray on a MemoryStream copies its whole contents whatever its position, while
            // CopyTo copies other streams only from their current position.
            if (stream is System.IO.MemoryStream memoryStream)
            {
                return new MemoryLogoSource(memoryStream.ToArray());
            }

            using var ms = new System.IO.MemoryStream();
            stream.CopyTo(ms);
            return new MemoryLogoSource(ms.ToArray());
        }
    }
}
