/*
 * Tests the Word report code on documents built in memory with Aspose.Words. It covers reading
 * template bookmarks into BookMarkItem entries, and the engine's table, merge, bookmark and
 * document-insert helpers. Each test instance creates its own temporary folder in the constructor
 * and deletes it with its contents in Dispose; files that are saved and reopened go there. The
 * nested Engine exposes the engine's protected members, and the Mark helper adds an empty bookmark
 * after the text already in a paragraph.
 */
using System;
using System.IO;
using Aspose.Words;
using Aspose.Words.Tables;
using GarroRa.Model.Report;
using GarroRa.Model.Report.BookMark;
using GarroRa.Model.Report.CustomTemplate;
using Xunit;

namespace GarroRa.Tests
{
    /// <summary>
    /// Word report code (custom templates, page tables) through the Aspose.Words stand-in; only
    /// what touches no App member.
    /// </summary>
    public class ReportTemplateTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps runs from sharing or overwriting each other's files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "GarroRaWord_" + Guid.NewGuid().ToString("N"));

        public ReportTemplateTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The recursive delete removes every saved template and document along with the
            // folder.
            Directory.Delete(_dir, true);
        }

        /// <summary>Opens the engine's protected helpers to the tests.</summary>
        private class Engine : AsposeWordsEngine
        {
            /// <summary>
            /// An empty path gives a new document; passing a saved file's path gives an engine
            /// whose tables can be read back, as the round-trip test does.
            /// </summary>
            public Engine(string path = "") { CreateDocument(path); }
            public Document Doc { get { return _wdDoc; } }
            public DocumentBuilder Builder { get { return _wdBuilder; } }
            /// <summary>
            /// Every table made here passes the same fixed values 20 and 60 for the last two
            /// arguments.
            /// </summary>
            public Table NewTable(int rows, int cols) { return InsertTable(rows, cols, 20, 60); }
            public void Merge(Table t, int row, int col, int rowspan, int colspan) { MergeCell(t, row, col, rowspan, colspan); }
            public void Text(Table t, int row, int col, string s) { SetCellText(t, row, col, s); }
            public string CellText(Table t, int row, int col) { return GetCellText(t, row, col); }
            public void AddRow(Table t, int row) { InsertOneRow(t, row); }
            public void CopyMerges(Table t, int row) { AutoSetAppendRowFormat(t, row); }
            public void Mark(Node after, string name) { InsertBookMark(after, name); }
            public static void Insert(Node after, Document src) { InsertDocument(after, src); }
            public Table Table(int i) { return TableAt(i); }
            public void Save(string path) { SaveDocument(path); }
        }

        private static Paragraph FirstParagraph(Document doc)
        {
            // Searches the whole tree; in a fresh document the builder's first Write goes into
            // this paragraph.
            return (Paragraph)doc.GetChildNodes(NodeType.Paragraph, true)[0];
        }

        private static void Mark(Paragraph p, string name)
        {
            // Start and end are appended back to back, so the bookmark is empty and sits after the
            // paragraph's current text, which the query reads as its label.
            p.AppendChild(new BookmarkStart(p.Document, name));
            p.AppendChild(new BookmarkEnd(p.Document, name));
        }

        [Fact]
        public void QueryBookMarks_ReadsLabelsAndCellsOfTemplate()
        {
            // a template as a user makes it: a line label, a label cell with the value cell to
            // its right, a "label: value" cell, and a multi-hole column in a second table
            Document doc = new Document();
            DocumentBuilder b = new DocumentBuilder(doc);
            b.Write("工程名称：");
            Mark(FirstParagraph(doc), "IXREMEX_P_ProjectName");
            b.InsertBreak(BreakType.ParagraphBreak);
            b.StartTable();
            b.InsertCell(); b.Write("孔号");
            // The bookmark sits in the empty cell to the right of the "孔号" cell, so its label
            // comes from the neighbouring cell.
            Mark(b.InsertCell().FirstParagraph, "IXREMEX_T_HoleNo_R");
            b.EndRow();
            // Here the label text and the bookmark share one cell, so the label is the cell's own
            // text.
            Cell label = b.InsertCell(); b.Write("孔深：");
            Mark(label.FirstParagraph, "IXREMEX_T_DesignDepth");
            b.InsertCell();
            b.EndRow();
            b.EndTable();
            b.InsertBreak(BreakType.ParagraphBreak);
            b.StartTable();
            b.InsertCell(); b.Write("序号");
            b.EndRow();
            Mark(b.InsertCell().FirstParagraph, "IXREMEX_T_No_DM");
            b.EndRow();
            b.EndTable();
            string path = Path.Combine(_dir, "template.dot");
            doc.Save(path);

            BookMarksCollection items = new BookMarksCollection();
            // The query reads the file from disk, so this also covers loading a saved template.
            Assert.True(new CQueryBookMarkFromDot().QueryBookMarks(path, items));

            // Items follow document order, so the indexes below match the order in which the
            // bookmarks were written; table indexes count tables in the order they appear.
            Assert.Equal(4, items.Count);
            BookMarkItem line = items[0], right = items[1], own = items[2], multi = items[3];
            Assert.Equal("ProjectName", line.InnerParaName);
            Assert.Equal("工程名称", line.ParaName);
            Assert.Equal("工程名称：", line.OtherName);
            // A bookmark outside any table has TableIndex −1 and page 1; ParaName drops the
            // trailing full-width colon, while OtherName keeps it.
            Assert.Equal(1, line.PageNum);
            Assert.Equal(-1, line.TableIndex);

            Assert.Equal(BookMarkItem.eValueLocation.RightCellOfLabelCell, right.ValueLocation);
            Assert.Equal("孔号", right.OtherName);
            Assert.Equal(new[] { 0, 0, 1 }, new[] { right.TableIndex, right.RowIndex, right.ColIndex });

            Assert.Equal(BookMarkItem.eValueLocation.RightOfLabelCell, own.ValueLocation);
            Assert.Equal("孔深：", own.OtherName);
            Assert.Equal(new[] { 0, 1, 0 }, new[] { own.TableIndex, own.RowIndex, own.ColIndex });

            Assert.Equal(BookMarkItem.eValueType.MultiHole_Text, multi.ValueType);
            Assert.Equal(new[] { 1, 1, 0 }, new[] { multi.TableIndex, multi.RowIndex, multi.ColIndex });
        }

        [Fact]
        public void QueryBookMarks_EachBookmarkOfALineTakesTheTextBeforeIt()
        {
            Document doc = new Document();
            DocumentBuilder b = new DocumentBuilder(doc);
            b.Write("工程名称：");
            Mark(FirstParagraph(doc), "IXREMEX_P_ProjectName");
            // Both bookmarks end up in one paragraph, so the second label must be only the text
            // written after the first bookmark, not the whole line.
            b.Write("工程地点：");
            Mark(FirstParagraph(doc), "IXREMEX_P_ProjectSite");
            string path = Path.Combine(_dir, "line.dot");
            doc.Save(path);

            BookMarksCollection items = new BookMarksCollection();
            Assert.True(new CQueryBookMarkFromDot().QueryBookMarks(path, items));

            Assert.Equal(new[] { "工程名称：", "工程地点：" }, new[] { items[0].OtherName, items[1].OtherName });
        }

        [Fact]
        public void QueryBookMarks_FileThatIsNoWordprocessingML_ReturnsFalse()

        {
            // a binary Word 97-2003 template can't be read: the query reports failure, adds nothing
            string path = Path.Combine(_dir, "old.dot");
            File.WriteAllBytes(path, new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1, 0, 0, 0, 0 });
            BookMarksCollection items = new BookMarksCollection();

            // A file that can't be parsed and a file that does not exist both return false.
            Assert.False(new CQueryBookMarkFromDot().QueryBookMarks(path, items));
            Assert.False(new CQueryBookMarkFromDot().QueryBookMarks(Path.Combine(_dir, "missing.dot"), items));
            // Failed queries add nothing, so the collection stays empty.
            Assert.Equal(0, items.Count);
        }

        [Fact]
        public void PageTable_MergesAndFillsCells_AndReadsBackFromFile()
        {
            Engine e = new Engine();
            Table t = e.NewTable(4, 3);
            e.Merge(t, 0, 0, 2, 2);
            e.Text(t, 0, 0, "孔深\n(m)");
            // A row or column outside the table is ignored without an exception; reading such a
            // cell gives an empty string.
            e.Text(t, 9, 0, "out of range");
            e.Text(t, 0, 7, "out of range");

            // each merged row starts a horizontal merge; only the first column merges down
            Assert.Equal(new[] { CellMerge.First, CellMerge.Previous, CellMerge.None },
                new[] { t.Rows[0].Cells[0].CellFormat.HorizontalMerge, t.Rows[0].Cells[1].CellFormat.HorizontalMerge, t.Rows[0].Cells[2].CellFormat.HorizontalMerge });
            // Row 1 is part of the merged block, so it also begins its own horizontal merge.
            Assert.Equal(CellMerge.First, t.Rows[1].Cells[0].CellFormat.HorizontalMerge);
            Assert.Equal(new[] { CellMerge.First, CellMerge.Previous, CellMerge.None },
                new[] { t.Rows[0].Cells[0].CellFormat.VerticalMerge, t.Rows[1].Cells[0].CellFormat.VerticalMerge, t.Rows[2].Cells[0].CellFormat.VerticalMerge });
            Assert.Equal(CellMerge.None, t.Rows[1].Cells[1].CellFormat.VerticalMerge);
            // one paragraph per text line
            Assert.Equal("孔深\r(m)\a", e.CellText(t, 0, 0));
            Assert.Equal("", e.CellText(t, 9, 0));

            string path = Path.Combine(_dir, "page.doc");
            // The save and reopen show that merged, multi-line cell text survives the file; Table
            // gives null for an index past the last table instead of throwing.
            e.Save(path);
            Engine opened = new Engine(path);
            Assert.Equal("孔深\r(m)\a", opened.CellText(opened.Table(0), 0, 0));
            Assert.Null(opened.Table(1));
        }

        [Fact]
        public void MultiHoleRows_CopyFormatNotText()
        {
            Engine e = new Engine();
            Table t = e.NewTable(3, 3);
            // Columns 1–2 of row 1 are merged, so the format that inserted rows copy includes that
            // merge.
            e.Merge(t, 1, 1, 1, 2);
            e.Text(t, 1, 0, "1");

            // Inserting at row 1 adds a new row 2 with the same cells and merges but no text; row
            // 9 is out of range and adds nothing, which leaves 4 rows.
            e.AddRow(t, 1);
            e.AddRow(t, 9);

            Assert.Equal(4, t.Rows.Count);
            Assert.Equal(3, t.Rows[2].Cells.Count);
            Assert.Equal(CellMerge.First, t.Rows[2].Cells[1].CellFormat.HorizontalMerge);
            Assert.Equal("\a", t.Rows[2].Cells[0].GetText());
            // rows from the given one on take the merges of the row above it
            e.CopyMerges(t, 3);
            Assert.Equal(CellMerge.Previous, t.Rows[3].Cells[2].CellFormat.HorizontalMerge);
            Assert.Equal(CellMerge.None, t.Rows[0].Cells[2].CellFormat.HorizontalMerge);
        }

        [Fact]
        public void GraphBookmark_TakesTitleAndInsertedReport()
        {
            Engine e = new Engine();
            e.Builder.Write("附图：");
            Mark(FirstParagraph(e.Doc), "IXREMEX_P_Graph");
            // The second bookmark goes into the paragraph holding the first bookmark's end, which
            // is the same title paragraph.
            e.Mark(e.Doc.Range.Bookmarks["IXREMEX_P_Graph"].BookmarkEnd.ParentNode, "IXREMEX_P_Graph_1");
            Bookmark graph = e.Doc.Range.Bookmarks["IXREMEX_P_Graph_1"];
            graph.Text = "附图1:孔号A1";

            // the report of one file: two pages, each a table in its own section
            Engine report = new Engine();
            report.NewTable(2, 2);
            report.Builder.MoveToDocumentEnd();
            report.Builder.InsertBreak(BreakType.SectionBreakNewPage);
            report.NewTable(3, 2);
            // The report's tables are placed after the title paragraph and outside it, so the
            // title bookmark's text is kept.
            Engine.Insert(graph.BookmarkStart.ParentNode, report.Doc);

            Assert.Equal("附图1:孔号A1", e.Doc.Range.Bookmarks["IXREMEX_P_Graph_1"].Text);
            NodeCollection tables = e.Doc.GetChildNodes(NodeType.Table, true);
            Assert.Equal(2, tables.Count);
            Assert.Equal(3, ((Table)tables[1]).Rows.Count);
            // the tables follow the title paragraph; the empty section ends are left out
            CompositeNode body = graph.BookmarkStart.ParentNode.ParentNode;
            // Body indexes show the order title, first table, second table with nothing in
            // between.
            Assert.Equal(body.IndexOf(graph.BookmarkStart.ParentNode) + 1, body.IndexOf(tables[0]));
            Assert.Equal(body.IndexOf(tables[0]) + 1, body.IndexOf(tables[1]));
            Assert.Equal(4, body.GetChildNodes(NodeType.Any, false).Count);

            // A BookmarkStart as the anchor is refused with ArgumentException, unlike the
            // paragraph used above.
            Assert.Throws<ArgumentException>(() => Engine.Insert(graph.BookmarkStart, report.Doc));
        }
    }
}
