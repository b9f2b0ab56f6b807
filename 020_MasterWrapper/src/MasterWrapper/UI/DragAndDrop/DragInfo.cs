using Windows.ApplicationModel.DataTransfer;

namespace MasterWrapper.UI.DragAndDrop;

/// <summary>
/// What is being dragged (the dropped files' paths, as IEnumerable&lt;string&gt;) and the operation the
/// target accepts; None until a target accepts.
/// </summary>
internal class DragInfo
{
    public DragInfo(object data)
    {
        Data = data;
    }

    public object Data { get; }

    public DataPackageOperation AcceptedOperation { get; set; } = DataPackageOperation.None;
}
