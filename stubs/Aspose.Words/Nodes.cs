/*
 * A stand-in for Aspose.Words (paid licence, not used here): the node tree. Only what the program
 * calls is public; a document is a tree of sections, bodies, headers/footers, tables, rows, cells,
 * paragraphs and inline nodes (runs, bookmark starts/ends, fields, images), kept in memory and read
 * or written as WordprocessingML (WordmlReader.cs / WordmlWriter.cs).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Aspose.Words
{
    public enum NodeType
    {
        Any = 0,
        Document,
        Section,
        Body,
        HeaderFooter,
        Table,
        Row,
        Cell,
        Paragraph,
        Run,
        BookmarkStart,
        BookmarkEnd,
        FieldStart,
        Shape,
        /// <summary>
        /// Raw has no counterpart in the NodeType of Aspose.Words; here it marks pieces of a read
        /// file that are kept as they were.
        /// </summary>
        Raw,
    }

    public abstract class Node
    {
        internal DocumentBase _doc;
        internal CompositeNode _parent;

        internal Node(DocumentBase doc)
        {
            _doc = doc;
        }

        public abstract NodeType NodeType { get; }

        public CompositeNode ParentNode { get { return _parent; } }

        public DocumentBase Document { get { return _doc; } }

        public CompositeNode GetAncestor(NodeType t)
        {
            for (CompositeNode p = _parent; null != p; p = p._parent)
            {
                if (p.NodeType == t)
                    return p;
            }
            return null;
        }

        public virtual string GetText()
        {
            return "";
        }

        public Node Clone(bool deep)
        {
            Node n = CloneSelf();
            n._parent = null;
            if (deep && this is CompositeNode)
            {
                CompositeNode dst = (CompositeNode)n;
                foreach (Node child in ((CompositeNode)this)._children)
                    dst.AppendChild(child.Clone(true));
            }
            return n;
        }

        /// <summary>A copy of this node with its own formatting and no children.</summary>
        internal abstract Node CloneSelf();

        internal Node NextSibling
        {
            get
            {
                if (null == _parent) return null;
                int i = _parent._children.IndexOf(this);
                return (i + 1 < _parent._children.Count) ? _parent._children[i + 1] : null;
            }
        }

        internal Node PreviousSibling
        {
            get
            {
                if (null == _parent) return null;
                int i = _parent._children.IndexOf(this);
                return (0 < i) ? _parent._children[i - 1] : null;
            }
        }

        internal void Remove()
        {
            if (null != _parent)
                _parent.RemoveChild(this);
        }

        /// <summary>Sets the owner document of this node and every node below it.</summary>
        internal void SetDocument(DocumentBase doc)
        {
            _doc = doc;
            if (this is CompositeNode)
            {
                foreach (Node child in ((CompositeNode)this)._children)
                    child.SetDocument(doc);
            }
        }
    }

    public abstract class CompositeNode : Node, IEnumerable<Node>
    {
        internal readonly List<Node> _children = new List<Node>();

        internal CompositeNode(DocumentBase doc) : base(doc) { }

        public bool IsComposite { get { return true; } }

        public bool HasChildNodes { get { return 0 < _children.Count; } }

        public void RemoveAllChildren()
        {
            foreach (Node n in _children)
                n._parent = null;
            _children.Clear();
        }

        public NodeCollection GetChildNodes(NodeType t, bool deep)
        {
            return new NodeCollection(this, t, deep);
        }

        public Node GetChild(NodeType t, int index, bool deep)
        {
            NodeCollection nodes = GetChildNodes(t, deep);
            if (0 > index)
                index += nodes.Count;
            return (0 <= index && index < nodes.Count) ? nodes[index] : null;
        }

        public Node AppendChild(Node n)
        {
            return Insert(_children.Count, n);
        }

        public int IndexOf(Node n)
        {
            return _children.IndexOf(n);
        }

        public Node InsertAfter(Node newChild, Node refChild)
        {
            if (null == refChild)
                return Insert(0, newChild);
            int i = _children.IndexOf(refChild);
            if (0 > i)
                throw new ArgumentException("The reference node is not a child of this node.");
            return Insert(i + 1, newChild);
        }

        internal Node InsertBefore(Node newChild, Node refChild)
        {
            if (null == refChild)
                return AppendChild(newChild);
            int i = _children.IndexOf(refChild);
            if (0 > i)
                throw new ArgumentException("The reference node is not a child of this node.");
            return Insert(i, newChild);
        }

        /// <summary>
        /// Aspose.Words throws when the new node was created from another document or is an
        /// ancestor of this node. This stub makes neither check: it takes the node from any parent
        /// it has and inserts it.
        /// </summary>
        internal Node Insert(int index, Node n)
        {
            if (null != n._parent)
            {
                if (n._parent == this && _children.IndexOf(n) < index)
                    index--;
                n._parent.RemoveChild(n);
            }
            _children.Insert(index, n);
            n._parent = this;
            return n;
        }

        internal void RemoveChild(Node n)
        {
            if (_children.Remove(n))
                n._parent = null;
        }

        internal Node FirstChild { get { return 0 < _children.Count ? _children[0] : null; } }

        internal Node LastChild { get { return 0 < _children.Count ? _children[_children.Count - 1] : null; } }

        /// <summary>All nodes below this one in document order (this node not included).</summary>
        internal IEnumerable<Node> Descendants()
        {
            foreach (Node n in _children.ToArray())
            {
                yield return n;
                if (n is CompositeNode)
                {
                    foreach (Node d in ((CompositeNode)n).Descendants())
                        yield return d;
                }
            }
        }

        public override string GetText()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Node n in _children)
                sb.Append(n.GetText());
            return sb.ToString();
        }

        public IEnumerator<Node> GetEnumerator()
        {
            return ((IEnumerable<Node>)_children.ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public abstract class DocumentBase : CompositeNode
    {
        internal DocumentBase() : base(null)
        {
            _doc = this;
        }
    }

    /// <summary>
    /// A live list of the nodes of one type below a node: every access looks at the tree as it
    /// is then.
    /// </summary>
    public class NodeCollection : IEnumerable<Node>
    {
        private readonly CompositeNode _root;
        private readonly NodeType _type;
        private readonly bool _deep;

        internal NodeCollection(CompositeNode root, NodeType type, bool deep)
        {
            _root = root;
            _type = type;
            _deep = deep;
        }

        private List<Node> Items()
        {
            List<Node> items = new List<Node>();
            IEnumerable<Node> all = _deep ? _root.Descendants() : _root._children;
            foreach (Node n in all)
            {
                if (NodeType.Any == _type || n.NodeType == _type)
                    items.Add(n);
            }
            return items;
        }

        public int Count { get { return Items().Count; } }

        public int IndexOf(Node n)
        {
            return Items().IndexOf(n);
        }

        public Node this[int i]
        {
            get
            {
                List<Node> items = Items();
                if (0 > i)
                    i += items.Count;
                return (0 <= i && i < items.Count) ? items[i] : null;
            }
        }

        public IEnumerator<Node> GetEnumerator()
        {
            return Items().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
