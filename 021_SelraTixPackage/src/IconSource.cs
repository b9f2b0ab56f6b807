/*
 * Holds icon image bytes together with the source they came from, built either from a "path,index"
 * resource string or from an in-memory Icon. FromPath expands environment variables, splits off
 * the index, extracts that icon and copies its bytes. When returnInvalid is set, a failed lookup
 * yields an object with a null Icon instead of null.
 */
using System;
using System.Linq;
using SelraTix.Commons;
using System.Drawing;

namespace SelraTix.Package
{
    public class IconSource
    {
        /// <summary>
        /// Protected, so code outside subclasses gets instances only through FromPath and FromIcon.
        /// </summary>
        protected IconSource(string sourcePath, int? index, byte[] data)
        {
            SourcePath = sourcePath;
            Index = index;
            Icon = data;
        }

        public string SourcePath { get; }

        public int? Index { get; }

        public byte[] Icon { get; }

        /// <summary>
        /// Each read wraps the same bytes in a new stream at position zero, so callers need not
        /// rewind. A null Icon, as on invalid sources, makes the MemoryStream constructor throw.
        /// </summary>
        public System.IO.MemoryStream IconAsStream
        {
            get => new System.IO.MemoryStream(Icon);
        }

        /// <summary>
        /// For "C:\icons\app.dll,3" the path is "C:\icons\app.dll" and Index is 3. Text after a
        /// second comma is ignored, and a non-numeric index leaves Index null.
        /// </summary>
        public static IconSource FromPath(string sourcePath, bool returnInvalid = false)
        {
            if (sourcePath.IsEmpty())
            {
                return null;
            }

            sourcePath = Environment.ExpandEnvironmentVariables(sourcePath);

            if (sourcePath.IsEmpty())
            {
                return null;
            }

            var split = sourcePath.Split(',');

            var path = split[0];
            int? index = null;

            if (split.Length > 1 && split[1].IsInt())
            {
                index = split[1].ToNullableInt();
            }

            if (path.IsEmpty())
            {
                // An empty part before the comma, as in ",2", is handled like a failed extraction.
                return returnInvalid ? new IconSource(path, index, null) : null;
            }

            path = path.Trim('"');

            // Extraction uses icon 0 when no index was given, while the stored Index stays null.
            using (var iconStream = IconExtractor.ExtractIconAsStream(path, index ?? 0))
            {
                if (iconStream == null)
                {
                    return returnInvalid ? new IconSource(path, index, null) : null;
                }

                return new IconSource(path, index, iconStream.ToArray());
            }
        }

        /// <summary>
        /// Writes the icon in .ico format into memory; the result has no index.
        /// </summary>
        public static IconSource FromIcon(Icon icon)
        {
                using (var stream = new System.IO.MemoryStream())
                {
                    icon.Save(stream);
                    return new IconSource(".ico", null, stream.ToArray());
                }
        }
    }
}
