namespace SelraTix.AppDeployToolkit;

/// <summary>
/// Part of a deploy file that can be located and rewritten.
/// </summary>
public interface IFileFragment
{
    /// <summary>
    /// False when the fragment was not found in the file.
    /// </summary>
    public bool IsMatch { get; }

    /// <summary>
    /// Writes new values into the deploy file.
    /// </summary>
    string Write(string deployFileContent);
}
