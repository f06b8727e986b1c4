/*
 * Opens a Word template with Aspose.Words and turns each bookmark in it into a BookMarkItem passed
 * to the caller's collection. For each bookmark, the name is parsed into a parameter and
 * placement, and the page, table cell and label text are read from the document. The inner name is
 * then mapped to a report parameter name, and the value type is refined for count, graph and range
 * items. QueryBookMarks opens and closes the document around this work using members inherited
 * from AsposeWordsEngine.
 */
using System.Collections.Generic;
using GarroRa.Model.Report.BookMark;

namespace GarroRa.Model.Report.CustomTemplate
{
    public class CQueryBookMarkFromDot : AsposeWordsEngine
    {
        /// <summary>
        /// Returns false only when the template cannot be opened, and then adds nothing. A template
        /// with no bookmarks still returns true and leaves the collection untouched.
        /// </summary>
        public bool QueryBookMarks(string strDotPath, BookMarksCollection bookMarkItems)
        {
            if ( false == OpenDocument(strDotPath))
            {
                return false;
            }

            Aspose.Words.BookmarkCollection collection = _wdDoc.Range.Bookmarks;
            if (0 < collection.Count)
            {
                ParseBookMarks(collection, bookMarkItems);
            }

            Close();
            return true;
        }

        protected override void Close()
        {
            base.Close();
        }

        private void ParseBookMarks(Aspose.Words.BookmarkCollection bookmarks
            , BookMarksCollection bookMarkItems)
        {
            // The name dictionary and count-parameter list are loaded once and reused for every
            // bookmark.
            Dictionary<string, string> parseParaDic 
                = BookMarkDictionary.GetBookMarkDictionary();
            List<string> parseCountParaList = BookMarkDictionary.CountParaNameList();

            foreach (Aspose.Words.Bookmark bookmark in bookmarks)
            {
                // A bookmark counts as in a cell when its start has a table-cell ancestor. That
                // choice decides which name header the item accepts and whether its value goes in
                // a cell or inline.
                bool bIsTableCell = bookmark.BookmarkStart.GetAncestor(Aspose.Words.NodeType.Cell) is Aspose.Words.Tables.Cell;
                BookMarkItem item = new BookMarkItem(bookmark.Name, bIsTableCell);
                ParseBookMark(bookmark, item);

                item.ParaName = BookMarkDictionary.ParaNameOf(item.InnerParaName, parseParaDic);
                // Order matters: a count parameter wins over graph and range names. An item
                // matching none keeps the type its constructor set (Normal_Text, or MultiHole_Text
                // for a DM suffix).
                if ( BookMarkDictionary.IsCountInfo(item.InnerParaName, parseCountParaList) )
                {
                    item.ValueType = BookMarkItem.eValueType.Count_Text;
                }
                else if ( BookMarkDictionary.IsGraph(item.InnerParaName) )
                {
                    item.ValueType = BookMarkItem.eValueType.Normal_Graph;
                }
                else if(BookMarkDictionary.IsGraphRangeFlag(item.InnerParaName))
                {
                    item.ValueType = BookMarkItem.eValueType.Range_Graph ;
                }
                
                bookMarkItems.Add(item);
            }
        }

        /// <summary>
        /// The page comes from the bookmark end's parent. The cell-or-line decision uses the
        /// paragraph holding the bookmark start, taken directly when the start's parent is a
        /// paragraph and otherwise found by walking up the ancestors.
        /// </summary>
        private void ParseBookMark(Aspose.Words.Bookmark bookmark,
            BookMarkItem bookMarkItem)
        {
            bookMarkItem.PageNum = GetPageIndex(bookmark.BookmarkEnd.ParentNode);

            Aspose.Words.CompositeNode par = bookmark.BookmarkStart.ParentNode;
            Aspose.Words.Paragraph paragraph = null;
            if (par.NodeType.Equals(Aspose.Words.NodeType.Paragraph))
            {
                paragraph = par as Aspose.Words.Paragraph;
            }
            else
            {
                paragraph = bookmark.BookmarkStart.GetAncestor(Aspose.Words.NodeType.Paragraph) as Aspose.Words.Paragraph;
            }

            if ( paragraph.IsInCell )
            {
                ParseCellBookMark(bookmark, bookMarkItem);
            }
            else
            {
                ParseLineBookMark(paragraph, bookmark.BookmarkStart, bookMarkItem);
            }
        }

