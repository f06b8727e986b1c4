/*
 * Renders report pages into a WPF FlowDocument as one Table per page. Render reads the cell and
 * table styles and the line height from the document, then calls NewPage for each page item.
 * NewPage builds a table with RowsPerPage plus NeedAppendBlankLines empty rows and equal-width
 * columns. It appends one TableCell per cell item with its spans, holding text or an image.
 * FillBlankRows then copies the previous row's column spans into the blank rows. The style and
 * line-height fields are set only in Render, so NewPage depends on Render having run first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;

namespace GarroRa
{
    public class ReportDocumentRenderer : IDocumentRenderer
    {
        #region IDocumentRenderer Members

        private Style _boderCellStyle = null;
        private Style _tableStyle = null;
        private Style _titleCellStyle = null;
        private double _docLineHeight = 21;

        /// <summary>
        /// Stops when doc or data is null, or when data is not a non-empty
        /// List&lt;ReportPageItem&gt;. A missing style key leaves that style null.
        /// </summary>
        public void Render(FlowDocument doc, object data)
        {
            if (null == doc || null == data)
            {
                return;
            }
            //初始化共用资源
            _titleCellStyle = doc.Resources["TitleCellStyle"] as Style;
            _tableStyle = doc.Resources["HeaderTableStyle"] as Style;
            _boderCellStyle = doc.Resources["BorderedCellStyle"] as Style;
            _docLineHeight = doc.LineHeight;

            List<ReportPageItem> pageItems = data as List<ReportPageItem>;
            if (null == pageItems || 0 >= pageItems.Count)
            {
                return;
            }
            foreach (ReportPageItem pageItem in pageItems)
            {
                NewPage(doc, pageItem);
            }

        }

        #endregion

        private void NewPage(FlowDocument doc, ReportPageItem pageItem)
        {
            if (null == pageItem)
            {
                return;
            }
            Table table = InsertTable(pageItem.RowsPerPage + pageItem.NeedAppendBlankLines, pageItem.ColumnsPerPage);
            // A table without a row group stops the page before anything is added to the document.
            TableRowGroup tableRowGroup = 0 < table.RowGroups.Count ? table.RowGroups[0] : null;
            if (null == tableRowGroup)
            {
                return;
            }
            TableRowCollection trs = tableRowGroup.Rows;
            int nCols = pageItem.ColumnsPerPage;

            int nRow = -1;
            int nCol = 0;
            int pre_r = -1;
            foreach (ParameterTableCellItem cell_item in pageItem.CellItems)
            {
                if (null != cell_item && 0 <= cell_item.RowIndex)
                {
                    TableRow tr = trs.Count > cell_item.RowIndex ? trs[cell_item.RowIndex] : null;
                    if (null == tr)
                    {
                        // A cell whose RowIndex is past the table's rows ends the page early, and
                        // that page's table is never added to doc.
                        return;
                    }
                    if (nRow != cell_item.RowIndex)
                    {
                        nRow = cell_item.RowIndex;
                        // On a new row, nCol starts at FrontMergeCellSpan(0, cell) when the row's
                        // first cell item has ColumnIndex above 0. pre_r holds the previous cell's
                        // ColumnIndex.
                        nCol = 0 < cell_item.ColumnIndex ? pageItem.FrontMergeCellSpan(0, cell_item) : 0;
                    }
                    else if (pre_r + 1 < cell_item.ColumnIndex)
                    {
                        // A ColumnIndex gap, such as 1 to 4, adds FrontMergeCellSpan(2, cell) to
                        // nCol.
                        nCol += pageItem.FrontMergeCellSpan(pre_r + 1, cell_item);
                    }

                    int numRowSpan = cell_item.RowSpans;//出现在最后一页，合并的行包含了空白行
                    // A multi-row cell ending on the last data row also spans the blank rows. For
                    // example, RowIndex 18, RowSpans 2, RowsPerPage 20 and 3 blank lines give
                    // RowSpan 5.
                    if (1 < numRowSpan && (cell_item.RowIndex + cell_item.RowSpans) == pageItem.RowsPerPage)
                    {
                        numRowSpan += pageItem.NeedAppendBlankLines;
                    }

                    TableCell cell = new TableCell()
                    {
                        RowSpan = numRowSpan,
                        ColumnSpan = cell_item.ColumnSpans,
                        LineHeight = _docLineHeight,
                        FontSize = App.PrintPageInfo.TableFontSizePixel,
                        FontFamily = new FontFamily(App.PrintPageInfo.TableFontName),
                        Style = (0 == cell_item.CellStyleIndex) ? _boderCellStyle : _titleCellStyle
                    };
                    if (ParameterTableCellItem.IXREMEXCellContentType.Text == cell_item.ContentType)
                    {
                        SetCellText(cell, cell_item.CellContent, true);
                    }
                    else
                    {
                        //得到图片的大小
                        double imgWidth = pageItem.GetColumnWidth(nCol, cell_item.ColumnSpans);
                        // nCol is used here to size the image from its real columns. The image
                        // keeps the original RowSpans height.
                        double imgHeight = pageItem.GetRowHeight(cell_item.RowIndex, cell_item.RowSpans);
                        InsertImageToCell(cell, cell_item.CellContent, imgWidth, imgHeight);
                    }
                    tr.Cells.Add(cell);
                    nCol += cell_item.ColumnSpans;
                    pre_r = cell_item.ColumnIndex;
                }
            }

            if (0 < pageItem.NeedAppendBlankLines)
            {
                // Blank rows start after the last row that received a cell.
                FillBlankRows(trs, nRow + 1);
            }
            //插入表格
            doc.Blocks.Add(table);
        }

        /// <summary>
        /// Star widths of 1 make every column share the table width equally.
        /// </summary>
        private void AddColumns(Table table, int nColumnsNum)
        {
            for (int i = 0; i < nColumnsNum; i++)
            {
                table.Columns.Add(new TableColumn()
                {
                    Width = new GridLength(1, GridUnitType.Star),
                });
            }
        }

        /// <summary>
        /// Puts a TextBlock with a white background into the cell. BlockLineHeight makes each line
        /// exactly _docLineHeight tall, whatever the font size.
        /// </summary>
        private void SetCellText(TableCell cell, string strValue, bool _allowWrap = false)
        {
            if (null == cell)
            {
                return;
            }
            TextBlock text = new TextBlock()
            {
                LineHeight = _docLineHeight,
                Background = new SolidColorBrush(Colors.White),
                Text = strValue,
                TextWrapping = _allowWrap ? TextWrapping.Wrap : TextWrapping.NoWrap,
                LineStackingStrategy = LineStackingStrategy.BlockLineHeight//行的高度只受该行高度的影响
            };
            cell.Blocks.Add(new BlockUIContainer(text));

        }

        #region 插入图片

        private void InsertImageToCell(TableCell cell, string strImagePath, double dGraphWidth, double dGraphHeight)
        {
            BlockUIContainer block = InsertImage(strImagePath, dGraphWidth, dGraphHeight);
            if (null != block)
            {
                cell.Blocks.Add(block);
            }
        }

        /// <summary>
        /// Gives column col a fixed pixel width. Missing tables or out-of-range columns are
        /// ignored.
        /// </summary>
        private void SetCellWidth(Table table, int col, double width)
        {
            if (null == table || null == table.Columns)
            {
                return;
            }
            if (col < 0 || col >= table.Columns.Count)
            {
                return;
            }
            TableColumn c = table.Columns[col];
            if (null == c)
            {
                return;
            }
            c.Width = new GridLength(width, GridUnitType.Pixel);
        }

        /// <summary>
        /// Returns null for an empty path, so InsertImageToCell adds nothing. Otherwise the image
        /// gets exactly the given size with no margin.
        /// </summary>
        private BlockUIContainer InsertImage(string strImgPath, double dGraphWidth, double dGraphHeight)
        {
            if (string.IsNullOrEmpty(strImgPath))
            {
                return null;
            }
            Image img = new Image
            {
                Width = dGraphWidth,
                Height = dGraphHeight,
                Margin = new Thickness(0, 0, 0, 0),
                Source = DrawImage.GetImage(strImgPath),
            };

            return new BlockUIContainer(img);
        }
        #endregion

        /// <summary>
        /// Uses the cells of row nRowIndex-1 as a template. Each remaining row gets one empty
        /// bordered cell per template cell, with the same ColumnSpan and RowSpan 1. For example,
        /// template spans 2, 1, 3 give each blank row three cells with spans 2, 1 and 3. Nothing
        /// happens when nRowIndex is 0 or not below the row count.
        /// </summary>
        private void FillBlankRows(TableRowCollection tableRows, int nRowIndex)
        {
            if (null == tableRows || 0 >= nRowIndex || tableRows.Count <= nRowIndex)
            {
                return;
            }
            TableCellCollection tableCells0 = tableRows[nRowIndex - 1].Cells; //前一行单元格信息

            for (int row1 = nRowIndex; row1 < tableRows.Count; row1++)
            {
                TableRow row = tableRows[row1];
                for (int j = 0; j < tableCells0.Count; j++)
                {
                    TableCell p_cell = new TableCell()
                    {
                        RowSpan = 1,
                        ColumnSpan = tableCells0[j].ColumnSpan,
                        LineHeight = _docLineHeight,
                        FontSize = App.PrintPageInfo.TableFontSizePixel,
                        FontFamily = new FontFamily(App.PrintPageInfo.TableFontName),
                        Style = _boderCellStyle
                    };
                    SetCellText(p_cell, "");
                    row.Cells.Add(p_cell);
                }
            }
        }

        /// <summary>
        /// Appends one bordered empty cell spanning nColSpans columns.
        /// </summary>
        private void FillBlankColumns(TableRow trow, int nColSpans)
        {

            TableCell cell = new TableCell()
            {
                ColumnSpan = nColSpans,
                Style = _boderCellStyle
            };
            trow.Cells.Add(cell);
        }

        /// <summary>
        /// Builds the columns and one row group of nRowsNum empty rows between BeginInit and
        /// EndInit.
        /// </summary>
        private Table InsertTable(int nRowsNum, int nColsNum)
        {

            Table table = new Table()
            {
                LineHeight = _docLineHeight,
                Style = _tableStyle
            };

            TableRowGroup group = new TableRowGroup();
            table.BeginInit();
            AddColumns(table, nColsNum);
            for (int i = 0; i < nRowsNum; i++)
            {
                group.Rows.Add(new TableRow());
            }
            table.RowGroups.Add(group);
            table.EndInit();
            return table;
        }
        private int _pageNum = 0;

    }

}
