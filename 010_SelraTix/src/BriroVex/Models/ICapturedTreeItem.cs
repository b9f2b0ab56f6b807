/*
 * Contract for a tree item that can be searched, hidden or excluded, with a typed parent.
 */
namespace BriroVex.Models {
    public interface ICapturedTreeItem<T> {
        bool Match(string searchCriteria);

        T Parent { get; }

        bool IsVisible { get; set; }

        bool IsExcluded { get; set; }
    }
}
