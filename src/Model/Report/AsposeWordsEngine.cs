/*
 * Wraps one Aspose.Words document with a DocumentBuilder and layout helpers, and gives derived
 * report classes protected building blocks. These cover creating or loading the document,
 * inserting and formatting tables, writing cell text, merging cells, placing bookmarks and images,
 * splicing another document in after a node, and reading page numbers from layout. CreateDocument,
 * usually reached through OpenDocument, must succeed first, because the builder, layout and
 * table-list methods read the fields it sets. The builder cursor is shared state: InsertTable and
 * GetPageIndex() work at its current position, and both InsertImage overloads move it. The static
 * Traverse and Print methods walk a LayoutEnumerator depth-first and write each layout entity to
 * the console.
 */
using System;
using System.Drawing;
using Aspose.Words;
using Aspose.Words.Layout;
using Aspose.Words.Tables;
using LineStyle = Aspose.Words.LineStyle;

namespace GarroRa.Model.Report
{
    /// <summary>
    /// Aspose.Words为套件
    /// </summary>
    public class AsposeWordsEngine
    {
        /// <summary>
        /// Document being built or edited; it is replaced by each CreateDocument call whose load
        /// succeeds.
        /// </summary>
        protected Document _wdDoc;
        /// <summary>
        /// Cursor-based writer over _wdDoc; its current position decides where InsertTable and
        /// GetPageIndex() act.
        /// </summary>
        protected DocumentBuilder _wdBuilder;
        /// <summary>
        /// Style applied to every table by SetTableFormat; nothing in this class assigns it.
        /// </summary>
        protected Style _tableStyle;
        /// <summary>
        /// Maps document nodes to page numbers for GetPageIndex and GetPageIndexOfSection; it is
        /// created together with _wdDoc.
        /// </summary>
        protected LayoutCollector _wdLayoutCollector;
        protected LayoutEnumerator _wdLayoutEnumerator;
        /// <summary>
        /// All tables of a loaded document, searched by QueryTableIndex and TableAt; it is set only
        /// when CreateDocument receives a path.
        /// </summary>
        protected NodeCollection _wdTables;

        /// <summary>
        /// Result of the last OpenDocument call.
        /// </summary>
        private bool _bIsOpen = false;

