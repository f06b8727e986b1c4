using System;
using System.Collections.Generic;
using System.Linq;

namespace GarroRa
{
    public class ReportPageItem
    {
        public enum eLengthUnit
        {
            Pixel = 0,
            Point = 1
        }
        /// <summary>
        /// Parameter table item's string and transect's coordinate value
        /// </summary>
        private List<ParameterTableCellItem> _tableCellItems = null;
        /// <summary>
        /// Merge cell items
        /// </summary>
        private List<ParameterTableCellItem> _mergeCellItems = null;
        /// <summary>
        /// Parameter table's row height array
        /// </summary>
        private double[] _arrRowHeights = null;
        /// <summary>
        /// Parameter table's column width array
        /// </summary>
        private double[] _arrColumnsWidths = null;
        /// <summary>
        /// Parameter table rows
        /// </summary>
        private int _nRowsPerPage = 0;
        /// <summary>
        /// Parameter table columns
        /// </summary>
        private int _nColumnsPerPage = 0;
        /// <summary>
        /// Cell width and height's length unit
        /// </summary>
        private eLengthUnit _lengthUnit = eLengthUnit.Pixel;
        /// <summary>
        /// Append blank line numbers
        /// </summary>
        private int _nNeedAppendBlankLines = 0;
        /// <summary>
        /// Calculated cell height
        /// </summary>
        private double _dCellHeight = 0f;

        public List<ParameterTableCellItem> CellItems
        {
            get
            { return _tableCellItems; }
        }
        public double[] RowHeights
        {
            get { return _arrRowHeights; }
        }
        public double[] ColumnsWidths
        {
            get
            { return _arrColumnsWidths; }
        }

        public int RowsPerPage
        {
            set
            { ResetRowsPerPage(value); }
            get
            { return _nRowsPerPage; }
        }
        /// <summary>
        /// Column numbers
        /// </summary>
        public int ColumnsPerPage
        {
            get { return _nColumnsPerPage; }
        }

        private ReportCarrierTypes _reportCarrierType = ReportCarrierTypes.ExportToWord;

        /// <summary>
        /// Length's unit info
        /// </summary>
        public eLengthUnit LengthUnit
        {
            set { _lengthUnit = value; }
            get { return _lengthUnit; }
        }
        /// <summary>
        /// need add blank rows of parameter table
        /// </summary>
        public int NeedAppendBlankLines
        {
            set { _nNeedAppendBlankLines = value; }
            get { return _nNeedAppendBlankLines; }
        }
        /// <summary>
        /// Tbale cell height
        /// </summary>
        public double CellHeight
        {
            get { return _dCellHeight; }
        }

