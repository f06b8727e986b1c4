/*
 * Writes report pages into a Word document with Aspose.Words, one table per page, and either saves
 * it to a file or inserts it after a node of another document. WritePageItems prepares the
 * document, page setup and headers, then NewPage runs once per page item. NewPage maps each cell
 * item's ColumnIndex to a real table column, skipping columns already covered by merges from rows
 * above. It then merges the cells and fills them with text or an image. Both export methods clear
 * the inherited _wdDoc and _wdBuilder when they finish, so every export has to go through
 * WritePageItems again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Controls;
using System.Windows;
using GarroRa.Model.Report;
using Aspose.Words;
using Aspose.Words.Tables;
using Aspose.Words.Layout;
using System.IO;



namespace GarroRa
{
    public class ExportNormalToWord : ExportToWord
    {

        #region "绘制报表中表格的参数"
        /// <summary>
        /// Zero-based index of the page being written. GenerateReport resets it to 0 and NewPage
        /// increments it once per page item.
        /// </summary>
        private int _nPageIndex;//当前页
        /// <summary>
        /// The table of the latest page. It is replaced when no table is held yet or when the new
        /// table has a last row.
        /// </summary>
        private Table _lastPageTable;
        #endregion

        public ExportNormalToWord() : base()
        {
        }

        /// <summary>
        /// Nothing is written when the extension check fails. After saving, the file is opened if
        /// it exists and the temporary image directory is emptied.
        /// </summary>
        public void DoExportWord(string fileName, List<ReportPageItem> pageItems)
        {
            if (!CheckExtNameVaild(fileName))
            {
                return;
            }

            WritePageItems(pageItems);
            _wdDoc.Save(fileName, SaveFormatOf(fileName));


            //插入图片后，会临时产生图片文件，项目结束时，清空该目录
            _wdDoc.RemoveAllChildren();
            // After these lines the document and builder are null until the next CreateDocument
            // call in WritePageItems.
            _wdBuilder = null;
            _wdDoc = null;

            if (File.Exists(fileName))
            {
                this.OpenCurWord(fileName);
            }

            ReportBuilder.EmptyImageDirectory();
        }

        /// <summary>
        /// Builds the pages into a working document and inserts it after insertAfterNode, then
        /// releases the working document. No file is saved and the image directory is left as it
        /// is.
        /// </summary>
        public void DoExportToOtherWord(Node insertAfterNode, List<ReportPageItem> pageItems)
        {
            WritePageItems(pageItems);
            AsposeWordsEngine.InsertDocument(insertAfterNode, _wdDoc);

            _wdDoc.RemoveAllChildren();
            _wdBuilder = null;
            _wdDoc = null;
        }

        /// <summary>
        /// CreateDocument must run first because the export methods leave _wdBuilder and _wdDoc
        /// null. The cursor is moved to the start so that page content follows the page setup and
        /// headers.
        /// </summary>
        private void WritePageItems(List<ReportPageItem> pageItems)
        {
            CreateDocument();

            this.SetPageSetup(_wdBuilder);
            SetPageInfo();
            HeadersFooters();

            _wdBuilder.MoveToDocumentStart();
            GenerateReport(pageItems);
        }

        private void GenerateReport(List<ReportPageItem> pageItems)
        {
            _nPageIndex = 0;
            foreach (ReportPageItem pageItem in pageItems)
            {
                NewPage(pageItem);
            }

        }

        private void NewPage(ReportPageItem pageItem)
        {
            _wdBuilder.MoveToDocumentEnd();
            // A section break is inserted only before the second and later pages. Checking
            // _nPageIndex first keeps -1 from reaching ShouldInsertPageBreak.
            if (0 < _nPageIndex && ShouldInsertPageBreak(_nPageIndex - 1))
            {
                _wdBuilder.InsertBreak(BreakType.SectionBreakNewPage);
            }
            fPageCellWidth = (float)(pageItem.GetCellWidth());
            fPageCellHeight = (float)pageItem.LineHeight();

            // Appended blank lines become extra table rows. For example, 20 data rows and 3 blank
            // lines give a 23-row table.
            Table _wdTable = InsertTable(pageItem.RowsPerPage + pageItem.NeedAppendBlankLines, pageItem.ColumnsPerPage, fPageCellHeight, fPageCellWidth);
            this.SetTableFormat(_wdTable, false);

            // nCol is the real table column for the next cell. pre_r and pre_c hold the RowIndex
            // and ColumnIndex of the previous cell.
            int nCol = 0;
            int pre_r = -1;
            int pre_c = -1;
            foreach (ParameterTableCellItem cell_item in pageItem.CellItems)
            {
                if (null != cell_item)
                {
                    if (pre_r != cell_item.RowIndex)
                    {
                        pre_r = cell_item.RowIndex;
                        // If a row's first cell item has ColumnIndex above 0,
                        // FrontMergeCellSpan(0, cell) is used as that cell's starting table
                        // column.
                        nCol = 0 < cell_item.ColumnIndex ? pageItem.FrontMergeCellSpan(0, cell_item) : 0;
                    }
                    else if (pre_c + 1 < cell_item.ColumnIndex)
                    {
                        // A gap in ColumnIndex within a row (previous 1, current 4) adds
                        // FrontMergeCellSpan(2, cell) to nCol.
                        nCol += pageItem.FrontMergeCellSpan(pre_c + 1, cell_item);
                    }
                    MergeCell(_wdTable, cell_item.RowIndex, nCol, cell_item.RowSpans, cell_item.ColumnSpans);

                    if (ParameterTableCellItem.IXREMEXCellContentType.Text == cell_item.ContentType)
                    {
                        SetCellText(_wdTable, cell_item, nCol);
                        this.SetCellVerticalAlignment(_wdTable, cell_item.RowIndex, nCol, (int)CellVerticalAlignment.Center);
                    }
                    else
                    {
                        //得到图片的大小
                        float imgWidth = (float)pageItem.GetColumnWidth(nCol, cell_item.ColumnSpans);
                        float imgHeight = (float)pageItem.GetRowHeight(cell_item.RowIndex, cell_item.RowSpans);
                        InsertImage(_wdTable, cell_item.RowIndex, nCol, cell_item.CellContent, imgWidth, imgHeight);
                        // An image spanning several rows has its height summed over those rows, so
                        // only a one-row image sets the row height.
                        if (1 == cell_item.RowSpans)
                        {
                            SetRowFormat(_wdTable.Rows[cell_item.RowIndex], imgHeight);
                        }

                    }

                    nCol += cell_item.ColumnSpans;
                    pre_c = cell_item.ColumnIndex;
                }
            }

            if (0 < pageItem.NeedAppendBlankLines)
            {
                // Blank rows are formatted from the row after the last row that had a cell.
                AutoSetAppendRowFormat(_wdTable, pre_r + 1);
            }
            // Layout is refreshed here so that the check before the next page reads the pages as
            // written so far.
            _wdDoc.UpdateTableLayout();
            _wdDoc.UpdatePageLayout();
            if (null == _lastPageTable || null != _wdTable.LastRow)
            {
                _lastPageTable = _wdTable;
            }
            _nPageIndex++;
        }

        /// <summary>
        /// Moves the layout enumerator to page nPageNum and then to its last child. Returns true
        /// only when that entity is a Line whose Kind is empty.
        /// </summary>
        private bool ShouldInsertPageBreak(int nPageNum)
        {
            AsposeWordsEngine.SkipToPageEntity(_wdLayoutEnumerator, nPageNum);
            _wdLayoutEnumerator.MoveLastChild();
            if (string.Empty == _wdLayoutEnumerator.Kind && LayoutEntityType.Line == _wdLayoutEnumerator.Type)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the rectangle of the layout column that holds the table's first paragraph. It
        /// falls back to the page rectangle when the table has no last row or first cell, when
        /// there is no first paragraph, or when the collector has no entity for it.
        /// </summary>
        private RectangleF GetCurrentPageRectF(Table pageTable)
        {
            if (null == pageTable.LastRow || null == pageTable.LastRow.FirstCell)
            {
                return AsposeWordsEngine.GetPageRectangleF(_wdLayoutEnumerator);
            }
            Paragraph firstPar = pageTable.FirstRow.FirstCell.FirstParagraph;
            if (null == firstPar)
            {
                return AsposeWordsEngine.GetPageRectangleF(_wdLayoutEnumerator);
            }
            object obj = _wdLayoutCollector.GetEntity(firstPar);
            if (null == obj)
            {
                return AsposeWordsEngine.GetPageRectangleF(_wdLayoutEnumerator);
            }
            _wdLayoutEnumerator.Current = obj;
            _wdLayoutEnumerator.MoveParent(LayoutEntityType.Column);
            return _wdLayoutEnumerator.Rectangle;
        }

    }
}
