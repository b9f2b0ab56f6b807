namespace SelraTix.TableReferences
{
	using System.Collections.Generic;

	/// <summary>
	/// Represents a node that can be added to a tree structure.
	/// </summary>
	/// <typeparam name="T">The type of data contained in the node.</typeparam>
	public class TreeNode<T>
	{
		/// <summary>
		/// Each node holds its own data, its child list and a back link to its parent, so the tree
		/// can be walked in both directions.
		/// </summary>
		private T data;
		private List<TreeNode<T>> children;
		private TreeNode<T> parent;

		/// <summary>
		/// Initializes a new instance of the <see cref="TreeNode{T}"/> class.
		/// </summary>
		/// <param name="data">The data.</param>
		public TreeNode(T data)
		{
			this.data = data;
			// The child list is created up front, so Children is never null, even for a leaf.
			this.children = new List<TreeNode<T>>();
		}

		/// <summary>
		/// Adds the child node.
		/// </summary>
		/// <param name="node">The node.</param>
		public void AddChildNode(TreeNode<T> node)
		{
			this.children.Add(node);
			// The back link is set here; adding the same node under a second parent overwrites
			// Parent but leaves it in the first parent's child list.
			node.AddParent(this);
		}

		/// <summary>
		/// Adds the parent.
		/// </summary>
		/// <param name="node">The node.</param>
		public void AddParent(TreeNode<T> node)
		{
			this.parent = node;
		}

		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <value>The data.</value>
		public T Data
		{
			get
			{
				return this.data;
			}
		}

		/// <summary>
		/// Gets the parent.
		/// </summary>
		/// <value>The parent.</value>
		public TreeNode<T> Parent
		{
			get
			{
				return this.parent;
			}
		}

		/// <summary>
		/// Gets the children.
		/// </summary>
		/// <value>The children.</value>
		public List<TreeNode<T>> Children
		{
			get
			{
				return this.children;
			}
		}
	}
}
