/*
 * Builds a tree of HtmlTag nodes from child to parent: each node appends itself to its parent's
 * private child list during construction, and enumerating a node yields only its direct children
 * in the order they were created. CanAdd accepts any non-null tag unless a derived type overrides
 * it.
 */
using System.Collections;
using System.Collections.Generic;

namespace NortaRix.Lib.WPF.Toolkits
{
    /// <summary>
    /// HtmlTag树的节点，构造时加入父节点的子节点中
    /// </summary>
    internal class HtmlTagNode : IEnumerable<HtmlTagNode>
    {
        protected bool isRoot;
        protected HtmlTag tag;
        /// <summary>
        /// Enumerated through List's enumerator, so constructing a new child of a node while that
        /// node is being enumerated throws InvalidOperationException.
        /// </summary>
        private readonly List<HtmlTagNode> children = new List<HtmlTagNode>();

        public HtmlTagNode(HtmlTagNode parent, HtmlTag tag)
        {
            this.tag = tag;
            // A null parent leaves the node detached, as for a root.
            parent?.children.Add(this);
        }

        /// <summary>
        /// 判断是否可以在此节点下添加该标签
        /// </summary>
        public virtual bool CanAdd(HtmlTag aTag)
        {
            return aTag != null;
        }

        public IEnumerator<HtmlTagNode> GetEnumerator()
        {
            return children.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            // A node without a tag prints as an empty string.
            return tag?.ToString() ?? string.Empty;
        }
    }
}
