/*
 * Text-search contract for the registry, file and feature trees. Each method takes the tree's
 * roots, the currently selected node and the search text, and returns a node of the same tree
 * type.
 */
using System.Collections.Generic;
using SelraTix.UI.FeatureOverview;
using SelraTix.UI.FileEditor;
using SelraTix.UI.Registry;

namespace SelraTix.Services
{
	public interface ITextSearchService
	{
		RegistryTreeViewNode TextSearchRegistryTree(IEnumerable<RegistryTreeViewNode> roots, RegistryTreeViewNode selectedNode, string textToSearch);
		DirectoryTreeNode TextSearchFileTree(IEnumerable<DirectoryTreeNode> roots, DirectoryTreeNode selectedNode, string textToSearch);
		FeatureOverviewNode TextSearchFeatureTree(IEnumerable<FeatureOverviewNode> roots, FeatureOverviewNode selectedNode, string textToSearch);
	}
}
