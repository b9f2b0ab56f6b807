using System.Collections.Generic;
using System.Linq;

namespace SelraTix.TableReferences
{
    /// <summary>
    /// Builds the cross product of value levels as paths through a tree.
    /// </summary>
    public static class ReferenceTreeBuilder
    {
        /// <summary>
        /// This method takes a breadth order list of values and returns a collection of lists that
        /// consist of all possible paths or combinations from root to any leaf in the tree structure
        /// </summary>
        /// <param name="levels">The values of each tree level</param>
        /// <typeparam name="T">Determins the types of the list arguments T[]</typeparam>
        /// <returns>A collection of lists with paths from root to a leaf in the tree is returned</returns>
        public static List<List<T>> GetAllPaths<T>(ICollection<T>[] levels)
        {
            // The root holds default(T) and is never added to any path.
            var root = new TreeNode<T>(default);
            var parents = new List<TreeNode<T>>();
            parents.Add(root);
            
            //add all child nodes to parents
            for (var i = 0; i < levels.Length; i++)
            {
                parents = addAll(levels.ElementAt(i), parents);
            }

            //perform depth first search traversal and save the output in a list of lists
            var output = new List<List<T>>();
            T[] path = { };
            // A Stack lists items from the top down, so each saved path starts at the leaf and has
            // to be reversed.
            Traverse(root, root, new Stack<T>(path), output);

            //return the inverse of output
            InverseOutput(output);

            return output;
        }

        /// <summary>
        /// Every parent gets its own new node for each value, so branches share no nodes.
        /// </summary>
        private static List<TreeNode<T>> addAll<T>(ICollection<T> values, List<TreeNode<T>> parents)
        {
            //returns a list of children after adding all list of parents to it
            var children = new List<TreeNode<T>>();
            foreach (var parent in parents)
            {
                foreach (var t in values)
                {
                    var child = new TreeNode<T>(t);
                    parent.AddChildNode(child);
                    children.Add(child);
                }
            }

            return children;
        }

        private static void RegisterPath<T>(Stack<T> path, List<List<T>> output)
        {
            //a path needs to added to a list of list of values
            var outputPath = new List<T>(path.Count);
            foreach (var p in path)
            {
                outputPath.Add(p);
            }

            output.Add(outputPath);
        }

        private static void InverseOutput<T>(List<List<T>> output)
        {
            foreach (var list in output)
            {
                list.Reverse();
            }
        }

        private static void Traverse<T>(TreeNode<T> node, TreeNode<T> root, Stack<T> path, List<List<T>> output)
        {
            if (node != root)
            {
                path.Push(node.Data);
            }

            // With no levels, the root is a leaf, and one empty path is returned.
            if (node.Children == null || node.Children.Count == 0)
            {
                RegisterPath(path, output);
            }
            else
            {
                foreach (var n in node.Children)
                {
                    Traverse(n, root, path, output);
                }
            }

            // Popping after the children keeps the stack equal to the path from the root to the
            // current node.
            if (node != root)
            {
                path.Pop();
            }
        }
    }

}
