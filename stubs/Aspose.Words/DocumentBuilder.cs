/*
 * A stand-in for Aspose.Words (paid licence, not used here): the document builder. It keeps a
 * cursor (a paragraph and the inline node it stands before, null at the paragraph's end), a
 * current font for new text and a row format for new rows, and inserts nodes into the tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Words.Tables;

namespace Aspose.Words
{
    public class DocumentBuilder
    {
        private readonly Document _doc;
        private Paragraph _para;
        private Node _next;
        private Font _font = new Font(null);
        private readonly Stack<Font> _fontStack = new Stack<Font>();
        private readonly RowFormat _rowFormat = new RowFormat(null);
        private readonly Stack<TableState> _tables = new Stack<TableState>();

        private class TableState
        {
            internal Table Table;
            internal Row Row;
            internal Paragraph After;
        }

        public DocumentBuilder(Document d)
        {
            _doc = d;
            MoveToDocumentStart();
        }

        public Font Font { get { return _font; } }

        /// <summary>The format of the paragraph the cursor is in.</summary>
        public ParagraphFormat ParagraphFormat { get { return _para.ParagraphFormat; } }

        /// <summary>Applied to each row as it is ended.</summary>
        public RowFormat RowFormat { get { return _rowFormat; } }

        /// <summary>The page setup of the section the cursor is in.</summary>
        public PageSetup PageSetup { get { return CurrentSection._pageSetup; } }

        /// <summary>The inline node the cursor stands before; null at the end of a paragraph.</summary>
        public Node CurrentNode { get { return _next; } }

        private Section CurrentSection
        {
            get { return (Section)_para.GetAncestor(NodeType.Section) ?? _doc._children.OfType<Section>().First(); }
        }

        private List<Section> Sections { get { return _doc._children.OfType<Section>().ToList(); } }

        public void PushFont()
        {
            _fontStack.Push(_font.Clone());
        }

        public void PopFont()
        {
            if (0 < _fontStack.Count)
                _font = _fontStack.Pop();
        }

        #region moving
        private void MoveTo(Paragraph para, Node next)
        {
            _para = para;
            _next = next;
            _tables.Clear();
            // text written here takes the font of the run beside the cursor, if there is one
            Run run = null;
            for (Node n = (null == next ? para.LastChild : next.PreviousSibling); null != n && null == run; n = n.PreviousSibling)
                run = n as Run;
            for (Node n = next; null != n && null == run; n = n.NextSibling)
                run = n as Run;
            if (null != run)
                _font = run.Font.Clone();
        }

        private static Paragraph FirstParagraph(CompositeNode story)
        {
            Paragraph p = story.Descendants().OfType<Paragraph>().FirstOrDefault();
            if (null == p)
                p = (Paragraph)story.AppendChild(new Paragraph(story.Document));
            return p;
        }

        public void MoveToDocumentStart()
        {
            Paragraph p = FirstParagraph(Sections[0].Body);
            MoveTo(p, p.FirstChild);
        }

        public void MoveToDocumentEnd()
        {
            Body body = Sections[Sections.Count - 1].Body;
            Paragraph p = body.LastChild as Paragraph;
            if (null == p)
                p = (Paragraph)body.AppendChild(new Paragraph(_doc));
            MoveTo(p, null);
        }

        public void MoveToSection(int i)
        {
            Paragraph p = FirstParagraph(Sections[i].Body);
            MoveTo(p, p.FirstChild);
        }

        /// <summary>Moves to the start of the section's header or footer, making it when missing.</summary>
        public void MoveToHeaderFooter(HeaderFooterType t)
        {
            Section section = CurrentSection;
            HeaderFooter hf = section.GetHeaderFooter(t);
            if (null == hf)
                hf = (HeaderFooter)section.AppendChild(new HeaderFooter(_doc, t));
            Paragraph p = FirstParagraph(hf);
            MoveTo(p, p.FirstChild);
        }

        /// <summary>
        /// Moves to just after the bookmark's start. When there is no such bookmark it returns
        /// false and the cursor stays where it was.
        /// </summary>
        public bool MoveToBookmark(string name)
        {
            BookmarkStart start = _doc.Descendants().OfType<BookmarkStart>()
                .FirstOrDefault(b => string.Equals(b._name, name, StringComparison.OrdinalIgnoreCase));
            Paragraph p = null == start ? null : start.ParentNode as Paragraph;
            if (null == p)
                return false;
            MoveTo(p, start.NextSibling);
            return true;
        }

        /// <summary>
        /// Moves into a cell of a table of the current story; a negative table index counts from the
        /// last table. The character index counts text characters of the cell's first paragraph.
        /// </summary>
        public void MoveToCell(int table, int row, int col, int charIndex)
        {
            CompositeNode story = (CompositeNode)_para.GetAncestor(NodeType.Body) ?? (CompositeNode)_para.GetAncestor(NodeType.HeaderFooter) ?? Sections[0].Body;
            NodeCollection tables = story.GetChildNodes(NodeType.Table, true);
            Table t = tables[table] as Table;
            Row r = null == t ? null : t.Rows[row];
            Cell c = null == r ? null : r.Cells[col];
            if (null == c)
                throw new ArgumentOutOfRangeException("table", "There is no such cell.");
            Paragraph p = c.FirstParagraph ?? (Paragraph)c.AppendChild(new Paragraph(_doc));
            Node next = p.FirstChild;
            int pos = 0;
            while (null != next && (0 > charIndex || pos < charIndex))
            {
                pos += next.GetText().Length;
                next = next.NextSibling;
            }
            MoveTo(p, next);
        }
        #endregion

        #region text and breaks
        private Node InsertInline(Node n)
        {
            _para.InsertBefore(n, _next);
            return n;
        }

        /// <summary>Writes text at the cursor in the current font; a line end starts a new paragraph.</summary>
        public void Write(string s)
        {
            if (string.IsNullOrEmpty(s))
                return;
            string[] parts = s.Replace("\r\n", "\r").Replace('\n', '\r').Split('\r');
            for (int i = 0; i < parts.Length; i++)
            {
                if (0 < i)
                    SplitParagraph();
                if (0 < parts[i].Length)
                {
                    Run run = new Run(_doc, parts[i]);
                    run._font = _font.Clone();
                    InsertInline(run);
                }
            }
        }

        public void Writeln(string s)
        {
            Write(s);
            SplitParagraph();
        }

        public void InsertBreak(BreakType t)
        {
            if (BreakType.ParagraphBreak == t)
            {
                SplitParagraph();
            }
            else if (BreakType.PageBreak == t)
            {
                Run run = new Run(_doc, "\f");
                run._font = _font.Clone();
                InsertInline(run);
            }
            else
            {
                InsertSectionBreak();
            }
        }

        /// <summary>Ends the paragraph at the cursor; what follows the cursor goes into a new paragraph after it.</summary>
        private void SplitParagraph()
        {
            Paragraph p = (Paragraph)_para.CloneSelf();
            while (null != _next)
            {
                Node n = _next;
                _next = n.NextSibling;
                p.AppendChild(n);
            }
            _para.ParentNode.InsertAfter(p, _para);
            _para = p;
            _next = p.FirstChild;
        }

        /// <summary>The content after the cursor goes into a new section with a copy of this one's page setup.</summary>
        private void InsertSectionBreak()
        {
            if (!(_para.ParentNode is Body))
                throw new InvalidOperationException("A section break can only be inserted in the main text.");
            Section section = CurrentSection;
            SplitParagraph();
            Section newSection = (Section)section.CloneSelf();
            Body body = new Body(_doc);
            newSection.AppendChild(body);
            for (Node n = _para; null != n; )
            {
                Node following = n.NextSibling;
                body.AppendChild(n);
                n = following;
            }
            _doc.InsertAfter(newSection, section);
        }

        /// <summary>Inserts a field such as PAGE or NUMPAGES; its result is filled by Document.UpdateFields.</summary>
        public Node InsertField(string code)
        {
            FieldNode field = new FieldNode(_doc, code, "1");
            field._font = _font.Clone();
            return InsertInline(field);
        }
        #endregion

        #region images
        public Node InsertImage(string file)
        {
            return InsertImage(file, -1, -1);
        }

        /// <summary>Inserts a picture shown at the given size in points (a negative size keeps the picture's own).</summary>
        public Node InsertImage(string file, double w, double h)
        {
            byte[] bytes = File.ReadAllBytes(file);
            double pxW, pxH, dpiX, dpiY;
            string contentType = ImageInfo.Read(bytes, out pxW, out pxH, out dpiX, out dpiY);
            if (null == contentType)
                throw new NotSupportedException("Only PNG, JPEG, GIF, BMP and TIFF pictures can be inserted: " + file);
            if (0 > w || 0 > h)
            {
                if (0 >= pxW || 0 >= pxH)
                    throw new NotSupportedException("The size of the picture can't be read: " + file);
                w = pxW * 72 / dpiX;
                h = pxH * 72 / dpiY;
            }
            Shape shape = new Shape(_doc) { ImageBytes = bytes, ContentType = contentType, Width = w, Height = h };
            return InsertInline(shape);
        }
        #endregion

        #region tables
        /// <summary>Starts a table before the paragraph the cursor is in (split first if the cursor is not at its start).</summary>
        public Table StartTable()
        {
            if (null != (null == _next ? _para.LastChild : _next.PreviousSibling))
                SplitParagraph();
            Table table = new Table(_doc);
            _para.ParentNode.InsertBefore(table, _para);
            _tables.Push(new TableState { Table = table, After = _para });
            return table;
        }

        /// <summary>Adds a cell to the current row (starting a row when none is open) and moves into it.</summary>
        public Cell InsertCell()
        {
            if (0 == _tables.Count)
                StartTable();
            TableState state = _tables.Peek();
            if (null == state.Row)
            {
                state.Row = new Row(_doc);
                state.Row._format.SetFrom(_rowFormat);
                state.Table.AppendChild(state.Row);
            }
            Cell cell = new Cell(_doc);
            Paragraph p = new Paragraph(_doc);
            p._format = _para.ParagraphFormat.Clone();
            cell.AppendChild(p);
            state.Row.AppendChild(cell);
            _para = p;
            _next = null;
            return cell;
        }

        public Row EndRow()
        {
            if (0 == _tables.Count)
                return null;
            TableState state = _tables.Peek();
            Row row = state.Row;
            if (null != row)
                row._format.SetFrom(_rowFormat);
            state.Row = null;
            return row;
        }

        /// <summary>Ends the table and moves back to the paragraph after it.</summary>
        public Table EndTable()
        {
            if (0 == _tables.Count)
                return null;
            EndRow();
            TableState state = _tables.Pop();
            _para = state.After;
            _next = _para.FirstChild;
            return state.Table;
        }
        #endregion
    }
}
