/*
 * A stand-in for Aspose.Words (paid licence, not used here): the document, its sections, bodies,
 * headers/footers and bookmarks. Every file is read and written as WordprocessingML (a .docx
 * package) whatever its extension or SaveFormat: a binary Word 97-2003 .doc/.dot can't be read or
 * written here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Aspose.Words
{
    public class Document : DocumentBase
    {
        /// <summary>The package a document was opened from; saving writes into a copy of it.</summary>
        internal byte[] _sourcePackage;
        internal readonly StyleCollection _styles;

        public Document()
        {
            _styles = new StyleCollection(this);
            Section section = new Section(this);
            section.AppendChild(new Body(this));
            section.Body.AppendChild(new Paragraph(this));
            AppendChild(section);
        }

        public Document(string path)
        {
            _styles = new StyleCollection(this);
            WordmlReader.Read(this, path);
        }

        public override NodeType NodeType { get { return NodeType.Document; } }

        internal override Node CloneSelf()
        {
            throw new NotSupportedException("A document is not cloned here.");
        }

        public StyleCollection Styles { get { return _styles; } }

        public SectionCollection Sections { get { return new SectionCollection(this); } }

        public Range Range { get { return new Range(this); } }

        public void Save(string path)
        {
            WordmlWriter.Write(this, path);
        }

        public void Save(string path, SaveFormat f)
        {
            WordmlWriter.Write(this, path);
        }

        /// <summary>Nothing to do: the page layout stand-in (Layout.cs) is worked out when asked.</summary>
        public void UpdateTableLayout()
        {
        }

        /// <summary>Nothing to do: the page layout stand-in (Layout.cs) is worked out when asked.</summary>
        public void UpdatePageLayout()
        {
        }

        /// <summary>
        /// Fills the shown result of the PAGE and NUMPAGES fields from the page-count stand-in; a
        /// word processor works them out again when it lays the document out.
        /// </summary>
        public void UpdateFields()
        {
            Layout.LayoutCollector pages = new Layout.LayoutCollector(this);
            int count = pages.PageCount;
            foreach (Node n in Descendants())
            {
                FieldNode field = n as FieldNode;
                if (null == field) continue;
                if (field.IsNumPages)
                    field.Result = count.ToString();
                else if (field.IsPage)
                    field.Result = Math.Max(1, pages.GetStartPageIndex(field)).ToString();
            }
        }
    }

    public class Section : CompositeNode
    {
        internal PageSetup _pageSetup;

        internal Section(DocumentBase doc) : base(doc)
        {
            _pageSetup = new PageSetup(null);
        }

        public override NodeType NodeType { get { return NodeType.Section; } }

        internal override Node CloneSelf()
        {
            Section s = new Section(_doc);
            s._pageSetup = _pageSetup.Clone();
            return s;
        }

        public Body Body
        {
            get
            {
                foreach (Node n in _children)
                {
                    if (n is Body) return (Body)n;
                }
                return null;
            }
        }

        internal HeaderFooter GetHeaderFooter(HeaderFooterType t)
        {
            foreach (Node n in _children)
            {
                HeaderFooter hf = n as HeaderFooter;
                if (null != hf && hf.HeaderFooterType == t) return hf;
            }
            return null;
        }
    }

    public class Body : CompositeNode
    {
        internal Body(DocumentBase doc) : base(doc) { }

        public override NodeType NodeType { get { return NodeType.Body; } }

        internal override Node CloneSelf()
        {
            return new Body(_doc);
        }
    }

    /// <summary>A header or footer of a section (its story of paragraphs and tables).</summary>
    internal class HeaderFooter : CompositeNode
    {
        internal readonly HeaderFooterType HeaderFooterType;

        /// <summary>Relationship id of the part it was read from, so saving writes it back there.</summary>
        internal string SourceRelId;

        internal HeaderFooter(DocumentBase doc, HeaderFooterType t) : base(doc)
        {
            HeaderFooterType = t;
        }

        internal bool IsHeader
        {
            get
            {
                return HeaderFooterType.HeaderPrimary == HeaderFooterType || HeaderFooterType.HeaderFirst == HeaderFooterType
                    || HeaderFooterType.HeaderEven == HeaderFooterType;
            }
        }

        public override NodeType NodeType { get { return NodeType.HeaderFooter; } }

        internal override Node CloneSelf()
        {
            return new HeaderFooter(_doc, HeaderFooterType);
        }
    }

    public class SectionCollection : IEnumerable<Section>
    {
        private readonly Document _doc;

        internal SectionCollection(Document doc)
        {
            _doc = doc;
        }

        private List<Section> Items()
        {
            List<Section> items = new List<Section>();
            foreach (Node n in _doc._children)
            {
                if (n is Section) items.Add((Section)n);
            }
            return items;
        }

        public IEnumerator<Section> GetEnumerator()
        {
            return Items().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Range
    {
        private readonly CompositeNode _node;

        internal Range(CompositeNode node)
        {
            _node = node;
        }

        public BookmarkCollection Bookmarks { get { return new BookmarkCollection(_node); } }
    }

    public class BookmarkStart : Node
    {
        internal string _name;

        public BookmarkStart(DocumentBase d, string name) : base(d)
        {
            _name = name;
        }

        public override NodeType NodeType { get { return NodeType.BookmarkStart; } }

        internal override Node CloneSelf()
        {
            return new BookmarkStart(_doc, _name);
        }
    }

    public class BookmarkEnd : Node
    {
        internal string _name;

        public BookmarkEnd(DocumentBase d, string name) : base(d)
        {
            _name = name;
        }

        public override NodeType NodeType { get { return NodeType.BookmarkEnd; } }

        internal override Node CloneSelf()
        {
            return new BookmarkEnd(_doc, _name);
        }
    }

    public class Bookmark
    {
        private readonly BookmarkStart _start;
        private readonly BookmarkEnd _end;

        internal Bookmark(BookmarkStart start, BookmarkEnd end)
        {
            _start = start;
            _end = end;
        }

        public BookmarkStart BookmarkStart { get { return _start; } }

        public BookmarkEnd BookmarkEnd { get { return _end; } }

        public string Name
        {
            get { return _start._name; }
            set { _start._name = value; _end._name = value; }
        }

        /// <summary>
        /// The text between the start and the end. Setting it removes what lies between them and
        /// puts one run with the new text after the start.
        /// </summary>
        public string Text
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (Node n in Between())
                    sb.Append(n.GetText());
                return sb.ToString();
            }
            set
            {
                Font font = null;
                foreach (Node n in Between())
                {
                    if (null == font && n is Run) font = ((Run)n).Font.Clone();
                    n.Remove();
                }
                Run run = new Run(_start.Document, value);
                if (null != font) run._font = font;
                _start.ParentNode.InsertAfter(run, _start);
            }
        }

        /// <summary>The outermost nodes between the start and the end, in document order.</summary>
        private List<Node> Between()
        {
            List<Node> nodes = new List<Node>();
            CompositeNode root = (CompositeNode)_start.Document ?? _start.ParentNode;
            bool inside = false;
            Node skipBelow = null;
            foreach (Node n in root.Descendants())
            {
                if (n == _start) { inside = true; continue; }
                if (n == _end) break;
                if (!inside) continue;
                if (null != skipBelow && IsBelow(n, skipBelow)) continue;
                // a block holding the end is entered, not taken whole
                if (n is CompositeNode && IsBelow(_end, n)) continue;
                nodes.Add(n);
                skipBelow = n;
            }
            return nodes;
        }

        private static bool IsBelow(Node n, Node ancestor)
        {
            for (CompositeNode p = n.ParentNode; null != p; p = p.ParentNode)
            {
                if (p == ancestor) return true;
            }
            return false;
        }
    }

    public class BookmarkCollection : IEnumerable<Bookmark>
    {
        private readonly List<Bookmark> _items = new List<Bookmark>();

        internal BookmarkCollection(CompositeNode root)
        {
            List<BookmarkStart> starts = new List<BookmarkStart>();
            Dictionary<string, BookmarkEnd> ends = new Dictionary<string, BookmarkEnd>(StringComparer.OrdinalIgnoreCase);
            foreach (Node n in root.Descendants())
            {
                if (n is BookmarkStart)
                    starts.Add((BookmarkStart)n);
                else if (n is BookmarkEnd && !ends.ContainsKey(((BookmarkEnd)n)._name))
                    ends.Add(((BookmarkEnd)n)._name, (BookmarkEnd)n);
            }
            foreach (BookmarkStart s in starts)
            {
                BookmarkEnd e;
                if (ends.TryGetValue(s._name, out e) && null == this[s._name])
                    _items.Add(new Bookmark(s, e));
            }
        }

        public int Count { get { return _items.Count; } }

        /// <summary>The bookmark of that name (case ignored), or null when there is none.</summary>
        public Bookmark this[string n]
        {
            get
            {
                foreach (Bookmark b in _items)
                {
                    if (string.Equals(b.Name, n, StringComparison.OrdinalIgnoreCase)) return b;
                }
                return null;
            }
        }

        public IEnumerator<Bookmark> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
