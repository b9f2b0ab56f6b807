/*
 * Turns a text source such as a file path, optionally followed by a comma and an icon index, into
 * logo image bytes taken from that file through IconExtractor. Create parses the text and checks
 * that an image can be extracted. Only then does it build an instance. The constructor extracts
 * the image again and stores the signature-corrected PNG bytes in Data.
 */
using SelraTix.Commons;
using System;
using System.Linq;

namespace SelraTix.Toolbox.UI
{
    internal class FileLogoSource : LogoSource
    {
        private FileLogoSource(string source, string sourcePath, int? index) : base(source)
        {
            SourcePath = sourcePath;
            Index = index;

            using var ms = IconExtractor.ExtractImageAsStream(SourcePath, Index ?? 0);

            if (ms != null)
            {
                Data = IconExtractor.ImageToPngWithSignatureCorrection(ms.ToArray());
            }
        }

        public string SourcePath { get; }

        public int? Index { get; }

        public override byte[] Data { get; }

        public static FileLogoSource Create(string source)
        {
            // A null result from Create means the source was empty or held no extractable image,
            // so callers must handle null.
            ParseSource(source, out var sourcePath, out var index);
            if (sourcePath.IsEmpty())
                return default;

            using var ms = IconExtractor.ExtractImageAsStream(sourcePath, index ?? 0);
            if (ms == null)
                return default;

            return new FileLogoSource(source, sourcePath, index);
        }

        private static void ParseSource(string source, out string sourcePath, out int? index)
        {
            sourcePath = default;
            index = default;

            if (source.IsEmpty())
                return;

            source = Environment.ExpandEnvironmentVariables(source);

            if (source.IsEmpty())
                return;

            var split = source.Split(',');
            sourcePath = split[0];
            // A second part that is not an integer, for example "app.exe,abc", leaves index null,
            // and extraction then falls back to index 0.
            if (split.Length > 1 && split[1].IsInt())
            {
                index = split[1].ToNullableInt();
            }

            if (sourcePath.IsEmpty())
                return;

            // Quotes are trimmed after splitting, so "\"C:\x.exe\",2" yields path C:\x.exe and
            // index 2.
            sourcePath = sourcePath.Trim('"');
        }
    }
}
