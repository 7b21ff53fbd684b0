/*
 * Defines the Element reply entry and turns a flat, depth-ordered element list into a tree under a
 * synthetic root. Both BuildTree overloads do the same work, one for a List and one for an array.
 */
using DrateNo.Utility;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DrateNo.v1.Responses.DimensionRoutes
{
    [Serializable]
    public class Element
    {
        [JsonProperty("principal")]
        public string Principal { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("depth")]
        public int Depth { get; set; }
    }

    public static class ElementUtilities
    {
        public static TreeNode<Element> BuildTree(List<Element> elements)
        {
            // The synthetic root, with Principal "Root", becomes the parent of every depth-0
            // element.
            var root = new TreeNode<Element>(new Element() { Principal = "Root" });

            // Slot k holds the most recent node at depth k-1, with slot 0 for the root; the size
            // is count+1 to leave room for it.
            var tree = new TreeNode<Element>[elements.Count + 1];
            tree[0] = root;

            foreach (var element in elements)
            {
                var node = new TreeNode<Element>(element);
                tree[element.Depth + 1] = node;
                // The parent is the latest node one level up: for depths 0,1,1,0 both depth-1
                // elements go under the first depth-0 element and the last one goes under the
                // root.
                tree[element.Depth].Children.Add(node);
            }

            return root;
        }

        /// <summary>
        /// Array overload with the same slot logic as the List version.
        /// </summary>
        public static TreeNode<Element> BuildTree(Element[] elements)
        {
            var root = new TreeNode<Element>(new Element() { Principal = "Root" });

            var tree = new TreeNode<Element>[elements.Length + 1];
            tree[0] = root;

            foreach (var element in elements)
            {
                var node = new TreeNode<Element>(element);
                tree[element.Depth + 1] = node;
                tree[element.Depth].Children.Add(node);
            }

            return root;
        }
    }
}
