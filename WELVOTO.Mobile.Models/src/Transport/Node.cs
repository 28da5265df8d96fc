/*
 * Holds one tree node's data, parent link, child list and level. Both constructors start the node
 * with no parent and an empty child list.
 */
using System.Collections.Generic;

namespace WELVOTO.Mobile.Models.Transport
{
    public class Node<T>
    {
        public Node(T data) : this()
        {
            Data = data;
        }

        public Node()
        {
            Parent = null;
            Children = new List<Node<T>>();
        }

        public T Data { get; set; }

        public Node<T> Parent { get; set; }

        public List<Node<T>> Children { get; set; }
        
        public uint Level { get; set; }
    }
}
