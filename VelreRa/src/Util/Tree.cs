/*
 * Stores a rooted tree in which each data object is also its own key: a dictionary maps the data
 * to an internal node holding level, parent, children and a leaf flag. Nodes are added top-down,
 * the root first and each child under a parent already present. Queries look the data up in that
 * map, and traversal builds a pre-order list, optionally sorting children along the way.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelreRa.Util
{
    public class Tree<TDataType> where TDataType : class
    {
        /// <summary>
        /// Lookups rely on the data type's Equals and GetHashCode. A value that was never added
        /// throws KeyNotFoundException from each query that takes data.
        /// </summary>
        private readonly Dictionary<TDataType, TreeNode<TDataType>> _nodes = new Dictionary<TDataType, TreeNode<TDataType>>();

        public TDataType Root => RootNode?.Content;

        private TreeNode<TDataType> RootNode { get; set; }

        public void AddRoot(TDataType data)
        {
            var node = new TreeNode<TDataType> { Content = data, Level = 0, Parent = null };
            _nodes[data] = node;
            RootNode = node;
        }

        public void AddNodeWithParent(TDataType data, TDataType parent)
        {
            var parentNode = _nodes[parent];
            // Level is one more than the parent's, so children of the root are at level 1.
            var node = new TreeNode<TDataType> { Content = data, Level = parentNode.Level + 1, Parent = parentNode};
            _nodes[data] = node;
            parentNode.IsLeaf = false;
            parentNode.Children.Add(node);
        }

        public bool IsEmpty()
        {
            return _nodes.Count == 0;
        }

        public bool IsLeaf(TDataType data)
        {
            return _nodes[data].IsLeaf;
        }

        public int LevelOf(TDataType data)
        {
            return _nodes[data].Level;
        }

        public TDataType ParentOf(TDataType data)
        {
            return _nodes[data].Parent?.Content;
        }

        public IEnumerable<TDataType> ChildrenOf(TDataType data)
        {
            return _nodes[data].Children.Select(child => child.Content);
        }

        public IEnumerable<TDataType> SiblingsOf(TDataType data)
        {
            // The root has no parent and so no siblings. Otherwise the parent's children are
            // copied and the first entry equal to data is removed.
            var parent = _nodes[data].Parent;
            if (parent == null)
            {
                return new List<TDataType>();
            }

            var siblings = ChildrenOf(parent.Content).ToList();
            siblings.Remove(data);

            return siblings;
        }

        public IEnumerable<TDataType> GetDepthFirstPreOrderEnumerator(IComparer<TDataType> comparer = null)
        {
            var depthFirstPreOrderEnumerator = new List<TDataType>();
            // Pre-order puts the root before its subtree; the recursion then adds each child just
            // before that child's own descendants.
            depthFirstPreOrderEnumerator.Add(Root);

            DepthFirstRecursion(RootNode, depthFirstPreOrderEnumerator, comparer);

            return depthFirstPreOrderEnumerator;
        }

        private void DepthFirstRecursion(TreeNode<TDataType> node, List<TDataType> depthFirstPreOrderEnumerator, IComparer<TDataType> comparer)
        {
            if (node.IsLeaf)
            {
                return;
            }

            var children = node.Children;
            if (comparer != null)
            {
                var comparerForNodes = new TreeNodeDataComparer<TDataType>(comparer);
                // Sorts the node's own child list in place, so the new order stays and later
                // ChildrenOf calls see it. For root R with children B then A and an alphabetical
                // comparer, the result is R, A, A's subtree, B, B's subtree.
                children.Sort(comparerForNodes);
            }

            foreach (var child in children)
            {
                depthFirstPreOrderEnumerator.Add(child.Content);
                DepthFirstRecursion(child, depthFirstPreOrderEnumerator, comparer);
            }
        }

        private class TreeNode<TContentType>
        {
            internal int Level;
            internal TContentType Content;
            internal TreeNode<TContentType> Parent;
            internal readonly List<TreeNode<TContentType>> Children = new List<TreeNode<TContentType>>();
            internal bool IsLeaf = true;
        }

        private class TreeNodeDataComparer<TContentType> : IComparer<TreeNode<TContentType>>
        {
            private readonly IComparer<TContentType> _dataComparer;

            public TreeNodeDataComparer(IComparer<TContentType> dataComparer)
            {
                _dataComparer = dataComparer;
            }

            public int Compare(TreeNode<TContentType> x, TreeNode<TContentType> y)
            {
                return _dataComparer.Compare(x.Content, y.Content);
            }
        }
    }
}
