/*
 * Walks trees made of Node<T> links, going up through Parent and down through Children. Downward
 * walks use an explicit stack and push children in reverse, so they pop in list order and give a
 * depth-first pre-order result. For a root A with children B (which holds C) and D, Descendants
 * yields B, C, D. Level is only read here, never set, so the level-based methods depend on the
 * stored Level values. Family joins RootNode and Descendants to return the whole tree, root first.
 */
using System.Linq;
using System.Collections.Generic;
using WELVOTO.Mobile.Models.Transport;
using System.Collections;

namespace WELVOTO.Mobile.Models.Extensions
{
    public static class NodeExtensions
    {
        public static Node<T> RootNode<T>(this Node<T> node)
        {
            Node<T> temp = node;

            while (temp.Parent != null)
            {
                temp = temp.Parent;
            }

            return temp;
        }

        public static IList<Node<T>> Siblings<T>(this Node<T> node)
        {
            if (node.Parent != null)
            {
                // Nodes are compared by reference, so only the node itself is left out. A root
                // gets an empty list.
                return node.Parent.Children.Where(n => n != node).ToList();
            }

            return new List<Node<T>>();
        }

        public static IList<Node<T>> Descendants<T>(this Node<T> node)
        {
            IList<Node<T>> descendants = new List<Node<T>>();

            Stack<Node<T>> itemsToProcess = new Stack<Node<T>>();

            itemsToProcess.Push(node);

            while (itemsToProcess.Count > 0)
            {
                Node<T> temp = itemsToProcess.Pop();
                // The start node only seeds the walk and is not included in the result.
                if (temp != node)
                {
                    descendants.Add(temp);
                }

                for (int i = temp.Children.Count - 1; i >= 0; i--)
                {
                    itemsToProcess.Push(temp.Children[i]);
                }
            }

            return descendants;
        }

        public static IList<Node<T>> DescendantsAtLevel<T>(this Node<T> node, uint level)
        {
            IList<Node<T>> retVal = new List<Node<T>>();

            // If the node's Level is not below the requested level, the result is empty.
            if (node.Level < level)
            {
                Stack<Node<T>> itemsToProcess = new Stack<Node<T>>();

                itemsToProcess.Push(node);

                while (itemsToProcess.Count > 0)
                {
                    Node<T> temp = itemsToProcess.Pop();

                    // A matching node is collected and its children are not pushed, so nothing
                    // beneath a match is visited.
                    if (temp.Level == level)
                    {
                        retVal.Add(temp);
                    }
                    else
                    {
                        for (int i = temp.Children.Count - 1; i >= 0; i--)
                        {
                            itemsToProcess.Push(temp.Children[i]);
                        }
                    }
                }
            }

            return retVal;
        }

        public static Node<T> AnscestorAtLevel<T>(this Node<T> node, uint level)
        {
            Node<T> retVal = null;

            // Returns null when the node's Level is not above level, or when no ancestor has
            // exactly that Level.
            if (node.Level > level)
            {
                while (node.Parent != null)
                {
                    node = node.Parent;

                    if (node.Level == level)
                    {
                        retVal = node;
                        break;
                    }
                }
            }

            return retVal;
        }

        public static IList<Node<T>> Ancestors<T>(this Node<T> node)
        {
            IList<Node<T>> ancestors = new List<Node<T>>();

            // The list runs from the nearest parent up to the root.
            for (Node<T> parent = node.Parent; parent != null; parent = parent.Parent)
            {
                ancestors.Add(parent);
            }

            return ancestors;
        }

        public static IList<Node<T>> Family<T>(this Node<T> node)
        {
            Node<T> root = node.RootNode();
            IList<Node<T>> family = root.Descendants();
            family.Insert(0, root);
            return family;
        }
    }
}