        /// <summary>
        /// Consructor
        /// </summary>
        /// <param name="nRowsPerPage">row's number</param>
        /// <param name="nColumnsPerPage">column's number</param>
        /// <param name="lengthUnit">pixel or point</param>
        public ReportPageItem(int nRowsPerPage, int nColumnsPerPage, eLengthUnit lengthUnit, ReportCarrierTypes carrierType)
        {
            // Initial array
            if (1 > nRowsPerPage || 1 > nColumnsPerPage)
                throw new IndexOutOfRangeException();

            // Save the unit info
            _lengthUnit = lengthUnit;
            // Calculate cell height by legend size
            CalculateCellHeight();

            // Create the table cell item and set the max row and columns number
            _tableCellItems = new List<ParameterTableCellItem>();
            _nColumnsPerPage = nColumnsPerPage;
            ResetRowsPerPage(nRowsPerPage);

            // Table grid's column width
            ResetColumnWidthArray();

            _reportCarrierType = carrierType;
        }
        /// <summary>
        /// Get specified cell's width
        /// </summary>
        /// <param name="nColIndex">cell column's index</param>
        /// <param name="nColSpans">cell column's spans</param>
        /// <returns>cell width</returns>
        public double GetColumnWidth(int nColIndex, int nColSpans)
        {
            if ((0 > nColIndex) || (nColIndex >= _nColumnsPerPage))
                return 0;

            double dTotalWidth = 0;
            for (int i = nColIndex; i < _nColumnsPerPage && i < (nColIndex + nColSpans); i++)
                dTotalWidth += _arrColumnsWidths[i];
            return dTotalWidth;
        }
        /// <summary>
        /// Get specified row's height
        /// </summary>
        /// <param name="nRowIndex">row's index, begin zero</param>
        /// <param name="nRowSpans">spans row numbers</param>
        /// <returns>specified row's hieght value</returns>
        public double GetRowHeight(int nRowIndex, int nRowSpans = 1)
        {
            if (0 > nRowIndex || nRowIndex >= _nRowsPerPage)
                return 0;
            double dHeight = 0;
            for (int i = nRowIndex; i < _nRowsPerPage && i < (nRowIndex + nRowSpans); i++)
            {
                if (_reportCarrierType == ReportCarrierTypes.ExportToBitmap)
                    dHeight += Math.Truncate(_arrRowHeights[i]);
                else
                    dHeight += _arrRowHeights[i];
            }
            if (_reportCarrierType == ReportCarrierTypes.ExportToBitmap)
            {
                if (_nRowsPerPage < nRowIndex + nRowSpans)
                    dHeight += (nRowIndex + nRowSpans - _nRowsPerPage) * Math.Truncate(_dCellHeight);
            }
            return dHeight;
        }
        /// <summary>
        /// Get parameter table's width
        /// </summary>
        /// <returns>table's width</returns>
        public double GetTableWidth()
        {
            if (null == _arrColumnsWidths)
                return 0;
            double dTotalWidth = 0;
            for (int i = 0; i < _nColumnsPerPage; i++)
                dTotalWidth += _arrColumnsWidths[i];
            return dTotalWidth;
        }
        /// <summary>
        /// Get parameter table's height
        /// </summary>
        /// <returns>table's height</returns>
        public double GetTableHeight()
        {
            if (null == _arrRowHeights)
                return 0;
            double dTotalHeight = 0;
            for (int i = 0; i < _nRowsPerPage; i++)
                dTotalHeight += _arrRowHeights[i];
            if (0 < _nNeedAppendBlankLines)
                dTotalHeight += (_nNeedAppendBlankLines * Math.Truncate(_dCellHeight)); // add blank rows height
            return dTotalHeight;
        }
        /// <summary>
        /// Get cell's width
        /// </summary>
        /// <returns> width value </returns>
        public double GetCellWidth()
        {
            double dWidth = MainViewPageWidth() / _nColumnsPerPage;
            if (eLengthUnit.Point == _lengthUnit)
                return Math.Truncate((dWidth * 100) + 0.5) / 100;
            else
                return Math.Truncate(dWidth + 0.5);
        }
        /// <summary>
        /// Get line's height
        /// </summary>
        /// <returns> height value </returns>
        public double LineHeight()
        {
            if (eLengthUnit.Point == _lengthUnit)
                return App.PrintPageInfo.LineHeight;
            else
                return App.PrintPageInfo.LineHeightPixel;
        }
        /// <summary>
        /// Main view's page width in specified length unit
        /// </summary>
        /// <returns>main page width</returns>
        public double MainViewPageWidth()
        {
            double dWidth = PrintPageInfo.CentimetersToPoints(App.PrintPageInfo.MainViewPageWidth / 10d);
            if (eLengthUnit.Point == _lengthUnit)
                return dWidth;
            return PrintPageInfo.PointsToPixels(dWidth);
        }
        /// <summary>
        /// Main view's page height in specified length unit
        /// </summary>
        /// <returns>main page height</returns>
        public double MainViewPageHeight()
        {
            double dHeight = PrintPageInfo.CentimetersToPoints(App.PrintPageInfo.MainViewPageHeight / 10d);
            if (eLengthUnit.Point == _lengthUnit)
                return dHeight;
            else return PrintPageInfo.PointsToPixels(dHeight);
        }
        /// <summary>
        /// Allow row height pixel unit to append blank rows
        /// </summary>
        /// <param name="nMaxTableLines">max available rows in legend page</param>
        public void RequstAppendBlankLines(int nMaxTableLines)
        {
            if (_nRowsPerPage < nMaxTableLines)
                _nNeedAppendBlankLines = nMaxTableLines - _nRowsPerPage;
        }
        /// <summary>
        /// Adjust specified row's height
        /// </summary>
        /// <param name="nRow">specified row index</param>
        /// <param name="nRowSpans">modify how many row</param>
        public void AdjustRowHeight(int nRow, int nRowSpans)
        {
            if (0 > nRow || nRow >= _nRowsPerPage) return;
            _arrRowHeights[nRow] = nRowSpans * _dCellHeight;
        }
        /// <summary>
        /// Set specified row's height
        /// </summary>
        /// <param name="nRow">specified row index</param>
        /// <param name="fHeightPixel">how hight in pixels</param>
        public void SetRowHeight(int nRow, float fHeightPixel)
        {
            if (0 > nRow || nRow >= _nRowsPerPage)
                return;
            if (eLengthUnit.Pixel == _lengthUnit)
                _arrRowHeights[nRow] = fHeightPixel;
            else
                _arrRowHeights[nRow] = PrintPageInfo.PixelsToPoints(fHeightPixel);
        }
        /// <summary>
        /// Append one content item to this parameter table
        /// </summary>
        /// <param name="cellItem"></param>
        public void AppendCellItem(ParameterTableCellItem cellItem)
        {
            if (null == cellItem)
                return;
            _tableCellItems.Add(cellItem);
            AppendMergeItems(cellItem);
        }
        /// <summary>
        /// Insert specified position's parameter content item into parameters table
        /// </summary>
        /// <param name="nIndex">specified item id</param>
        /// <param name="cellItem">parameter item info</param>
        /// <returns></returns>
        public int InsertCellItem(int nIndex, ParameterTableCellItem cellItem)
        {
            if (nIndex >= _tableCellItems.Count)
            {
                AppendCellItem(cellItem);
                return _tableCellItems.Count - 1;
            }
            else
                _tableCellItems.Insert(nIndex, cellItem);
            AppendMergeItems(cellItem);
            return nIndex;
        }
        /// <summary>
        /// Adjust specified row's spans
        /// </summary>
        /// <param name="nRow">specified row index</param>
        /// <param name="nRowSpan">modified spans</param>
        public void AdjustRowSpan(int nRow, int nRowSpan)
        {
            if (0 == _tableCellItems.Count)
                return;
            for (int i = 0; i < _tableCellItems.Count; i++)
            {
                if (_tableCellItems[i].RowIndex > nRow)
                    return;
                if (_tableCellItems[i].RowIndex == nRow && _tableCellItems[i].RowSpans < nRowSpan)
                    _tableCellItems[i].RowSpans = nRowSpan;
            }
        }
        /// <summary>
        /// Get cell content count
        /// </summary>
        /// <returns></returns>
        public int CellCount()
        {
            return _tableCellItems.Count;
        }
        /// <summary>
        /// Adjust row's count
        /// </summary>
        /// <param name="nNewRowsNum">new row number</param>
        public void ResetRowsPerPage(int nNewRowsNum)
        {
            if (nNewRowsNum == 0)
            {
                _nRowsPerPage = nNewRowsNum;
                _arrRowHeights = null;
                return;
            }
            double[] arrRowHeights = new double[nNewRowsNum];
            double dHeight = _dCellHeight;
            int i = 0;
            for (; i < Math.Min(nNewRowsNum, _nRowsPerPage); i++)
                arrRowHeights[i] = _arrRowHeights[i];
            for (; i < nNewRowsNum; i++)
                arrRowHeights[i] = dHeight;
            _arrRowHeights = null;
            _nRowsPerPage = nNewRowsNum;
            _arrRowHeights = arrRowHeights;
        }
        /// <summary>
        /// Get the front merge cell's span item
        /// </summary>
        /// <param name="cellItem">current cell</param>
        /// <param name="nLostCol">missed col id</param>
        /// <returns>front merge cell's span</returns>
        public int FrontMergeCellSpan(int nLostCol, ParameterTableCellItem cellItem)
        {
            if (_mergeCellItems == null || _mergeCellItems.Count == 0)
                return 0;
            _mergeCellItems.RemoveAll(item => item.RowIndex + item.RowSpans <= cellItem.RowIndex);
            if (_mergeCellItems.Count == 0)
                return 0;
            foreach (ParameterTableCellItem item in _mergeCellItems)
            {
                if (item.RowIndex < cellItem.RowIndex && (item.RowIndex + item.RowSpans) > cellItem.RowIndex && nLostCol == item.ColumnIndex)
                    return item.ColumnSpans;
            }
            return 0;
        }
        /// <summary>
        /// Specfied cell is in merge scope or not
        /// </summary>
        /// <param name="nRowIndex">row index</param>
        /// <param name="nColIndex">column index</param>
        /// <returns></returns>
        public bool IsMergeToPreRow(int nRowIndex, int nColIndex)
        {
            if (_mergeCellItems == null || _mergeCellItems.Count == 0)
                return false;
            foreach (ParameterTableCellItem item in _mergeCellItems)
            {
                int dBounder = item.RowIndex + item.RowSpans;
                if (nColIndex == item.ColumnIndex)
                { // column's index is in merge scope
                    if ((item.RowIndex < nRowIndex && dBounder > nRowIndex) ||
                        (dBounder == _nRowsPerPage && _nRowsPerPage <= nRowIndex))
                    { // row's index is in merge scope
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Clear the items
        /// </summary>
        ~ReportPageItem()
        {
            if (_tableCellItems != null)
                _tableCellItems.Clear();
            _tableCellItems = null;

            if (_mergeCellItems != null)
                _mergeCellItems.Clear();
            _mergeCellItems = null;
        }
        /// <summary>
        /// Reset the parameter table's column width array
        /// </summary>
        private void ResetColumnWidthArray()
        {
            if (0 >= _nColumnsPerPage)
                return;
            _arrColumnsWidths = null;
            _arrColumnsWidths = new double[_nColumnsPerPage];
            double dColumnWidth = GetCellWidth();
            for (int i = 0; i < _nColumnsPerPage; i++)
                _arrColumnsWidths[i] = dColumnWidth;
        }
        /// <summary>
        /// Calculate minimum cell's height by conditions of max line numbers in legend page
        /// </summary>
        private void CalculateCellHeight()
        {
            double dLineHeight = App.PrintPageInfo.LineHeightMM;
            double dPageHeight = Math.Truncate(App.PrintPageInfo.MainViewPageHeight);
            double dRowHeights = (dLineHeight + 0.1) * App.PrintPageInfo.MaxTableRowsNum;
            if (dPageHeight > dRowHeights)
                dLineHeight += 0.1;

            // millimeters => point or pixel
            _dCellHeight = _lengthUnit == eLengthUnit.Point
                ? PrintPageInfo.MillimetersToPoints(dLineHeight)
                : PrintPageInfo.MillimetersToPixels(dLineHeight);
        }
        /// <summary>
        /// Append merged item if row's span > 1
        /// </summary>
        /// <param name="cellItem"></param>
        private void AppendMergeItems(ParameterTableCellItem cellItem)
        {
            if (1 >= cellItem.RowSpans)
                return;
            if (null == _mergeCellItems)
                _mergeCellItems = new List<ParameterTableCellItem>();
            _mergeCellItems.Add(cellItem);
        }
    }
}
