/*
 * Serves as the root of a tree of HTML tag nodes: it accepts any tag as a child, and ToString
 * prints every node below it, indenting each by its depth.
 */
using System.Text;
using System.Windows.Controls.Primitives;

namespace NortaRix.Lib.WPF.Toolkits
{
    /// <summary>
    /// HtmlTag的树型结构
    /// </summary>
    internal class HtmlTagTree : HtmlTagNode
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public HtmlTagTree()
            : base(null, null)
        {
            this.isRoot = true;
            // Gives the root a fixed "master" tag, so it carries a tag object like any other node.
            this.tag = new HtmlTag("master", string.Empty);
        }

        /// <summary>
        /// 判断是否可以添加元素。由于HtmlTagTree的特殊性，直接返回true
        /// </summary>
        /// <param name="aTag">一个空的标签</param>
        /// <returns>恒返回true</returns>
        public override bool CanAdd(HtmlTag aTag)
        {
            // The root never rejects a tag, so any tag can be placed at the top level.
            return true;
        }

        /// <summary>
        /// 用于调试。将整颗树的结构按初世的输出。
        /// </summary>
        /// <param name="level">节点所在的层次</param>
        /// <param name="node">节点的对象</param>
        /// <returns>HtmlTagTree的所有节点的输出</returns>
        private static string printNode(int level, HtmlTagNode node)
        {
            StringBuilder text = new StringBuilder();
            // Indentation is one space plus two per level; for example, level 2 gives five spaces
            // before the node's text.
            text.Append(" ");
            for (int index = 0; index < level; index++)
            {
                text.Append("  ");
            }
            text.Append(node.ToString()).Append('\r').Append('\n');

            foreach (HtmlTagNode child in node)
            {
                // Recursing with level + 1 indents each child one step deeper than its parent.
                text.Append(printNode(level + 1, child));
            }

            return text.ToString();
        }
        /// <summary>
        /// 将整颗树的结构按初世的输出。
        /// </summary>
        /// <returns>HtmlTagTree的所有节点的输出</returns>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder();

            // The root itself is not printed, so its direct children start at level 0.
            foreach (HtmlTagNode child in this)
            {
                text.Append(printNode(0, child));
            }

            return text.ToString();
        }
    }
}
