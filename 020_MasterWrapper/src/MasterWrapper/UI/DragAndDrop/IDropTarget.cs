/*
 * Drag-and-drop target where both hover and drop run synchronously.
 */
namespace MasterWrapper.UI.DragAndDrop;

interface IDropTarget
{
    void DragOver(DragInfo dragInfo);

    void Drop(DragInfo dragInfo);
}
