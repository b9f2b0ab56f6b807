namespace SelraTix.AppDeployToolkit;

/// <summary>
/// Piece of script text that is edited in place.
/// </summary>
public interface ITextFragment
{
    /// <summary>
    /// We opt for a mutable text model. Reason: reasier altering code snippets. And: in one intance
    /// we evaluate the old state.
    /// </summary>
    string Text { get; set; }
}
