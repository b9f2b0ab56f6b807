namespace BriroVex.Models
{
    using System;

    /// <summary>
    /// A captured file: where it was found and where the package installs it.
    /// </summary>
    public class CapturedFile : CapturedTreeItem<CapturedDirectory>
    {
        public CapturedFile(CapturedDirectory parent, string sourcePath, string targetPath)
            : base(parent)
        {
            SourcePath = sourcePath;
            TargetPath = targetPath;
        }

        public string SourcePath { get; }

        public string TargetPath { get; }

        public override bool Match(string searchCriteria)
        {
            return TargetPath?.IndexOf(searchCriteria, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public override string ToString() => TargetPath?.Substring(TargetPath.LastIndexOf('\\') + 1);
    }
}
