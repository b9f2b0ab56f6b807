/*
 * Decrypts an AES-encrypted source stream into a target stream using a Base64 key and IV, skipping
 * a 48-byte leading header. Chunks pass through a write-mode CryptoStream wrapped around the
 * target, and an optional callback gets the payload total and then each chunk's size.
 */
using System.IO;
using System.Security.Cryptography;

namespace SelraTix.Intune
{
    public static class CryptoStreamHelpers
    {
        /// <summary>
        /// Chunk size of 2 MiB per read.
        /// </summary>
        private const int BufferSize = 2097152;

        public static void Decode(
            Stream sourceFileStream,
            Stream targetFileStream,
            string encryptionKey,
            string initializationVector,
            IntuneProgressCallback progressCallback = null)
        {
            using (var aes = System.Security.Cryptography.Aes.Create())
            {
                var headerByteArray = new byte[48];
                int readCount;

                var keyByteArray = System.Convert.FromBase64String(encryptionKey);
                var ivByteArray = System.Convert.FromBase64String(initializationVector);

                using (var transform = aes?.CreateDecryptor(keyByteArray, ivByteArray))
                using (var cryptoStream = new CryptoStream(targetFileStream, transform, CryptoStreamMode.Write))
                {
                    // Consumes the header so only the bytes after it reach the decryptor.
                    sourceFileStream.Read(headerByteArray, 0, 48);
                    var inputByteArray = new byte[BufferSize];

                    // Needs a seekable source; a 1,048,624-byte source reports 1,048,576 bytes.
                    var totalBytes = sourceFileStream.Length - 48;

                    progressCallback?.AddTotal(totalBytes);

                    while ((readCount = sourceFileStream.Read(inputByteArray, 0, BufferSize)) > 0)
                    {
                        cryptoStream.Write(inputByteArray, 0, readCount);
                        cryptoStream.Flush();

                        progressCallback?.AddProcessed(readCount);
                    }

                    // Writes the last block and removes its padding.
                    cryptoStream.FlushFinalBlock();
                }
            }
        }
    }
}
