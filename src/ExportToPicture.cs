/*
 * Draws each report page into a 24-bit bitmap with System.Drawing and writes one BMP file per
 * page. DoExportToJpg first computes the margins and image size in pixels from App.PrintPageInfo.
 * It takes the base file name from the target path, then calls NewPage for each page item. NewPage
 * wraps a locked WriteableBitmap back buffer in a GDI+ Bitmap, lets DrawPage draw the grid, text
 * and images, and saves the file as base_N.bmp. DrawPage keeps a running X/Y position and records
 * the width last drawn for each column. FillBlankRows uses those widths to draw the appended empty
 * rows and the outer frame.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;


using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Imaging;

namespace GarroRa
{
    public class ExportToPicture
    {
        #region 绘制TAU表格的参数
        /// <summary>
        /// Left and top drawing origin in pixels. SetPageInfo overwrites these starting values.
        /// </summary>
        private float LM = 119.8f;
        private float TM = 96;
        /// <summary>
        /// Base path for the output files. The constructor points it at the temp folder, and
        /// DoExportToJpg replaces it with the target path minus its extension.
        /// </summary>
        string _bmpfilepath = "C:\\\\RSM旁孔测试分析软件BMP.bmp";
        /// <summary>
        /// Page counter used in file names. It is never reset, so numbering continues across calls
        /// on the same instance.
        /// </summary>
        private int _pagenum;
        private int ImgWidth;
        private int ImgHeight;
        private int _extRowCount; //最后一行是否延长，不为0，表示延长<对于leftCavity套表，前面页数，首、尾加上标题行>
        private bool _isResetGraphHeight = true;  //重新设置图的高度
        private int _graphHeightBk = 888;
        #endregion
        public ExportToPicture()
        {
            _bmpfilepath = App.TempPath + "\\BMP.bmp";
        }

        /// <summary>
        /// Any existing file at strPath is deleted, but the pages are written next to it. For
        /// example, report.jpg gives report_0.bmp, report_1.bmp and so on.
        /// </summary>
        public void DoExportToJpg(string strPath, List<ReportPageItem> pageItems)
        {
            #region 计算参数
            SetPageInfo();
            #endregion
            if (System.IO.File.Exists(strPath))
            {
                System.IO.File.Delete(strPath);
            }
            int i = strPath.LastIndexOf('.');
            // Without a dot the base path from the constructor or an earlier call is kept.
            if (-1 != i)
            {
                _bmpfilepath = strPath.Substring(0, i);
            }

            foreach (ReportPageItem pageItem in pageItems)
            {
                NewPage(pageItem);
            }
            ReportBuilder.EmptyImageDirectory();
        }

        private void NewPage(ReportPageItem pageItem)
        {
            WriteableBitmap backBuffer = DrawImage.CreateWriteableBitmap(ImgWidth, ImgHeight);
            // If no bitmap could be created the page is skipped and _pagenum does not advance.
            if (null == backBuffer)
            {
                return;
            }
            Pen pen = System.Drawing.Pens.Black;
            Brush brush = System.Drawing.Brushes.Black;
            Font font = App.PrintPageInfo.TableFont;

            // The GDI+ Bitmap uses the back buffer's memory and stride directly, so drawing fills
            // backBuffer without a copy. The buffer stays locked while it is drawn.
            backBuffer.Lock();
            using (Bitmap bitmap = new Bitmap(ImgWidth, ImgHeight,
                backBuffer.BackBufferStride, PixelFormat.Format24bppRgb,
                backBuffer.BackBuffer))
            {
                using (Graphics backBufferGraphics = Graphics.FromImage(bitmap))
                {
                    DrawPage(pageItem, backBufferGraphics);
                    backBufferGraphics.Flush();
                    backBufferGraphics.Dispose();
                }
            }
            backBuffer.Unlock();

            // The number is used and then incremented, so the first page is _0.
            string str = string.Format("_{0}.bmp", _pagenum++);
            str = _bmpfilepath + str;
            DrawImage.GenerateImage(backBuffer, str, ImageFormat.BMP);
        }

        private void DrawPage(ReportPageItem pageItem, Graphics backBufferGraphics)
        {
            float X = LM, Y = TM;
            // nRow -1 means no row has been started yet. pre_c is the ColumnIndex of the previous
            // cell.
            int nRow = -1, nCol = 0, pre_c = -1;
            Pen pen = System.Drawing.Pens.Black;
            Brush brush = System.Drawing.Brushes.Black;
            Font font = App.PrintPageInfo.TableFont;

            float maxX = X, maxY = Y;
            // Holds, per ColumnIndex, the width of the last cell drawn there. A 0 means no cell
            // was drawn at that index.
            int[] arrLastCellWidths = new int[pageItem.ColumnsPerPage];
            for (int i = 0; i < pageItem.ColumnsPerPage; i++) { arrLastCellWidths[i] = 0; }

            foreach (ParameterTableCellItem cell_item in pageItem.CellItems)
            {
                if (null != cell_item)
                {
                    if (nRow != cell_item.RowIndex)
                    {
                        if (0 <= nRow)
                        {
                            int n = 0 < cell_item.ColumnIndex ? pageItem.FrontMergeCellSpan(0, cell_item): 0;
                            nCol = n;
                            // X restarts at the margin plus the width of the leading columns
                            // covered by merges.
                            X = LM + (float)(0 < n ? pageItem.GetColumnWidth(0, n) : 0);
                            // Y moves down by the height of the rows from nRow up to the new row.
                            // For example, going from row 2 to row 5 adds the heights of rows 2 to
                            // 4. Truncating keeps positions on whole pixels.
                            Y += (int)System.Math.Truncate(pageItem.GetRowHeight(nRow, cell_item.RowIndex > nRow ? (cell_item.RowIndex - nRow) : 1));//nRow行的整体高度
                        }
                        nRow = cell_item.RowIndex;
                    }
                    else if (pre_c + 1 < cell_item.ColumnIndex)
                    {
                        int n = pageItem.FrontMergeCellSpan(pre_c + 1, cell_item);
                        nCol += n;
                        // A gap in ColumnIndex within a row moves X and nCol past the merged
                        // columns.
                        X += (float)(pageItem.GetColumnWidth(pre_c + 1, n));
                    }

                    int width = (int)(System.Math.Truncate(pageItem.GetColumnWidth(nCol, cell_item.ColumnSpans)));
                    int maxCellRowSpans = cell_item.RowSpans; //所有行的最大高度，一般是最后一行
                    // A multi-row cell that ends on the last data row also covers the appended
                    // blank lines. For example, RowIndex 18, RowSpans 2, RowsPerPage 20 and 3
                    // blank lines give 5 rows of height.
                    if (1 < maxCellRowSpans && (cell_item.RowIndex + cell_item.RowSpans) == pageItem.RowsPerPage)
                    {
                        maxCellRowSpans += pageItem.NeedAppendBlankLines;
                    }
                    int height = (int)System.Math.Truncate(pageItem.GetRowHeight(cell_item.RowIndex, maxCellRowSpans));

                    arrLastCellWidths[cell_item.ColumnIndex] = width;

                    DrawImage.DrawHalfBorder(backBufferGraphics, X, Y, width, height, pen, false);
                    if (ParameterTableCellItem.IXREMEXCellContentType.Text == cell_item.ContentType)
                    {
                        // CellStyleIndex 0 gives nBorder 0, and any other style gives 1.
                        int nBorder = (0 == cell_item.CellStyleIndex) ? 0 : 1;
                        DrawImage.DrawMyString(backBufferGraphics, cell_item.CellContent, X, Y, width, height, font, brush, nBorder, true);
                    }
                    else
                    {
                        // The image uses the cell's own RowSpans height, not the extended height.
                        // It is inset by one pixel on each side.
                        int nRGHeight = (int)System.Math.Truncate(pageItem.GetRowHeight(cell_item.RowIndex, cell_item.RowSpans));
                        backBufferGraphics.DrawImage(DrawImage.GetDrawingImage(cell_item.CellContent), X + 1, Y + 1, width - 2, nRGHeight - 2);
                    }
                    nCol += cell_item.ColumnSpans;
                    X += width;
                    pre_c = cell_item.ColumnIndex;
                    // maxX and maxY track the far edges of everything drawn, for the outer frame.
                    if (X > maxX)
                    {
                        maxX = X;
                    }
                    if ((Y + height) > maxY)
                    {
                        maxY = Y + height;
                    }
                }
            }

            // Y moves past the last data row to where the blank rows begin.
            Y += (int)System.Math.Truncate(pageItem.GetRowHeight(nRow, 1));
            if (0 < pageItem.NeedAppendBlankLines)
            {
                FillBlankRows(backBufferGraphics, pageItem, nRow + 1, arrLastCellWidths, Y);
            }
            else
            {
                // With no blank rows, the outer frame is drawn here one pixel outside the margins,
                // sized by maxX and maxY.
                DrawImage.DrawHalfBorder(backBufferGraphics, LM - 1, TM - 1, maxX, maxY, pen, true);
            }
        }
        /// <summary>
        /// Draws one border across the columns from nCol to the end of row nRow. Nothing is drawn
        /// when nCol is already past the last column.
        /// </summary>
        private static void FillBlankColumns(Graphics backBufferGraphics, ReportPageItem pageItem,
            int nRow, int nCol, float X, float Y, Pen pen)
        {

            if (nCol >= pageItem.ColumnsPerPage)
            {
                return;
            }
            int width = (int)System.Math.Truncate(pageItem.GetColumnWidth(nCol, pageItem.ColumnsPerPage - nCol));
            int height = (int)System.Math.Truncate(pageItem.GetRowHeight(nRow, 1));

            DrawImage.DrawHalfBorder(backBufferGraphics, X, Y, width, height, pen, false);
        }

        /// <summary>
        /// Draws NeedAppendBlankLines rows of height CellHeight, reusing the column widths recorded
        /// by DrawPage. A column is skipped when its recorded width is 0 or when IsMergeToPreRow is
        /// true for it, but X1 still advances by its width. The outer frame is drawn afterwards.
        /// </summary>
        private void FillBlankRows(Graphics backBufferGraphics, ReportPageItem pageItem, int nRow,
            int[] arrLastCellWidths, float Y)
        {
            float X = LM;
            float maxX = X;
            float maxY = Y;
            int nCols = pageItem.ColumnsPerPage;
            int CellHeight = (int)(System.Math.Truncate(pageItem.CellHeight));
            Pen pen = System.Drawing.Pens.Black;
            for (int i = 0; i < pageItem.NeedAppendBlankLines; i++)
            {
                float X1 = LM;
                for (int j = 0; j < nCols; j++)
                {
                    if (0 == arrLastCellWidths[j] || pageItem.IsMergeToPreRow(i + nRow, j))
                    {
                        X1 += arrLastCellWidths[j];
                        continue;
                    }
                    DrawImage.DrawHalfBorder(backBufferGraphics, X1, Y, arrLastCellWidths[j], CellHeight, pen, false);
                    X1 += arrLastCellWidths[j];
                }

                Y += CellHeight;
                if (X1 > maxX)
                {
                    maxX = X1;
                }
                if (Y > maxY)
                {
                    maxY = Y;
                }
            }
            DrawImage.DrawHalfBorder(backBufferGraphics, LM - 1, TM - 1, maxX, maxY, pen, true);
        }

        /// <summary>
        /// Converts margins and page size from millimetres to pixels. When a table header is
        /// enabled, its height is added to the top margin so that drawing starts below the header.
        /// </summary>
        private void SetPageInfo()
        {
            LM = (float)PrintPageInfo.MillimetersToPixels(App.PrintPageInfo.LeftMargin);
            TM = (float)PrintPageInfo.MillimetersToPixels(App.PrintPageInfo.TopMargin);
            if (App.PrintPageInfo.IsCheckHead)   //如果含有表头
            {
                TM += (float)PrintPageInfo.MillimetersToPixels(App.PrintPageInfo.CalculateHeaderHeight());
            }
            ImgWidth = (int)PrintPageInfo.MillimetersToPixels(App.PrintPageInfo.PageWidth);
            ImgHeight = (int)PrintPageInfo.MillimetersToPixels(App.PrintPageInfo.PageHeight);
        }
    }

}
