/*
 * A generic tree node holding a value and a list of child nodes, used to nest flat element lists.
 */
using System.Collections.Generic;

namespace DrateNo.Utility
{
    public class TreeNode<T>
    {
        public T Value { get; set; }

        public List<TreeNode<T>> Children { get; set; }

        public TreeNode(T value)
        {
            Value = value;
            // Children starts empty rather than null, so AddChild works right after construction.
            Children = new List<TreeNode<T>>();
        }

        public void AddChild(TreeNode<T> child)
        {
            Children.Add(child);
        }
    }
}
