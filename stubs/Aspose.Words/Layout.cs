/*
 * A stand-in for Aspose.Words (paid licence, not used here): page layout. No package served here
 * lays pages out, so this is a plain stand-in: a page ends only at a page break, a
 * page-break-before paragraph or a new section. Text never flows onto a next page by itself and
 * tables are never split. Each page has one column holding a line per paragraph (with a span per
 * run) and a row per table row; rectangles are rough (every text line about 15 points high).
 * Page indexes are 1-based; a node outside the main text (header, footer) is on page 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Aspose.Words.Tables;

namespace Aspose.Words.Layout
{
    /// <summary>
    /// Aspose.Words also has entity types such as Cell, HeaderFooter and Footnote; this stub builds
    /// only the types listed here, so a table cell is never an entity of its own.
    /// </summary>
    public enum LayoutEntityType
    {
        None,
        Page,
        Column,
        Row,
        Line,
        Span,
    }

    internal class LayoutEntity
    {
        internal LayoutEntityType Type;
        internal string Kind = "";
        internal string Text = "";
        internal int PageIndex;
        internal RectangleF Rectangle;
        internal LayoutEntity Parent;
        internal readonly List<LayoutEntity> Children = new List<LayoutEntity>();

        internal LayoutEntity Add(LayoutEntity child)
        {
            child.Parent = this;
            child.PageIndex = PageIndex;
            Children.Add(child);
            return child;
        }

        internal int Depth { get { int d = 0; for (LayoutEntity p = Parent; null != p; p = p.Parent) d++; return d; } }

        internal LayoutEntity Root { get { LayoutEntity e = this; while (null != e.Parent) e = e.Parent; return e; } }
    }

    /// <summary>Counts the pages of a document from its breaks and builds the entity tree.</summary>
    internal class PageCounter
    {
        private const float LineHeight = 15;
        internal readonly LayoutEntity Root = new LayoutEntity { Type = LayoutEntityType.None };
        internal readonly Dictionary<Node, int> Start = new Dictionary<Node, int>();
        internal readonly Dictionary<Node, int> End = new Dictionary<Node, int>();
        internal readonly Dictionary<Node, LayoutEntity> Entities = new Dictionary<Node, LayoutEntity>();
        private int _page;
        private bool _pageEmpty;
        private LayoutEntity _column;
        private float _y;
        private PageSetup _setup;

        internal PageCounter(Document doc)
        {
            foreach (Section section in doc._children.OfType<Section>())
            {
                _setup = section._pageSetup;
                NewPage();
                int first = _page;
                Body body = section.Body;
                if (null != body)
                {
                    foreach (Node block in body._children)
                        Block(block);
                }
                Start[section] = first;
                End[section] = _page;
                if (null != body) { Start[body] = first; End[body] = _page; }
            }
        }

        private void NewPage()
        {
            _page++;
            _pageEmpty = true;
            float w = (float)_setup.PageWidth, h = (float)_setup.PageHeight;
            float l = (float)_setup.LeftMargin, t = (float)_setup.TopMargin;
            LayoutEntity page = Root.Add(new LayoutEntity { Type = LayoutEntityType.Page, Rectangle = new RectangleF(0, 0, w, h) });
            page.PageIndex = _page;
            _column = page.Add(new LayoutEntity
            {
                Type = LayoutEntityType.Column,
                Rectangle = new RectangleF(l, t, w - l - (float)_setup.RightMargin, h - t - (float)_setup.BottomMargin)
            });
            _y = t;
        }

        private LayoutEntity Place(LayoutEntityType type, float height)
        {
            RectangleF col = _column.Rectangle;
            LayoutEntity e = _column.Add(new LayoutEntity { Type = type, Rectangle = new RectangleF(col.X, _y, col.Width, height) });
            _y += height;
            return e;
        }

        private void Block(Node block)
        {
            Paragraph para = block as Paragraph;
            if (null != para && para.ParagraphFormat.PageBreakBefore && !_pageEmpty)
                NewPage();
            Start[block] = _page;
            if (null != para)
            {
                int lines = 1 + para.GetText().Count(c => '\v' == c);
                LayoutEntity line = Place(LayoutEntityType.Line, LineHeight * lines);
                Entities[block] = line;
                foreach (Node n in para._children)
                {
                    Start[n] = End[n] = _page;
                    string text = n.GetText();
                    if (0 < text.Length)
                        line.Add(new LayoutEntity { Type = LayoutEntityType.Span, Kind = "TEXT", Text = text, Rectangle = line.Rectangle });
                    foreach (char c in text.Where(c => '\f' == c))
                        NewPage();
                }
            }
            else if (block is Table)
            {
                foreach (Row row in ((Table)block)._children.OfType<Row>())
                {
                    int lines = row._children.OfType<Cell>().Select(c => Math.Max(1, c._children.Count)).DefaultIfEmpty(1).Max();
                    float height = Math.Max((float)row.RowFormat.Height, LineHeight * lines);
                    LayoutEntity entity = Place(LayoutEntityType.Row, height);
                    Entities[row] = entity;
                    foreach (Node n in row.Descendants())
                        Entities[n] = entity;
                }
                foreach (Node n in ((Table)block).Descendants())
                    Start[n] = End[n] = _page;
            }
            _pageEmpty = false;
            End[block] = _page;
        }

        internal int PageOf(Node n, bool end)
        {
            for (Node x = n; null != x; x = x.ParentNode)
            {
                int page;
                if ((end ? End : Start).TryGetValue(x, out page))
                    return page;
            }
            return 0;
        }

        internal LayoutEntity EntityOf(Node n)
        {
            for (Node x = n; null != x; x = x.ParentNode)
            {
                LayoutEntity e;
                if (Entities.TryGetValue(x, out e))
                    return e;
            }
            return null;
        }
    }

    public class LayoutCollector
    {
        private readonly Document _doc;

        /// <summary>
        /// Unlike Aspose.Words, which answers from the page layout it last built, this stub lays
        /// the document out again on every call, so its results follow later edits to the document.
        /// </summary>
        public LayoutCollector(Document d)
        {
            _doc = d;
        }

        internal int PageCount { get { return new PageCounter(_doc).Root.Children.Count; } }

        /// <summary>The line (paragraph) or row (table) entity that holds the node, or null outside the main text.</summary>
        public object GetEntity(Node n)
        {
            // Aspose.Words maps a paragraph to the span of its paragraph mark; this stub returns
            // the whole line entity, and a run or other node inside a paragraph gets its
            // paragraph's line.
            return new PageCounter(_doc).EntityOf(n);
        }

        public int GetStartPageIndex(Node n)
        {
            return new PageCounter(_doc).PageOf(n, false);
        }

        public int GetEndPageIndex(Node n)
        {
            return new PageCounter(_doc).PageOf(n, true);
        }
    }

    public class LayoutEnumerator
    {
        private readonly Document _doc;
        private LayoutEntity _current;

        public LayoutEnumerator(Document d)
        {
            _doc = d;
            Reset();
        }

        /// <summary>Moves to the first page, counting the pages of the document as it is now.</summary>
        public void Reset()
        {
            _current = new PageCounter(_doc).Root.Children[0];
        }

        public object Current
        {
            get { return _current; }
            set { _current = (LayoutEntity)value; }
        }

        public LayoutEntityType Type { get { return _current.Type; } }

        public string Kind { get { return _current.Kind; } }

        public string Text { get { return _current.Text; } }

        public RectangleF Rectangle { get { return _current.Rectangle; } }

        public int PageIndex { get { return _current.PageIndex; } }

        private bool MoveTo(LayoutEntity e)
        {
            if (null == e) return false;
            _current = e;
            return true;
        }

        public bool MoveParent()
        {
            return MoveTo(null != _current.Parent && null != _current.Parent.Parent ? _current.Parent : null);
        }

        public bool MoveParent(LayoutEntityType t)
        {
            LayoutEntity e = _current.Parent;
            while (null != e && e.Type != t) e = e.Parent;
            return MoveTo(e);
        }

        public bool MoveFirstChild()
        {
            return MoveTo(_current.Children.FirstOrDefault());
        }

        public bool MoveLastChild()
        {
            return MoveTo(_current.Children.LastOrDefault());
        }

        private LayoutEntity Sibling(int step)
        {
            if (null == _current.Parent) return null;
            List<LayoutEntity> siblings = _current.Parent.Children;
            int i = siblings.IndexOf(_current) + step;
            return (0 <= i && i < siblings.Count) ? siblings[i] : null;
        }

        public bool MoveNext()
        {
            return MoveTo(Sibling(1));
        }

        public bool MovePrevious()
        {
            return MoveTo(Sibling(-1));
        }

        /// <summary>The entities of the current one's depth in document order, across pages.</summary>
        private LayoutEntity Logical(int step)
        {
            int depth = _current.Depth;
            List<LayoutEntity> level = new List<LayoutEntity> { _current.Root };
            for (int d = 0; d < depth; d++)
                level = level.SelectMany(e => e.Children).ToList();
            int i = level.IndexOf(_current) + step;
            return (0 <= i && i < level.Count) ? level[i] : null;
        }

        public bool MoveNextLogical()
        {
            return MoveTo(Logical(1));
        }

        public bool MovePreviousLogical()
        {
            return MoveTo(Logical(-1));
        }
    }
}
