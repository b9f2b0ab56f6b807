/*
 * Drag-and-drop target whose drop is awaited; DragOver stays synchronous.
 */
using System.Threading.Tasks;

namespace MasterWrapper.UI.DragAndDrop;

interface IAsyncDropTarget
{
    void DragOver(DragInfo dragInfo);

    Task DropAsync(DragInfo dragInfo);
}
