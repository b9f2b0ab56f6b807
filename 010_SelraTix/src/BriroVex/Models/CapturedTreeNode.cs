namespace BriroVex.Models
{
    /// <summary>
    /// A folder or registry key of the captured changes: a named node that can be hidden or excluded
    /// from the package like its items.
    /// </summary>
    public abstract class CapturedTreeNode<TNode, TItem>
        : UITreeNode<TNode, TItem>, ICapturedTreeNodeBase
        where TNode : CapturedTreeNode<TNode, TItem>
        where TItem : CapturedTreeItem<TNode>
    {
        private CapturedTreeVisibility _visibility = CapturedTreeVisibility.Visible;
        private bool _isExcluded;

        protected CapturedTreeNode(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public CapturedTreeVisibility Visibility
        {
            get => _visibility;
            set => SetProperty(ref _visibility, value);
        }

        public bool IsExcluded
        {
            get => _isExcluded;
            set => SetProperty(ref _isExcluded, value);
        }

        ICapturedTreeNodeBase ICapturedTreeNodeBase.Parent => Parent;

        /// <summary>
        /// An item's exclusion change is raised as a change of Items, so the node's view refreshes.
        /// </summary>
        public override void AddItem(TItem item)
        {
            item.ExclusionUpdated += (sender, args) => OnPropertyChanged(nameof(Items));
            base.AddItem(item);
        }

        public override string ToString() => Name;
    }
}
