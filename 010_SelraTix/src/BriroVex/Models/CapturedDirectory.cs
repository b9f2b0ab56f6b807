namespace BriroVex.Models
{
    /// <summary>
    /// A captured folder.
    /// </summary>
    public class CapturedDirectory : CapturedTreeNode<CapturedDirectory, CapturedFile>
    {
        public CapturedDirectory(string name)
            : base(name)
        {
        }
    }
}
