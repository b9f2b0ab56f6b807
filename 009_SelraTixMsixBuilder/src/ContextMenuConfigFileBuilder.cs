/*
 * Collects an INI-style text in memory through chained Write calls: a section header holding a
 * braced CLSID, followed by key=value lines. Build is the only call that touches the file system;
 * it creates the parent directory and writes the accumulated text.
 */
using System.IO;
using System.Text;

namespace SelraTix.Msix.Builder
{
    public class ContextMenuConfigFileBuilder
    {
        private readonly StringBuilder _stringBuilder;
        private readonly string _filePath;

        private ContextMenuConfigFileBuilder(string filePath)
        {
            _filePath = filePath;
            _stringBuilder = new StringBuilder();
        }

        public static ContextMenuConfigFileBuilder Create(string filePath)
        {
            return new ContextMenuConfigFileBuilder(filePath);
        }

        public ContextMenuConfigFileBuilder WriteClsid(string clsid)
        {
            // The CLSID is wrapped in braces here, so "1234" becomes "[{1234}]" and callers pass
            // it without braces.
            _stringBuilder.AppendLine("[{" + clsid + "}]");
            return this;
        }

        public ContextMenuConfigFileBuilder WriteTitle(string title)
        {
            _stringBuilder.AppendLine("Title=" + title);
            return this;
        }

        public ContextMenuConfigFileBuilder WriteIcon(string icon)
        {
            _stringBuilder.AppendLine("Icon=" + icon);
            return this;
        }

        public ContextMenuConfigFileBuilder WriteExecutable(string executable)
        {
            _stringBuilder.AppendLine("Executable=" + executable);
            return this;
        }

        public ContextMenuConfigFileBuilder WriteArguments(string arguments)
        {
            // Arguments and Condition values are wrapped in double quotes, unlike Title, Icon and
            // Executable.
            _stringBuilder.AppendLine("Arguments=\"" + arguments + "\"");
            return this;
        }

        public ContextMenuConfigFileBuilder WriteCondition(string condition)
        {
            _stringBuilder.AppendLine("Condition=\"" + condition + "\"");
            return this;
        }

        public ContextMenuConfigFileBuilder WriteNewLine()
        {
            _stringBuilder.AppendLine();
            return this;
        }

        public void Build()
        {
            // File.Create replaces any existing file at the path, and StreamWriter writes UTF-8 by
            // default.
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            using (var fileStream = File.Create(_filePath))
            using (var streamWriter = new StreamWriter(fileStream))
            {
                streamWriter.Write(_stringBuilder.ToString());
                streamWriter.Flush();
            }
        }
    }
}
