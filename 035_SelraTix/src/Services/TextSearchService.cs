/*
 * Finds the next node to select in three kinds of tree view when the user types text. Each tree is
 * flattened into the nodes now on screen and reordered so the search starts just after the
 * selected node and wraps around. The first node whose display text starts with the typed text
 * wins. Bracketed display values are matched as if the text began with a bracket, and a run of one
 * repeated key falls back to that single character.
 */
using SelraTix.Commons;
using SelraTix.UI.FeatureOverview;
using SelraTix.UI.FileEditor;
using SelraTix.UI.Registry;

namespace SelraTix.Services
{
    public class TextSearchService : ITextSearchService
    {
        public RegistryTreeViewNode TextSearchRegistryTree(IEnumerable<RegistryTreeViewNode> roots, RegistryTreeViewNode selectedNode, string textToSearch)
        {
            // Returns null when there are no roots, no selection or no text.
            if (roots.IsNotEmpty() && selectedNode != null && textToSearch.IsNotEmpty())
            {
                var treeViewNodes = CreateAndOrderTextSearchNodes(roots, selectedNode);
                // Because the list starts after the selection, the match is the next one down,
                // wrapping to the top; the selected node itself is tried last.
                var firstMatch = treeViewNodes.FirstOrDefault(x => IsSquareBracketMatch(x.DisplayValue, textToSearch));

                //duplicate key press search
                if (textToSearch.Length > 1 && firstMatch == null && textToSearch.Distinct().Count() == 1)
                {
                    firstMatch = treeViewNodes.FirstOrDefault(x => IsSquareBracketMatch(x.DisplayValue, textToSearch.First().ToString()));
                }

                // Null when neither search finds a node.
                return firstMatch;
            }

            return null;
        }

        /// <summary>
        /// The same search as TextSearchRegistryTree, run over directory tree nodes.
        /// </summary>
        public DirectoryTreeNode TextSearchFileTree(IEnumerable<DirectoryTreeNode> roots, DirectoryTreeNode selectedNode, string textToSearch)
        {
            if (roots.IsNotEmpty() && selectedNode != null && textToSearch.IsNotEmpty())
            {
                var treeViewNodes = CreateAndOrderTextSearchNodes(roots, selectedNode);
                var firstMatch = treeViewNodes.FirstOrDefault(x => IsSquareBracketMatch(x.DisplayValue, textToSearch));

                //duplicate key press search
                if (textToSearch.Length > 1 && firstMatch == null && textToSearch.Distinct().Count() == 1)
                {
                    firstMatch = treeViewNodes.FirstOrDefault(x => IsSquareBracketMatch(x.DisplayValue, textToSearch.First().ToString()));
                }

                return firstMatch;
            }

            return null;
        }

        /// <summary>
        /// The same search again, run over feature overview nodes.
        /// </summary>
        public FeatureOverviewNode TextSearchFeatureTree(IEnumerable<FeatureOverviewNode> roots, FeatureOverviewNode selectedNode, string textToSearch)
        {
            if (roots.IsNotEmpty() && selectedNode != null && textToSearch.IsNotEmpty())
            {
                var treeViewNodes = CreateAndOrderTextSearchNodes(roots, selectedNode);
                var firstMatch = treeViewNodes.FirstOrDefault(x => IsSquareBracketMatch(x.DisplayValue, textToSearch));

                //duplicate key press search
                if (textToSearch.Length > 1 && firstMatch == null && textToSearch.Distinct().Count() == 1)
                {
                    firstMatch = treeViewNodes.FirstOrDefault(x => IsSquareBracketMatch(x.DisplayValue, textToSearch.First().ToString()));
                }

                return firstMatch;
            }

            return null;
        }

        private bool IsSquareBracketMatch(string displayValue, string textToSearch)
        {
            // For [ProgramFilesFolder] the text prog becomes [prog and matches ignoring case. A
            // value that only starts or only ends with a bracket gets no prefix.
            if (displayValue.StartsWith("[") && displayValue.EndsWith("]"))
            {
                // We always want a [ as the first character to be considered
                textToSearch = "[" + textToSearch;
            }

            return displayValue.StartsWith(textToSearch, StringComparison.OrdinalIgnoreCase);
        }


