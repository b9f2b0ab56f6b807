/*
 * Lists project events, from opening and script reads or writes through saving to closing.
 */
namespace MasterWrapper.UI;

public enum ProjectAction
{
    Open,

    Saving,

    Saved,

    SoftSaved,

    SaveFailed,

    Close,

    Modified,

    ReadScript,

    WriteScript,
}
