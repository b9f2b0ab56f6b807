using System;
using System.Collections.Generic;
using System.Linq;
using SelraTix.Database;
using SelraTix.Presentation;

namespace SelraTix.UI.FeatureOverview
{
    /// <summary>
    /// A node of the feature overview tree (feature, component, component item group, file,
    /// registry, shortcut, INI file, environment variable or error), over one table row (none for
    /// groups and errors). Children are kept in the order of OrderChildrenComparerFactory.
    /// </summary>
    public abstract class FeatureOverviewNode : NotifyPropertyChangedSupport
    {
        private bool _isExpanded;
        private bool _isSelected;
        private bool _isVisible = true;

        protected FeatureOverviewNode(MsiDataRow row)
        {
            Row = row;
        }

        public MsiDataRow Row { get; }

        public FeatureOverviewNode Parent { get; private set; }

        public ObservableList<FeatureOverviewNode> Children { get; } = new ObservableList<FeatureOverviewNode>();

        /// <summary>
        /// Identifies the node across rebuilds of the tree (its expanded state is kept by it).
        /// </summary>
        public virtual string Id => Row.Table.TableName + Row.PrimaryKey?.ToString();

        public abstract string Icon { get; }

        public abstract string Name { get; }

        public abstract string DisplayValue { get; }

        public int ChildCountInNode => Children.Count;

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        /// <summary>
        /// Order of the children; by default by Name.
        /// </summary>
        public virtual Comparer<FeatureOverviewNode> OrderChildrenComparerFactory()
        {
            return Comparer<FeatureOverviewNode>.Create((n1, n2) => string.Compare(n1.Name, n2.Name, StringComparison.CurrentCulture));
        }

        public void AddChildNode(FeatureOverviewNode node)
        {
            node.Parent = this;
            var comparer = OrderChildrenComparerFactory();
            var index = Children.TakeWhile(child => comparer.Compare(child, node) <= 0).Count();
            Children.Insert(index, node);
        }

        /// <summary>
        /// Applies the action to this node and then to every descendant, parents before children.
        /// </summary>
        public void WalkTreeDownWithAction(Action<FeatureOverviewNode> action)
        {
            action(this);
            foreach (var child in Children.ToList())
            {
                child.WalkTreeDownWithAction(action);
            }
        }
    }

    /// <summary>
    /// Tiedosto (File)
    /// </summary>
    public class FeatureOverviewFileNode : FeatureOverviewNode
    {
        public FeatureOverviewFileNode(MsiDataRow row) : base(row)
        {
        }

        public override string Icon => "pack://application:,,,/SelraTix;component/Resources/Icons/File.png";

        public override string Name => Row["File"].ValueAsString();

        public override string DisplayValue => MsiDatabaseUtils.GetTargetName(Row["FileName"].ValueAsString());

        public string ComponentFk
        {
            get => Row["Component_"].ValueAsString();
            set
            {
                Row["Component_"].Value = value;
                OnPropertyChanged(nameof(ComponentFk));
            }
        }

        public string Attributes
        {
            get => Row["Attributes"].ValueAsString();
            set
            {
                Row["Attributes"].Value = value;
                OnPropertyChanged(nameof(Attributes));
            }
        }
    }

    /// <summary>
    /// Rekisteri (Registry)
    /// </summary>
    public class FeatureOverviewRegistryNode : FeatureOverviewNode
    {
        public FeatureOverviewRegistryNode(MsiDataRow row) : base(row)
        {
        }

        public override string Icon => "pack://application:,,,/SelraTix;component/Resources/Icons/Registry.png";

        public override string Name => Row["Registry"].ValueAsString();

        public override string DisplayValue => Row["Key"].ValueAsString() + "\\" + Row["Name"].ValueAsString();

        public string ComponentFK
        {
            get => Row["Component_"].ValueAsString();
            set
            {
                Row["Component_"].Value = value;
                OnPropertyChanged(nameof(ComponentFK));
            }
        }
    }

    /// <summary>
    /// A reference the tree cannot follow (for example a component of FeatureComponents that the
    /// Component table lacks); shown with its message, never dragged.
    /// </summary>
    public class FeatureOverviewErrorNode : FeatureOverviewNode
    {
        public FeatureOverviewErrorNode(string message) : base(null)
        {
            Name = message;
        }

        public override string Id => "Error" + Name;

        public override string Icon => "pack://application:,,,/SelraTix;component/Resources/Icons/Error.png";

        public override string Name { get; }

        public override string DisplayValue => Name;
    }
}
