/*
 * Builds a tree of string-identified nodes where each node keys its children by ID and keeps a
 * link to its parent. Enumerating a node yields only its direct children.
 */
using System.Collections;
using System.Collections.Generic;

namespace Core.Utils
{
    class TreeNode : IEnumerable<TreeNode>
    {
        private string m_ID;
        private Dictionary<string,TreeNode> m_children = new Dictionary<string, TreeNode>();

        public TreeNode(string id) { m_ID = id; }

        public TreeNode Parent { get; private set; }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown ID, so check ContainsChild first.
        /// </summary>
        public TreeNode GetChild(string id) { return m_children[id]; }
        public string GetID() { return m_ID; }
        public bool ContainsChild(string id) { return m_children.ContainsKey(id); }
        public bool HasAnyChildren() { return m_children.Count > 0; }

        public void Add(TreeNode item)
        {
            // Detaching the item from its old parent first keeps a moved node listed under only
            // one parent.
            if (item.Parent != null)
            {
                item.Parent.m_children.Remove(item.m_ID);
            }

            item.Parent = this;
            m_children.Add(item.m_ID, item);
        }

        public IEnumerator<TreeNode> GetEnumerator()
        {
            return m_children.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count { get { return m_children.Count; } }
    }
}