        /// <summary>
        /// Collects the visible, on-screen nodes in walk order and splits them at the selected
        /// node. Nodes after it come first, then those from the start up to and including it. For
        /// visible nodes A, B, C, D, E with C selected, the result is D, E, A, B, C.
        /// </summary>
        private IEnumerable<RegistryTreeViewNode> CreateAndOrderTextSearchNodes(IEnumerable<RegistryTreeViewNode> roots, RegistryTreeViewNode selectedNode)
        {
            var beginningOfList = new List<RegistryTreeViewNode>();
            var endOfList = new List<RegistryTreeViewNode>();

            bool selectedReach = false;
            var hiddenNodes = new HashSet<object>();

            foreach (var rootNode in roots)
            {
                rootNode.WalkTreeDownWithAction(node =>
                {
                    // Nodes below a collapsed node are skipped because they are not on screen. A
                    // node whose parent was skipped is skipped as well.
                    if (node.Parent is { IsExpanded: false } || hiddenNodes.Contains(node.Parent))
                    {
                        // Tracking skipped nodes hides whole subtrees only if the walk reaches a
                        // parent before its children.
                        hiddenNodes.Add(node);
                        return;
                    }

                    // A node that is not visible is left out, but unlike a collapsed parent it
                    // does not hide its children.
                    if (node.IsVisible)
                    {
                        if (ReferenceEquals(selectedNode, node))
                        {
                            // The selected node goes to the end list and flips the switch, so it
                            // becomes the last candidate.
                            endOfList.Add((RegistryTreeViewNode)node);
                            selectedReach = true;
                            return;
                        }

                        if (selectedReach)
                        {
                            beginningOfList.Add((RegistryTreeViewNode)node);
                        }
                        else
                        {
                            endOfList.Add((RegistryTreeViewNode)node);
                        }
                    }
                });
            }

            // Joining the two lists gives the wrapped order, with the selected node at the very
            // end.
            var retList = new List<RegistryTreeViewNode>();
            retList.AddRange(beginningOfList);
            retList.AddRange(endOfList);
            return retList;
        }


        /// <summary>
        /// The same ordering as the registry version, for directory nodes.
        /// </summary>
        private IEnumerable<DirectoryTreeNode> CreateAndOrderTextSearchNodes(IEnumerable<DirectoryTreeNode> roots, DirectoryTreeNode selectedNode)
        {
            var beginningOfList = new List<DirectoryTreeNode>();
            var endOfList = new List<DirectoryTreeNode>();

            bool selectedReach = false;
            var hiddenNodes = new HashSet<object>();

            foreach (var rootNode in roots)
            {
                rootNode.WalkTreeDownWithAction(node =>
                {
                    // Hides the children of collapsed nodes and, through hiddenNodes, all of their
                    // descendants.
                    if (node.Parent is { IsExpanded: false } || hiddenNodes.Contains(node.Parent))
                    {
                        hiddenNodes.Add(node);
                        return;
                    }

                    if (node.IsVisible)
                    {
                        if (ReferenceEquals(selectedNode, node))
                        {
                            endOfList.Add((DirectoryTreeNode)node);
                            selectedReach = true;
                            return;
                        }

                        if (selectedReach)
                        {
                            beginningOfList.Add((DirectoryTreeNode)node);
                        }
                        else
                        {
                            endOfList.Add((DirectoryTreeNode)node);
                        }
                    }
                });
            }

            var retList = new List<DirectoryTreeNode>();
            retList.AddRange(beginningOfList);
            retList.AddRange(endOfList);
            return retList;
        }


        /// <summary>
        /// The same ordering again, for feature overview nodes; here nodes are added without a
        /// cast.
        /// </summary>
        private IEnumerable<FeatureOverviewNode> CreateAndOrderTextSearchNodes(IEnumerable<FeatureOverviewNode> roots, FeatureOverviewNode selectedNode)
        {
            var beginningOfList = new List<FeatureOverviewNode>();
            var endOfList = new List<FeatureOverviewNode>();

            bool selectedReach = false;
            var hiddenNodes = new HashSet<object>();

            foreach (var rootNode in roots)
            {
                rootNode.WalkTreeDownWithAction(node =>
                {
                    // A root, whose Parent is null, passes both checks, because the pattern fails
                    // on null and HashSet accepts a null lookup.
                    if (node.Parent is { IsExpanded: false } || hiddenNodes.Contains(node.Parent))
                    {
                        hiddenNodes.Add(node);
                        return;
                    }

                    if (node.IsVisible)
                    {
                        if (ReferenceEquals(selectedNode, node))
                        {
                            // As in the other two versions, the selected node is placed last.
                            endOfList.Add(node);
                            selectedReach = true;
                            return;
                        }

                        if (selectedReach)
                        {
                            beginningOfList.Add(node);
                        }
                        else
                        {
                            endOfList.Add(node);
                        }
                    }
                });
            }

            var retList = new List<FeatureOverviewNode>();
            retList.AddRange(beginningOfList);
            retList.AddRange(endOfList);
            return retList;
        }
    }
}