        /// <summary>
        /// 创建Aspose.Words插套件对象
        /// </summary>
        /// <param name="strWordPath">路径</param>
        /// <returns></returns>
        protected virtual bool CreateDocument(string strWordPath="")
        {
            // A null or empty path yields a new blank document; otherwise the file is loaded. Any
            // exception, such as a missing or unreadable file, is written to the console and
            // reported as false instead of being thrown. Fields assigned before the failure keep
            // their new values.
            try
            {
                _wdDoc = string.IsNullOrEmpty(strWordPath) ? new Document() : new Document(strWordPath);
                _wdBuilder = new DocumentBuilder(_wdDoc);
                // The layout helpers are bound to the new document, so page queries follow it
                // rather than any earlier one.
                _wdLayoutCollector = new LayoutCollector(_wdDoc);
                _wdLayoutEnumerator = new LayoutEnumerator(_wdDoc);

                if (!string.IsNullOrEmpty(strWordPath))
                {
                    // Tables are collected only for loaded files, since a blank document starts
                    // with none.
                    _wdTables = _wdDoc.GetChildNodes(NodeType.Table, true);
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 打开文档
        /// </summary>
        /// <param name="strWordPath"></param>
        /// <returns></returns>
        protected bool OpenDocument(string strWordPath)
        {
            _bIsOpen = CreateDocument(strWordPath);
            return _bIsOpen;
        }

        protected bool SaveDocument(string strSavePath)
        {
            // Unlike CreateDocument, failures here are not caught and reach the caller; the output
            // format follows the extension of strSavePath.
            _wdDoc.Save(strSavePath);
            return true;
        }

        protected virtual void Close()
        {
            if (_bIsOpen) { }
        }

        #region

        protected ParagraphAlignment IntConvertAlignment(int headerfooterpos)
        {
            // Maps 0 to left and 1 to centre; every other value, for example 2 or -1, falls
            // through to right alignment.
            if (0 == headerfooterpos)
                return ParagraphAlignment.Left;
            if (1 == headerfooterpos)
                return ParagraphAlignment.Center;
            return ParagraphAlignment.Right;
        }

        /// <summary>
        /// 设置单元格格式
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="cellW"></param>
        protected void SetCellFormat(Cell cell, double cellW)
        {
            // Gives the cell thin black borders, a preferred width in points, no merge, vertical
            // centring, 2 pt side padding and no top or bottom padding. Both merge flags are reset
            // here, so a call made after MergeCell or its helpers undoes their merge; format cells
            // first.
            cell.CellFormat.Borders.LineStyle = LineStyle.Single;
            cell.CellFormat.Borders.Color = System.Drawing.Color.Black;
            cell.CellFormat.PreferredWidth = PreferredWidth.FromPoints(cellW);
            cell.CellFormat.VerticalMerge = CellMerge.None;
            cell.CellFormat.HorizontalMerge = CellMerge.None;
            cell.CellFormat.VerticalAlignment = CellVerticalAlignment.Center;
            cell.CellFormat.LeftPadding = 2.0;
            cell.CellFormat.TopPadding = 0.0;
            cell.CellFormat.RightPadding = 2.0;
            cell.CellFormat.BottomPadding = 0.0;
        }

        /// <summary>
        /// 设置单元格对齐方式
        /// </summary>
        /// <param name="table"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="nAlign"></param>
        protected void SetCellVerticalAlignment(
            Table table,
            int row, int col,
            int nAlign)
        {

            // Returns without change when no cell is found.
            Cell cell = GetCell(table, row, col);
            if (null == cell)
            {
                return;
            }
            // The integer is cast straight to CellVerticalAlignment with no range check, so
            // callers must pass that enum's numeric values.
            cell.CellFormat.VerticalAlignment = (CellVerticalAlignment)(nAlign);
        }
        /// <summary>
        /// 设置行格式
        /// </summary>
        /// <param name="row"></param>
        /// <param name="rowH"></param>
        protected void SetRowFormat(Row row, double rowH)
        {
            // AtLeast makes rowH a minimum, so rows with more text grow taller instead of
            // clipping.
            row.RowFormat.HeightRule = HeightRule.AtLeast;
            row.RowFormat.Height = rowH;
        }
        /// <summary>
        /// 设置Table格式
        /// </summary>
        /// <param name="table"></param>
        /// <param name="ispageTable">是否为页眉页脚</param>
        protected void SetTableFormat(Table table, Boolean ispageTable)
        {
            // The table's default cell padding is cleared; SetCellFormat then sets the padding of
            // each cell.
            table.LeftPadding = 0;
            table.TopPadding = 0;
            table.RightPadding = 0;
            table.BottomPadding = 0;

            // The table is fitted to the width available on the page instead of to its content.
            table.AllowAutoFit = false;
            table.AutoFit(AutoFitBehavior.AutoFitToWindow);
            table.Style = _tableStyle;

            if (ispageTable)
            {
                // Header and footer tables are drawn without borders, overriding what the style
                // just applied.
                table.ClearBorders();
            }
        }
        #endregion

        /// <summary>
        /// 插入表格
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="rowHeight"></param>
        /// <param name="colWidth"></param>
        /// <returns></returns>
        protected Table InsertTable(int row, int col, double rowHeight, double colWidth)
        {
            // Builds the grid at the builder's current position, row by row. For example,
            // InsertTable(2, 3, 20, 50) yields six cells with a preferred width of 50 pt, in two
            // rows at least 20 pt high.
            _wdBuilder.StartTable();

            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < col; j++)
                {
                    // Each new cell is formatted on its own, so width and borders apply to this
                    // cell only.
                    Cell cell = _wdBuilder.InsertCell();
                    //setting of cell
                    SetCellFormat(cell, colWidth);
                }

                //end of row & enable style
                Row row1 = _wdBuilder.EndRow();
                // EndRow closes the row and returns it, so the height is set once its cells exist.
                SetRowFormat(row1, rowHeight);
            }
            return _wdBuilder.EndTable();
        }
        //enable editing more
        protected Cell GetCell(Table table, int row, int col)
        {
            // Row and column indexes are zero-based. A null row yields null, which the calling
            // methods treat as nothing to do.
            if (null != table.Rows)
            {
                Row tableRow = table.Rows[row];
                if (null != tableRow)
                    return tableRow.Cells[col];
            }
            return null;
        }

        /// <summary>
        /// 在指定表格中指定单元格填写内容
        /// </summary>
        /// <param name="table"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="strText"></param>
        protected void SetCellText(Table table, int row, int col, string strText)
        {
            // Nothing is written in these cases, and the method just returns: null or empty text,
            // a row outside 0..Rows.Count-1, a column outside the row's cells, or a cell without
            // paragraphs.
            if (string.IsNullOrEmpty(strText))
                return;
            if (null == table.Rows || 0 > row || table.Rows.Count <= row)
                return;

            //获取该表某一行的单元格集
            CellCollection cellCollection = (null == table.Rows[row] ? null : table.Rows[row].Cells);
            if (null == cellCollection)
                return;

            //列是否符合要求
            if (0 > col || cellCollection.Count <= col)
                return;
            //判断单元格是否已经存在
            if (null == cellCollection[col] || null == cellCollection[col].Paragraphs)
                return;

            // Each line goes into its own paragraph. For text A newline B in a cell with one
            // paragraph, A is appended to paragraph 0 and a new paragraph is added for B. Text is
            // added as new runs, so content already in the cell stays in front of it.
            string[] vals = strText.Split('\n');
            for (int i = 0, len = vals.Length; i < len; ++i)
            {
                if (i >= cellCollection[col].Paragraphs.Count)
                {
                    cellCollection[col].Paragraphs.Add(new Paragraph(_wdDoc));
                }
                cellCollection[col].Paragraphs[i].AppendChild(new Run(_wdDoc, vals[i]));
            }
        }

        /// <summary>
        /// 在指定表格中指定单元格填写内容
        /// </summary>
        /// <param name="table"></param>
        /// <param name="cellItem"></param>
        /// <param name="col"></param>
        protected void SetCellText(Table table, ParameterTableCellItem cellItem, int col)
        {
            // Follows the row/column overload, except that row, text and alignment come from
            // cellItem; a null item does nothing.
            if (null == cellItem) return;

            int row = cellItem.RowIndex;
            string strText = cellItem.CellContent;
            int style = cellItem.CellStyleIndex;

            if (string.IsNullOrEmpty(strText))
                return;
            if (null == table.Rows || 0 > row || table.Rows.Count <= row)
                return;

            //获取该表某一行的单元格集
            CellCollection cellCollection = (null == table.Rows[row] ? null : table.Rows[row].Cells);
            if (null == cellCollection)
                return;

            //列是否符合要求
            if (0 > col || cellCollection.Count <= col)
                return;
            //判断单元格是否已经存在
            if (null == cellCollection[col] || null == cellCollection[col].Paragraphs)
                return;

            string[] vals = strText.Split('\n');
            for (int i = 0, len = vals.Length; i < len; ++i)
            {
                if (i >= cellCollection[col].Paragraphs.Count)
                {
                    cellCollection[col].Paragraphs.Add(new Paragraph(_wdDoc));
                }
                // Alignment is set per paragraph: style index 1 centres the text, and any other
                // value aligns it left.
                cellCollection[col].Paragraphs[i].ParagraphFormat.Alignment = (1 == style) ? ParagraphAlignment.Center : ParagraphAlignment.Left;
                cellCollection[col].Paragraphs[i].AppendChild(new Run(_wdDoc, vals[i]));
            }
        }

        /// <summary>
        /// 设置默认的行、段格式
        /// </summary>
        protected void SetDefaultFontAndParagraphFormat()
        {
            // Affects only text the builder inserts afterwards. Line spacing is fixed at the font
            // size, so a 10.5 pt font gives 10.5 pt lines.
            _wdBuilder.Font.Size = App.PrintPageInfo.NormalFontSize;
            _wdBuilder.Font.Name = App.PrintPageInfo.NormalFontName;
            _wdBuilder.ParagraphFormat.LineSpacingRule = LineSpacingRule.Exactly;
            _wdBuilder.ParagraphFormat.LineSpacing = App.PrintPageInfo.NormalFontSize;
        }

        /// <summary>
        /// 合并指定列范围内的单元格
        /// </summary>
        /// <param name="table"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="colspan"></param>
        protected void MergeHorizontalCell(Table table, int row, int col, int colspan)
        {
            // Spans of 0 or 1 need no merge. For col 1 and colspan 3, cell 1 becomes First and
            // cells 2 and 3 become Previous, so they render as one cell. Cells that GetCell
            // returns as null are skipped.
            if (1 >= colspan)
                return;

            Cell firstCell = GetCell(table, row, col);
            if (null == firstCell)
                return;

            firstCell.CellFormat.HorizontalMerge = CellMerge.First;
            for (int i = col + 1; i < col + colspan; i++)
            {
                Cell CurrentCell = GetCell(table, row, i);
                if (null != CurrentCell)
                    CurrentCell.CellFormat.HorizontalMerge = CellMerge.Previous;
            }
        }

        /// <summary>
        /// 合并指定行范围内的单元格
        /// </summary>
        /// <param name="table"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="rowspan"></param>
        protected void MergeVerticalCell(Table table, int row, int col, int rowspan)
        {
            // Vertical counterpart of MergeHorizontalCell. For row 2 and rowspan 3, row 2 is
            // marked First and rows 3 and 4 Previous in the same column.
            if (1 >= rowspan)
                return;
            Cell firstCell = GetCell(table, row, col);
            if (null == firstCell) return;
            firstCell.CellFormat.VerticalMerge = CellMerge.First;
            for (int i = row + 1; i < row + rowspan; i++)
            {
                Cell CurrentCell = GetCell(table, i, col);
                if (null != CurrentCell)
                    CurrentCell.CellFormat.VerticalMerge = CellMerge.Previous;
            }
        }

        /// <summary>
        /// 合并指定范围内的单元格
        /// </summary>
        /// <param name="table"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="rowspan"></param>
        /// <param name="colspan"></param>
        protected void MergeCell(Table table, int row, int col, int rowspan, int colspan)
        {
            // A 1x1 span is left alone.
            if (1 == rowspan && 1 == colspan)
            {
                return;
            }

            // Every row of the block is merged horizontally first. For example, row 0, col 0,
            // rowspan 2, colspan 3 merges columns 0 to 2 in rows 0 and 1. The vertical flags are
            // then set only on the block's first column, which holds each row's merged cell.
            for (int i = 0; i < rowspan && 1 < colspan; i++)
            {
                MergeHorizontalCell(table, row + i, col, colspan);
            }
            if (1 < rowspan)
            {
                MergeVerticalCell(table, row, col, rowspan);
            }
        }

        /// <summary>
        /// 在表格某一单元格里面插入图片（项目没有用到）
        /// </summary>
        /// <param name="table"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="strImagePath"></param>
        /// <param name="fGraphWidth"></param>
        /// <param name="fGraphHeight"></param>
        protected void InsertImage(Table table, int row, int col, string strImagePath, Single fGraphWidth, Single fGraphHeight)
        {
            // Rows past the end of the table are ignored. The image is inserted with the given
            // size at the start of the target cell, and the builder is left there.
            if (table.Rows.Count <= row)
                return;
            _wdBuilder.MoveToCell(_wdDoc.IndexOf(table), row, col, 0);
            _wdBuilder.InsertImage(strImagePath, fGraphWidth, fGraphHeight);
        }

        /// <summary>
        /// 在指定书签插入图片（项目没有用到）
        /// </summary>
        /// <param name="strBookMarkName"></param>
        /// <param name="strImagePath"></param>
        protected void InsertImage(string strBookMarkName, string strImagePath)
        {
            // Moves the shared builder to the bookmark, for example one made by InsertBookMark,
            // and inserts the image at its own size. Later builder writes continue from that
            // point.
            _wdBuilder.MoveToBookmark(strBookMarkName);
            _wdBuilder.InsertImage(strImagePath);
        }

        /// <summary>
        /// 插入新行时，自动设置新行的单元格的横向和纵向的合并属性
        /// </summary>
        /// <param name="table"></param>
        /// <param name="nAppendRowIndex"></param>
        protected void AutoSetAppendRowFormat(Table table, int nAppendRowIndex)
        {
            // Index 0 has no previous row to copy from, and an index at or beyond the row count
            // has nothing to update.
            if (0 >= nAppendRowIndex) return;
            if (0 >= table.Rows.Count || nAppendRowIndex >= table.Rows.Count) return;

            // Every row from nAppendRowIndex to the end copies the merge flags of the row just
            // above nAppendRowIndex. For example, index 3 in a five-row table gives rows 3 and 4
            // the flags of row 2. Later rows must not have more cells than that row, because
            // preRowCells is read at the same column index.
            CellCollection preRowCells = table.Rows[nAppendRowIndex - 1].Cells;
            for (int i = nAppendRowIndex; i < table.Rows.Count; i++)
            {
                CellCollection cells = table.Rows[i].Cells;
                if (null == cells || 0 >= cells.Count) continue;
                for (int j = 0; j < cells.Count; j++)
                {
                    cells[j].CellFormat.VerticalMerge = preRowCells[j].CellFormat.VerticalMerge;
                    cells[j].CellFormat.HorizontalMerge = preRowCells[j].CellFormat.HorizontalMerge;
                }
            }
        }

        /// <summary>
        /// 参考指定行的格式，插入一个新行（项目没有用到）
        /// </summary>
        /// <param name="table"></param>
        /// <param name="nRowIndex"></param>
        protected void InsertOneRow(Table table, int nRowIndex)
        {
            if (null == table || null == table.Rows) return;
            if (0 > nRowIndex || table.Rows.Count <= nRowIndex) return;

            Row newRow;
            Row reFerRow = table.Rows[nRowIndex];
            if (null == reFerRow || null == reFerRow.Cells || 0 >= reFerRow.Cells.Count) return;

            // Clone(false) copies the row's formatting but none of its cells, so each cell is
            // cloned the same way. The new row repeats the cell layout and formats but carries no
            // text.
            newRow = reFerRow.Clone(false) as Row;
            if (null == newRow) return;

            CellCollection cells = reFerRow.Cells;
            for (int i = 0; i < cells.Count; i++)
            {
                Cell cell = cells[i].Clone(false) as Cell;
                newRow.Cells.Add(cell);
            }

            // The new row is placed directly below the reference row.
            table.InsertAfter(newRow, reFerRow);
        }

        protected int GetPageIndex()
        {
            // Uses the builder's current node, so the result depends on where the builder was last
            // moved.
            return GetPageIndex(_wdBuilder.CurrentNode);
        }

        protected int GetPageIndex(Node node)
        {
            // A null node gives -1; otherwise the result is the page on which the node ends, as
            // numbered by the LayoutCollector.
            return null == node ? -1 : _wdLayoutCollector.GetEndPageIndex(node);
        }
        protected int GetPageIndexOfSection(Node node)
        {
            if (null == node)
            {
                return -1;
            }

            // The page is counted from the start of the enclosing section: a section starting on
            // page 4 and a node starting on page 6 give 2. A node outside any section falls back
            // to its absolute end page.
            Node section = node.GetAncestor(NodeType.Section);
            if (null == section || !section.NodeType.Equals(NodeType.Section))
            {
                return GetPageIndex(node);
            }
            else
            {
                int nSecStartPageIndex = _wdLayoutCollector.GetStartPageIndex(section);
                return _wdLayoutCollector.GetStartPageIndex(node) - nSecStartPageIndex;
            }
        }

        protected string GetCellText(Row objRow, int nColIndex)
        {
            // Returns an empty string instead of throwing for a null row or a column outside the
            // row's cells.
            if (null == objRow || null == objRow.Cells) return "";

            if (0 > nColIndex || objRow.Cells.Count <= nColIndex) return "";
            return objRow.Cells[nColIndex].GetText();
        }

        protected string GetCellText(Table objTable, int nRowIndex, int nColIndex)
        {
            if (null == objTable || 0 > nRowIndex) return "";
            // GetChild counts only the table's direct Row children. Anything that is not a Row
            // becomes null through the as cast and yields an empty string.
            Row row = objTable.GetChild(NodeType.Row, nRowIndex, false) as Row;
            return GetCellText(row, nColIndex);
        }

        protected int QueryTableIndex(Table objTable)
        {
            // Returns -1 when no table list was collected, when the list is empty, or when the
            // table is not in it.
            if (null == _wdTables || 0 >= _wdTables.Count) return -1;
            return _wdTables.IndexOf(objTable);
        }
        protected Table TableAt(int nIndex)
        {
            // The index is a zero-based position in the list collected by CreateDocument; an
            // out-of-range index or a missing list gives null.
            if (null == _wdTables) return null;
            if (0 > nIndex || _wdTables.Count <= nIndex)
                return null;

            if (_wdTables[nIndex] is Aspose.Words.Tables.Table)
                return (Table)_wdTables[nIndex];

            return null;
        }

        //自动填入值的形式
        protected void InsertBookMark(Node insertAfterNode, string strGraphBookMark)
        {
            if (null == insertAfterNode)
            {
                return;
            }
            var parentNode = insertAfterNode.ParentNode;
            // The new paragraph holds an empty bookmark, so content can later be placed there by
            // moving the builder to it. The paragraph becomes the next sibling of insertAfterNode,
            // so that node should be a block such as a paragraph or table.
            var objPara = new Paragraph(_wdDoc);
            objPara.AppendChild(new BookmarkStart(_wdDoc, strGraphBookMark));
            objPara.AppendChild(new Run(_wdDoc, ""));
            objPara.AppendChild(new BookmarkEnd(_wdDoc, strGraphBookMark));
            parentNode.InsertAfter(objPara, insertAfterNode);
        }
        /// <summary>
        /// 将示例落到指定页上
        /// </summary>
        /// <param name="layoutEnumerator">示例</param>
        /// <param name="nPageIndex">指定页索引,从0开始</param>
        public static void SkipToPageEntity(LayoutEnumerator layoutEnumerator, int nPageIndex)
        {
            // Resets the enumerator, climbs to page level, steps to its first child, then moves
            // forward in logical order. It stops when the current entity lies on page nPageIndex +
            // 1, because PageIndex counts from 1. The loop body is empty, so the condition does
            // the work. If that page is never reached, MoveNextLogical returns false and the
            // enumerator stays on the last entity it reached.
            layoutEnumerator.Reset();
            layoutEnumerator.MoveParent(LayoutEntityType.Page);
            layoutEnumerator.MoveFirstChild();
            do
            {
                //nPageIndex is zero based
            } while (nPageIndex + 1 != layoutEnumerator.PageIndex && layoutEnumerator.MoveNextLogical());
        }
        /// <summary>
        /// 将布局对象，移动到页首
        /// </summary>
        /// <param name="layoutEnumerator"></param>
        /// <returns></returns>
        public static RectangleF GetPageRectangleF(LayoutEnumerator layoutEnumerator)
        {
            // Resets the enumerator and returns the rectangle of the first child of its starting
            // entity. The enumerator is left on that child, so any earlier position is lost.
            layoutEnumerator.Reset();
            layoutEnumerator.MoveFirstChild();
            return layoutEnumerator.Rectangle;
        }

        /// <summary>
        /// 将一个文档插入到另一个文档
        /// </summary>
        /// <param name="insertAfterNode">主文档上的某个节点，在该节点下插入文档</param>
        /// <param name="srcDoc"></param>
        protected static void InsertDocument(Node insertAfterNode, Document srcDoc)
        {
            // A null target does nothing. Any node other than a paragraph or table is rejected,
            // since the imported body nodes are inserted as its siblings.
            if (null == insertAfterNode)
                return;

            if (!insertAfterNode.NodeType.Equals(NodeType.Paragraph) && !insertAfterNode.NodeType.Equals(NodeType.Table))
                throw new ArgumentException("The destination node should be either a paragraph or table.");

            CompositeNode dstStory = insertAfterNode.ParentNode;

            // Source nodes are copied into the destination document with their own formatting
            // kept, rather than taking on the destination styles.
            NodeImporter importer = new NodeImporter(srcDoc, insertAfterNode.Document, ImportFormatMode.KeepSourceFormatting);
            foreach (Section srcSection in srcDoc.Sections)
            {
                foreach (Node srcNode in srcSection.Body)
                {
                    if (srcNode.NodeType.Equals(NodeType.Paragraph))
                    {
                        Paragraph para = (Paragraph)srcNode;

                        // The empty last paragraph of each source section is skipped, so no blank
                        // line is added per section.
                        if (para.IsEndOfSection && !para.HasChildNodes)
                            continue;
                    }

                    Node newNode = importer.ImportNode(srcNode, true);

                    dstStory.InsertAfter(newNode, insertAfterNode);
                    // Each inserted node becomes the new anchor, which keeps source order:
                    // inserting P1, P2 and table T after X gives X, P1, P2, T. Only section bodies
                    // are copied, not headers or footers.
                    insertAfterNode = newNode;
                }
            }
        }
        /// <summary>
        /// right to left
        /// </summary>
        /// <param name="layoutEnumerator"></param>
        /// <param name="depth"></param>
        public static void TraverseLayoutForward(LayoutEnumerator layoutEnumerator, int depth)
        {
            // Depth-first walk: print the entity, then descend into its first child and recurse.
            // MoveParent returns to this entity before MoveNext steps to its next sibling; without
            // it the loop would carry on among the children.
            do
            {
                // Print information about the current entity.
                PrintCurrentEntity(layoutEnumerator, depth);

                if (layoutEnumerator.MoveFirstChild())
                {
                    // Step 1:  Recurse into the child and process them if we have any.
                    TraverseLayoutForward(layoutEnumerator, depth + 1);

                    // Step 2:  Once the child elements of the current entity are done processing,
                    // return the layout enumerator up to the parent.
                    layoutEnumerator.MoveParent();
                }
                // Step 3:  When all child entities are processed continue traversing the tree sideways until we have no more left.
                // We have processed all children of this parent when move parent returns back to this point.
            } while (layoutEnumerator.MoveNext());
        }

        /// <summary>
        ///  left to right
        /// </summary>
        /// <param name="layoutEnumerator"></param>
        /// <param name="depth"></param>
        public static void TraverseLayoutBackward(LayoutEnumerator layoutEnumerator, int depth)
        {
            // Mirrors the forward walk: each level starts from the last child and steps back with
            // MovePrevious, so siblings print in reverse order.
            do
            {
                PrintCurrentEntity(layoutEnumerator, depth);

                if (layoutEnumerator.MoveLastChild())
                {
                    TraverseLayoutBackward(layoutEnumerator, depth + 1);
                    layoutEnumerator.MoveParent();
                }
                // Navigate to the previous node in the layout tree.
            } while (layoutEnumerator.MovePrevious());
        }

        /// <summary>
        /// 和 right to left 只有一个move不同
        /// </summary>
        /// <param name="layoutEnumerator"></param>
        /// <param name="depth"></param>
        public static void TraverseLayoutForwardLogical(LayoutEnumerator layoutEnumerator, int depth)
        {
            // Same walk as TraverseLayoutForward, except that the sideways steps use
            // MoveNextLogical instead of MoveNext.
            do
            {
                PrintCurrentEntity(layoutEnumerator, depth);
                if (layoutEnumerator.MoveFirstChild())
                {
                    TraverseLayoutForwardLogical(layoutEnumerator, depth + 1);
                    layoutEnumerator.MoveParent();
                }
            } while (layoutEnumerator.MoveNextLogical());
        }

        /// <summary>
        /// 和 left to right 只有一个move不同
        /// </summary>
        /// <param name="layoutEnumerator"></param>
        /// <param name="depth"></param>
        public static void TraverseLayoutBackwardLogical(LayoutEnumerator layoutEnumerator, int depth)
        {
            // Backward walk that uses MovePreviousLogical for the sideways steps.
            do
            {
                PrintCurrentEntity(layoutEnumerator, depth);
                if (layoutEnumerator.MoveLastChild())
                {
                    TraverseLayoutBackwardLogical(layoutEnumerator, depth + 1);
                    layoutEnumerator.MoveParent();
                }
            } while (layoutEnumerator.MovePreviousLogical());
        }

        public static void PrintCurrentEntity(LayoutEnumerator layoutEnumerator, int indent)
        {
            // Indents by one tab per depth level. The kind is printed only when it is not empty
            // and span text only for Span entities, followed by the entity's rectangle and page.
            string tab = new string('\t', indent);
            System.Console.WriteLine(layoutEnumerator.Kind == string.Empty
                ? string.Format("{0}-> Entity type: {1}", tab, layoutEnumerator.Type)
                : string.Format("{0}-> Entity type & kind: {1}, {2}", tab, layoutEnumerator.Type, layoutEnumerator.Kind));

            // We can obtain the text of a span entity.
            if (layoutEnumerator.Type == LayoutEntityType.Span)
                System.Console.WriteLine(string.Format("{0}   Span contents: \"{1}\"", tab, layoutEnumerator.Text));

            // Each entity has several properties relating to its size and position
            RectangleF rect = layoutEnumerator.Rectangle;
            System.Console.WriteLine(
                string.Format("{0}   Rectangle dimensions {1}x{2}, X={3} Y={4}", tab, rect.Width, rect.Height, rect.X, rect.Y));

            System.Console.WriteLine(string.Format("{0}   Page {1}", tab, layoutEnumerator.PageIndex));
        }
    }
}