        /// <summary>
        /// Sets the label to the run text before the bookmark in its paragraph, counting only from
        /// the previous bookmark start. Example: runs "Hole:", bookmark A, "Depth: ", bookmark B
        /// give B the label "Depth:". Each run is trimmed and the runs are joined without spaces.
        /// </summary>
        private static void ParseLineBookMark(Aspose.Words.Paragraph wdParagraph,
            Aspose.Words.BookmarkStart bookmarkStart, BookMarkItem bookMarkItem)
        {
            if ( false == wdParagraph.IsComposite )
            {
                return;
            }

            string strText = "";
            // The deep search also visits runs nested inside other inline nodes of the paragraph,
            // in document order.
            Aspose.Words.NodeCollection nodes = wdParagraph.GetChildNodes(Aspose.Words.NodeType.Any, true);
            foreach ( Aspose.Words.Node node in nodes )
            {
                if ( Aspose.Words.NodeType.BookmarkStart == node.NodeType )
                {
                    // the label is the text between the previous bookmark and this one
                    if ( node == bookmarkStart )
                    {
                        break;
                    }
                    strText = "";
                }
                strText += (Aspose.Words.NodeType.Run == node.NodeType)
                    ? node.GetText().Trim() : "";
            }
            bookMarkItem.OtherName = strText;
        }

        /// <summary>
        /// Records the bookmark's cell position, then reads the label from a cell chosen by
        /// placement: its own cell for RightOfLabelCell and the cell to its left for
        /// RightCellOfLabelCell. DownCellOfLabelCell uses its own cell, or the cell above when that
        /// is empty and a row above exists. Example: an R bookmark in column 3 takes its label from
        /// column 2.
        /// </summary>
        private void ParseCellBookMark(Aspose.Words.Bookmark bookmark,
            BookMarkItem bookMarkItem)
        {
            Aspose.Words.Tables.Cell cell = bookmark.BookmarkStart.GetAncestor(Aspose.Words.NodeType.Cell) as Aspose.Words.Tables.Cell;
            if (null == cell || null == cell.ParentRow)
            {
                return;
            }
            Aspose.Words.Tables.Row row = cell.ParentRow;
            Aspose.Words.Tables.Table table = row.ParentTable;

            // The row index is -1 when the row has no parent table.
            bookMarkItem.RowIndex = (null != table) ? table.IndexOf(row) : -1;
            bookMarkItem.TableIndex = QueryTableIndex(table);
            bookMarkItem.ColIndex = row.IndexOf(cell);

            if (bookMarkItem.ValueLocation == BookMarkItem.eValueLocation.RightOfLabelCell )
            {
                bookMarkItem.OtherName = GetCellText(row, bookMarkItem.ColIndex);
            }
            else if (bookMarkItem.ValueLocation == BookMarkItem.eValueLocation.RightCellOfLabelCell)
            {
                bookMarkItem.OtherName = GetCellText(row, bookMarkItem.ColIndex - 1);
            }
            else if (bookMarkItem.ValueLocation == BookMarkItem.eValueLocation.DownCellOfLabelCell)
            {
                bookMarkItem.OtherName = GetCellText(row, bookMarkItem.ColIndex);
                if (string.IsNullOrEmpty(bookMarkItem.OtherName)
                    && 0 < bookMarkItem.RowIndex)
                {
                    bookMarkItem.OtherName = GetCellText(table, bookMarkItem.RowIndex - 1, bookMarkItem.ColIndex);
                }
            }
            else
            {
                // Any other placement, including the default RightOfLabel, gets an empty label
                // here.
                bookMarkItem.OtherName = "";
            }

            // Strips the carriage return, line feed and cell-end characters that Word cell text
            // carries, so the label is plain text.
            bookMarkItem.OtherName = TrimESC(bookMarkItem.OtherName);
        }

        private string TrimESC(string strText)
        {
            return strText.Replace("\r", "").Replace("\n", "").Replace("\a", "");
        }
    }
}
