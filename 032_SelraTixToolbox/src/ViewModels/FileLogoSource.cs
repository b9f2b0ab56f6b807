/*
 * Builds a logo from an icon stored inside a file, described by a source string of the form path
 * or path,index. Create parses that string, extracts the image once to build the displayed
 * ImageSource, and returns null when no path is parsed or nothing can be extracted. Data runs the
 * extraction again on every read and returns null if no stream comes back.
 */
namespace SelraTix.Toolbox.ViewModels
{
    using SelraTix.Commons;
    using System;
    using System.IO;
    using System.Windows.Media;

    internal class FileLogoSource : LogoSource
    {

        public string SourcePath { get; }
        public int? Index { get; }

        private FileLogoSource(string source, string sourcePath, int? index, ImageSource imageSource) : base(source, imageSource)
        {
            SourcePath = sourcePath;
            Index = index;
        }

        public override byte[]? Data
        {
            get
            {
                using MemoryStream? stream = IconExtractor.ExtractImageAsStream(SourcePath, Index ?? 0);
                return stream?.ToArray();
            }
        }

        public static FileLogoSource? Create(string source)
        {
            // ParseSource leaves both outputs null for an empty source, so the IsEmpty check below
            // covers that case too.
            ParseSource(source, out string? sourcePath, out int? index);
            if (sourcePath.IsEmpty())
            {
                return null;
            }
            using MemoryStream? stream = IconExtractor.ExtractImageAsStream(sourcePath!, index ?? 0);
            if (stream == null)
            {
                return null;
            }
            ImageSource imageSource = StreamToImageSource(stream);
            FileLogoSource logoSource = new(source, sourcePath!, index, imageSource);
            return logoSource;
        }

        private static void ParseSource(string source, out string? sourcePath, out int? index)
        {
            sourcePath = null;
            index = null;

            if (source.IsEmpty())
            {
                return;
            }
            // Expansion happens before splitting, so variables inside the path are resolved first.
            source = Environment.ExpandEnvironmentVariables(source);
            if (source.IsEmpty())
            {
                return;
            }
            string[] parts = source.Split(',');
            sourcePath = parts[0];
            // Example: "C:\a.dll",3 splits into the quoted path and 3, giving index 3. A second
            // part that is not an integer, such as abc, leaves the index null.
            if (parts.Length > 1 && parts[1].IsInt())
            {
                index = parts[1].ToNullableInt();
            }

            if (sourcePath.IsEmpty())
            {
                return;
            }
            // Quotes are trimmed only after the split, so a quoted path followed by an index still
            // parses.
            sourcePath = sourcePath!.Trim('"');
        }

    }
}
