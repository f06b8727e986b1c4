/*
 * Turns one test file, or a list of files, into an ordered list of ReportPageItem tables that a
 * report writer lays out. Each page holds a project header table plus text cells and image cells;
 * the pictures are drawn with DrawImage and saved as JPG files under
 * ReportBuilder.ImageTempDirectory. PrepareData (one file) and PrepareListData (a file list) reset
 * state, size the graph area from PrintPageInfo and PrintContentInfo, then fill _pageItems through
 * AppendFile or AppendFileList. The page builders share mutable fields: the export range
 * _nHeadIndex/_nTailIndex, the graph size, the expanded header row count and the tube-diagram
 * flag. Because of that, building the first page's header table can shrink the graph height used
 * by the pages built after it. Cell positions and row counts are computed by hand and must stay in
 * step with the table layout each builder writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;


namespace GarroRa
{
    /// <summary>
    /// Callers run PrepareData or PrepareListData before reading PageItems, since _pageItems stays
    /// null until one of them runs and Dispose sets it back to null. MaxGraphKinds serves two
    /// purposes: it bounds the graph kind (0 to 4), and minus one it caps the number of profile
    /// channels at four.
    /// </summary>
    public class ReportSingle : ReportBuilder
    {
        //需要生成的报告种类数: 曲线图-偏移距与孔径图-波形曲线图-波列图-灰度图
        private const int MaxGraphKinds = 5;
        /// <summary>
        /// DefaultSet clears the previous list object in place before a Prepare method assigns a
        /// new one, so a reference obtained earlier from PageItems ends up empty.
        /// </summary>
        private List<ReportPageItem> _pageItems; //最终要插入到word中的对象
        /// <summary>
        /// Null before the first Prepare call and after Dispose.
        /// </summary>
        public List<ReportPageItem> PageItems //最终要插入到word中的对象
        {
            get { return _pageItems; }
        }
        /// <summary>
        /// Starting values only. Both Prepare methods overwrite them through CaculateGraphSize, and
        /// afterwards AdjustParaTableRowsNum and NewGraphPageItemForGray lower _graphHeight.
        /// </summary>
        private int _graphHeight = 888, _graphWidth = 554; //底侧合并，现变为两个

        /// <summary>
        /// Running counter that NewGraphPath puts at the front of each image file name so names
        /// differ within a run; DefaultSet restarts it at 0.
        /// </summary>
        private int _graphNo = 0;
        /// <summary>
        /// Inclusive range of data indices to export, written by GetExportDepthRange in
        /// AdjustFixedGridLine and -1 until then. Page builders iterate from _nHeadIndex to
        /// _nTailIndex and number points and depths relative to _nHeadIndex.
        /// </summary>
        private int _nHeadIndex = -1, _nTailIndex = -1;
        /// <summary>
        /// Also the row index of the picture row on graph pages, because the header table takes
        /// rows 0 to _nParaRowsNum - 1.
        /// </summary>
        private int _nParaRowsNum; //工程信息 表格所占的行数
        /// <summary>
        /// Feeds CaculateGraphSize and the row span given to the last header row in FillParaTable.
        /// </summary>
        private int _nHeaderRowsNum; //工程信息中表头所占的行数

        /// <summary>
        /// Lets AdjustParaTableRowsNum lower the graph height once per report (once per file in
        /// list mode), even though FillParaTable runs for every page.
        /// </summary>
        private bool _bIsAdjustGraphHeight; //防止重复调整
        //标题栏中的某些信息可以扩展到多行，这会使得可以显示在图片中的行数减少，利用该参数来增加总行数
        private int _nExtandRowsNum;
        //统计信息中的判读结果栏 和 输出参数栏 各自单方面输出在一页 且与图片再同一页时所需的高度
        private int _nCountTableHeight;
        //柱状刻度宽度 及 顶层刻度高度
        private int _leftRulerWidth, _topRulerHeight;
        //当前报告是否已经画过 管线接线图 了，一个纸质报告只需一张
        private bool _bHasDrawTube;
        /// <summary>
        /// Incremented before each tube drawing and not reset by DefaultSet, so
        /// TubeWiringBitmapPath yields a new file name per drawing. _bHasDrawTube, above it,
        /// decides whether FillParaTable draws a new diagram or reuses this one.
        /// </summary>
        private int _nTubeNo; //每个文件的管线图各存一个文件

        public ReportSingle()
            : base()
        {
        }

        /// <summary>
        /// On the finalizer path Dispose(false) only marks the object disposed; the page list is
        /// released only through the public Dispose.
        /// </summary>
        ~ReportSingle()
        {
            Dispose(false);
        }

        /// <summary>
        /// 准备 报告数据
        /// </summary>
        /// <param name="carrierType"></param>
        /// <param name="objAppFile"></param>
        /// <returns></returns>
        public override bool PrepareData(ReportCarrierTypes carrierType, myAppFile objAppFile)
        {
            // Base preparation must succeed first; on failure nothing here runs and the existing
            // pages are left as they are.
            if (!base.PrepareData(carrierType, objAppFile))
            {
                return false;
            }

            // Clears the previous pages and temporary images and resets the per-report counters
            // and flags before any page is built.
            DefaultSet();

            // Two row counts come from the same call. _nHeaderRowsNum (argument false) goes to
            // CaculateGraphSize and to FillParaTable's last-row span. _nParaRowsNum (argument
            // true) is the number of table rows reserved for the header on each page.
            _nHeaderRowsNum = App.PrintContentInfo.CalcTableRowCount(false);
            _nParaRowsNum = App.PrintContentInfo.CalcTableRowCount(true);

            // The graph width and height depend on how many header rows are printed.
            App.PrintPageInfo.CaculateGraphSize(_nHeaderRowsNum, 
                out _graphWidth, out _graphHeight);

            // Subtracted from the picture height on pages that carry the four-row statistics
            // table.
            _nCountTableHeight = App.PrintPageInfo.GetParaTableHeight(4);
            //标尺的宽高根据 pdf或者 word中 该值都不变
            _leftRulerWidth = PrintContentInfo.LeftRulerWidth;
            _topRulerHeight = PrintContentInfo.TopRulerHeight;

            // The confirmation UI measures in scaled pixels, so every size used to draw pictures
            // is converted once here; scaling these fields again later would enlarge the pictures
            // twice.
            if (carrierType == ReportCarrierTypes.ToConfirmUI)
            {
                // Math.Truncate drops the fraction, e.g. if ScaleUIPixel returns 692.5 the field
                // becomes 692.
                _graphWidth = (int)Math.Truncate(MyHelper.ScaleUIPixel(_graphWidth));
                _graphHeight = (int)Math.Truncate(MyHelper.ScaleUIPixel(_graphHeight));
                _leftRulerWidth = (int)Math.Truncate(MyHelper.ScaleUIPixel(_leftRulerWidth));
                _topRulerHeight = (int)Math.Truncate(MyHelper.ScaleUIPixel(_topRulerHeight));
                _nCountTableHeight = (int)Math.Truncate(MyHelper.ScaleUIPixel(_nCountTableHeight));
            }

            // A fresh list for this run; every builder below appends to it.
            _pageItems = new List<ReportPageItem>();

            //调整图形高度
            AdjustFixedGridLine(_appFileTmp);

            // AdjustFixedGridLine, just above, must run first: it sets _nHeadIndex and
            // _nTailIndex, which every page builder reads. AppendFile's false result for a file
            // with no depth points is not checked here, but no pages are added in that case, so
            // the count test below still yields false.
            AppendFile(_appFileTmp);

            // Success means at least one page was produced, blank pages included.
            return _pageItems.Count != 0;
        }

        /// <summary>
        /// 准备 报告数据列表
        /// </summary>
        /// <param name="carrierType"></param>
        /// <param name="lstObjAppFile"></param>
        /// <returns></returns>
        public override bool PrepareListData(ReportCarrierTypes carrierType, List<myAppFile> lstObjAppFile)
        {
            // Same guard as in PrepareData: nothing is reset when the base preparation fails.
            if (!base.PrepareListData(carrierType, lstObjAppFile))
            {
                return false;
            }

            DefaultSet();
            // Same header counts as in PrepareData. Unlike PrepareData, the export range is not
            // read here but per file inside AppendFileList.
            _nHeaderRowsNum = App.PrintContentInfo.CalcTableRowCount(false);
            _nParaRowsNum = App.PrintContentInfo.CalcTableRowCount(true);
            _nCountTableHeight = App.PrintPageInfo.GetParaTableHeight(4);

            _leftRulerWidth = PrintContentInfo.LeftRulerWidth;
            _topRulerHeight = PrintContentInfo.TopRulerHeight;

            // Computed once here and scaled below for the UI; AppendFileList recomputes the size
            // for each file.
            App.PrintPageInfo.CaculateGraphSize(_nHeaderRowsNum,
            out _graphWidth, out _graphHeight);

            // Same one-time UI scaling as in PrepareData.
            if (carrierType == ReportCarrierTypes.ToConfirmUI)
            {
                _graphWidth = (int)Math.Truncate(MyHelper.ScaleUIPixel(_graphWidth));
                _graphHeight = (int)Math.Truncate(MyHelper.ScaleUIPixel(_graphHeight));
                _leftRulerWidth = (int)Math.Truncate(MyHelper.ScaleUIPixel(_leftRulerWidth));
                _topRulerHeight = (int)Math.Truncate(MyHelper.ScaleUIPixel(_topRulerHeight));
                _nCountTableHeight = (int)Math.Truncate(MyHelper.ScaleUIPixel(_nCountTableHeight));
            }

            _pageItems = new List<ReportPageItem>();

            // AppendFileList sets _appFileTmp to each listed file in turn.
            AppendFileList();

            return _pageItems.Count != 0;
        }

        /// <summary>
        /// 参数恢复默认
        /// </summary>
        private void DefaultSet()
        {
            // Clears the old list object in place; the Prepare methods then assign a new list.
            if (null != _pageItems)
            {
                _pageItems.Clear();
            }
            // EmptyImageDirectory runs before _graphNo returns to 0 below, so image numbering
            // starts over for the new report.
            EmptyImageDirectory();
            // Forces the next FillParaTable call to draw a fresh tube diagram.
            _bHasDrawTube = false;

            // Lets AdjustParaTableRowsNum lower the graph height once more for the new report; the
            // expanded-row count restarts at 0 with it.
            _bIsAdjustGraphHeight = false;
            _graphNo = 0;
            _nExtandRowsNum = 0;
        }

        /// <summary>
        /// 调整固定网格大小
        /// </summary>
        private void AdjustFixedGridLine(myAppFile myAppFile, bool bNeedOpen = true)
        {
            // Returns without effect when there is no file, or when bNeedOpen is true and the file
            // is closed. The list path passes false, so closed files still get their range and
            // grid adjustment.
            if (null == myAppFile || (!myAppFile.IsOpenFile && bNeedOpen))
            {
                return;
            }

            // Fills the inclusive export range; on failure the range fields keep whatever the call
            // wrote and the grid size is not adjusted.
            if (!myAppFile.GetExportDepthRange(out _nHeadIndex, out _nTailIndex))
            {
                return;
            }

            // Total depth is the point count times the step, e.g. 200 points × 0.05 gives 10.0; it
            // is passed together with the largest measured radius.
            float fTotalHoleDepth = myAppFile.ExperimentData.DeepCount * myAppFile.ShiftStep;
            float fMaxDiameter = myAppFile.GetRealTimeMaxRadius();

            App.PrintContentInfo.AdjustFixedGridSizeByHole(fTotalHoleDepth, fMaxDiameter);
        }

        private bool AppendFile(myAppFile myAppFile)
        {
            // Header values are refreshed before the null check, so the page built for a missing
            // or closed file also goes through UpdateHeaderListValue with that file.
            App.PrintContentInfo.UpdateHeaderListValue(myAppFile); //工程信息，根据当前文件动态生成值
            if (null == myAppFile || !myAppFile.IsOpenFile)
            {
                // A missing or closed file still yields one page: the header table above an empty
                // picture.
                GenerateBlankPage();
            }
            else
            {
                // Returns false without adding pages when the file has no depth points.
                if (0 == myAppFile.DeepCount()) //文件信息不为空的情况下，不应该走到这，而运行到这就返回错误
                {
                    return false;
                }
                //根据Option中要求生成的 图形，以及当前文件的剖面，放置到相应对象中
                GeneraterGraphPage(); //如果单侧壁曲线图搞不定，那么其他的都搞不定
                // Page order is fixed: graph pages for the selected graph kinds (just above), then
                // the tabulated diameters, then the gray-grid tables. Each builder adds nothing
                // when its print option is off.
                GeneraterGridPage();
                GeneraterGrayGridPage();
            }

            return true;
        }

        private bool AppendFileList()
        {
            // With no files there is a single blank page, and the method reports success.
            if (null == _lstFileTmp || _lstFileTmp.Count < 1)
            {
                GenerateBlankPage();
            }

            else
            {
                //多个文件的垂直度统计表
                GeneraterGraphVerticality();

                // The verticality table pages (just above) come first, then the gray pages of each
                // file in list order.
                if (_lstFileTmp.Count > 0)
                {
                    for (int i = 0; i < _lstFileTmp.Count; i++)
                    {
                        // The local shadows the field; the next line copies it into
                        // this._appFileTmp because the drawing helpers read the field.
                        myAppFile _appFileTmp = _lstFileTmp[i];

                        //根据当前文件属性 初始化生成灰度图相关信息
                        this._appFileTmp = _appFileTmp;
                        // Recomputes the graph size for this file. This undoes the reductions made
                        // while building the previous file's pages: header row expansion and the
                        // last-page shrink.
                        App.PrintPageInfo.CaculateGraphSize(_nHeaderRowsNum, out _graphWidth, out _graphHeight);

                        // Per-file reset: each file gets its own tube diagram and its own one-time
                        // graph-height adjustment.
                        _bHasDrawTube = false;
                        _bIsAdjustGraphHeight = false;
                        _nExtandRowsNum = 0;

                        // bNeedOpen is false here, so the range and grid adjustment run even if
                        // the file is not open.
                        AdjustFixedGridLine(_appFileTmp, false);
                        // The header info list is rebuilt first, then its values are filled from
                        // this file; the order matters.
                        App.PrintContentInfo.UpdateheaderInfolst(_appFileTmp);

                        App.PrintContentInfo.UpdateHeaderListValue(_appFileTmp);

                        // Stops the whole list at a file with no points. Pages already built for
                        // earlier files stay in _pageItems, so PrepareListData still returns true
                        // if there are any.
                        if (0 == _appFileTmp.DeepCount()) //文件信息不为空的情况下，不应该走到这，而运行到这就返回错误
                        {
                            return false;
                        }

                        //只需要生成灰度图并且按序填入即可
                        GeneraterGrayPage(_appFileTmp, i == _lstFileTmp.Count - 1);
                    }
                }

            }

            return true;
        }



        /// <summary>
        /// Builds the multi-file statistics table, five columns per row and one row per file. It is
        /// split across pages of at most MaxTableRowsNum rows, each page starting with a title row
        /// and a heading row. Example with 30 files and 25 rows per page: page one takes min(30 +
        /// 2, 25) = 25 rows, 23 of them data; page two takes min(7 + 2, 25) = 9 rows for the
        /// remaining 7 files. Progress depends on MaxTableRowsNum being above 2, since
        /// dataStartIndex advances by that value minus 2.
        /// </summary>
        private void GeneraterGraphVerticality()
        {
            //每页的最大表格行数
            int maxRows = App.PrintPageInfo.MaxTableRowsNum;
            //每一个文件占一行
            int totalRows = _lstFileTmp.Count;
            for (int dataStartIndex = 0; dataStartIndex < totalRows;)
            {
                //根据页面最大行数 与 剩余数据行 比较，确定 一页至多能放几行表数据
                int needRowsNumForPage = Math.Min(totalRows - dataStartIndex + 2, maxRows);
                //去掉标题行和表头行后的行数
                int needRowsForData = (needRowsNumForPage - 2);
                //每行5列
                int needRowsForTube = 5;
                // needRowsForTube serves as the column count (5) here, not a row count.
                var pageItem = new ReportPageItem(needRowsNumForPage, needRowsForTube,
                    GetLengthUnit(), _reportCarrierType);

                int rowIndex = 0;
                //标题
                string str1 = "Statistical tables ";
                int nRow = rowIndex;
                // (5 × 5) / 5 = 5, so the title cell spans all five columns; after it the span
                // drops to 5 / 5 = 1 column per cell.
                int nColSpans = (needRowsForTube * 5) / 5;
                int nRowSpans = 0;
                // The title goes to cell position 0 on row 0. nRowSpans is 0 and is also passed on
                // below as the starting column index.
                pageItem.InsertCellItem(nRow + nRowSpans, NewDataCell(rowIndex, nRowSpans, 1, nColSpans, str1, 1));
                nColSpans = needRowsForTube / 5;
                rowIndex++;
                nRow++;

                // rowIndex 1 and nRow 1: the headings start on the second row, and their cell
                // positions continue after the single title cell.
                FillGridVerticalityData(pageItem, rowIndex, nRowSpans, nColSpans,
                    dataStartIndex, needRowsForData, nRow);

                // The next page resumes at the first file not yet placed. On the last page this
                // count may exceed what is left, and FillGridVerticalityData clips it to the list
                // length.
                dataStartIndex += needRowsForData;
                _pageItems.Add(pageItem);
            }
        }




        //填充多个文件的垂直度统计数据：序号、孔号、检测日期、垂直度、结论
        private void FillGridVerticalityData(ReportPageItem pageItem, int nRowIndex, int nColIndex, int nColSpans,
        int nDataStart, int nDataCount, int nCellPosStart)
        {
            //每页的起始单元格
            int spans = nCellPosStart;
            //所有标题文字
            string[] arr = { "No.", "Hole ID.", "Test Date", "Verticality", "Quality" };
            // The headings take cell positions nCellPosStart to nCellPosStart + 4; each following
            // row advances the position by 5, matching five cells per row.
            for (int j = 0; j < 5; j++)
            {
                pageItem.InsertCellItem(spans + nColIndex + j, NewDataCell(nRowIndex, nColIndex + j, 1, nColSpans, arr[j], 1));
            }
            //表头之后开始排数据
            nRowIndex++;
            spans += 5;
            // Exclusive end index, clipped so the last page stops at the last file.
            int nDataCount1 = nDataStart + nDataCount;
            nDataCount1 = Math.Min(nDataCount1, _lstFileTmp.Count);

            //遍历 多个文件，每个文件一行
            for (int i = nDataStart; i < nDataCount1; i++)
            {
                myAppFile myAppFile = _lstFileTmp[i];
                // DetectDate is parsed by Convert.ToDateTime under the current culture and
                // rewritten as day-month-year: two-digit day, an abbreviation from the table,
                // two-digit year. A string that does not parse throws FormatException.
                string dateTmp = myAppFile.ProjectInfoParameter.DetectDate;
                string[] monthchar = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sept", "Oct", "Nov", "Dec" };
                string strDay = (Convert.ToDateTime(dateTmp)).ToString("dd");
                string strMonth = (Convert.ToDateTime(dateTmp)).ToString("MM");
                string strYear = (Convert.ToDateTime(dateTmp)).ToString("yy");
                // MM runs from 01 to 12, so subtracting 1 gives an array index from 0 to 11; month
                // 09 maps to index 8, "Sept".
                string monthshow = monthchar[Convert.ToInt32(strMonth) - 1];
                string showdatetime = strDay + "-" + monthshow + "-" + strYear;

                // The ratio is shown as 1:N with N = ceil(100 / VerticalDegree). For example, 0.8
                // gives 125 and "OK", while 1.5 gives ceil(66.7) = 67 and "NOT OK"; any N below
                // 100 fails.
                int verticalDegree = (int)Math.Ceiling(100f / myAppFile.Analysizeres.VerticalDegree);
                string verticalDegreestr = "OK";
                if (verticalDegree < 100)
                {
                    verticalDegreestr = "NOT OK";
                }

                // Fills the five columns in heading order: the global sequence number, the hole
                // number, the date, the ratio and the verdict. The sequence number is i + 1, so
                // numbering continues across pages.
                for (int j = 0; j < 5; j++)
                {
                    string str = "";
                    if (j == 0)
                    {
                        str = (i + 1).ToString();
                    }
                    else if (j == 1)
                    {
                        str = myAppFile.ProjectInfoParameter.Holenum;
                    }
                    else if (j == 2)
                    {
                        str = showdatetime;
                    }
                    else if (j == 3)
                    {
                        str = "1:" + verticalDegree.ToString();
                    }
                    else if (j == 4)
                    {
                        str = verticalDegreestr;
                    }

                    pageItem.InsertCellItem
                        (spans + nColIndex + j, NewDataCell(nRowIndex, nColIndex + j, 1, nColSpans, str, 1));
                }

                // Next row: five more cell positions.
                spans += 5;
                nRowIndex++;
            }
        }

        /// <summary>
        /// Adds diameter table pages when IsPrintGrid is set, one page set per channel pair:
        /// channels 0 and 1, then 2 and 3 when the file has them (capped at four).
        /// </summary>
        private void GeneraterGridPage()
        {
            if (null == _appFileTmp || !_appFileTmp.IsOpenFile) { return; }

            if (!App.PrintContentInfo.IsPrintGrid) { return; }

            int nChnnMaxNum = Math.Min(MaxGraphKinds - 1, _appFileTmp.ProfileCount);

            //每行带4个曲线：X X' Y Y'
            for (int i = 0; i < nChnnMaxNum; i += 2) //从0、2两个索引开始，每两张曲线图画一张
            {
                GenerateGridPage(i, 2);
            }
        }

        /// <summary>
        /// Paginates the table of point number, depth and diameter for two channels side by side,
        /// each channel taking three of six columns. The first page carries the header table, the
        /// channel titles, a heading row and, with IsPrintHeader, four statistics rows; later pages
        /// carry only the titles and headings. Example with range 0 to 99, _nParaRowsNum 3,
        /// statistics on, 40 rows per page and no expanded header rows: page one has 31 data rows,
        /// page two 38, and page three 33 rows holding 31 with 7 blank lines appended.
        /// </summary>
        private void GenerateGridPage(int nChnnNumStart, int nChnnsNum)
        {
            int MaxRows = App.PrintPageInfo.MaxTableRowsNum;
            string[] arr = { "X", "X'", "Y", "Y'" };
            int nxyNum = Math.Min(MaxGraphKinds - 1, _appFileTmp.ProfileCount);
            int curveDataCount = _nTailIndex + 1; //导出范围的结束索引（不含），与 nDataCounted 同为绝对索引
            // Header rows on the first page: the parameter table plus the title and heading rows,
            // plus four statistics rows when IsPrintHeader is set.
            int nDrawHeaderRowsNum = _nParaRowsNum + 2;
            if (App.PrintContentInfo.IsPrintHeader)
            {
                nDrawHeaderRowsNum += 4;
            }

            for (int nDataCounted = _nHeadIndex; nDataCounted < curveDataCount; )
            {
                // Rows still needed plus the header rows (first page) or the title and heading
                // rows (later pages), capped at the page maximum; nFreeRows is what remains for
                // data.
                int nNeedRows = curveDataCount - nDataCounted + (_nHeadIndex == nDataCounted ? nDrawHeaderRowsNum : 2);
                nNeedRows = Math.Min(nNeedRows, MaxRows);
                int nFreeRows = nNeedRows - (_nHeadIndex == nDataCounted ? nDrawHeaderRowsNum : 2);
                // Column count from the header layout, plus one for the tube picture. If it is not
                // divisible by 6 it is multiplied by 6, e.g. 7 becomes 42, so the half-width
                // titles and the sixth-width data cells divide evenly.
                int nTotalColumn = CAlgorithm.GetFactorial(PrintContentInfo.MaxTableHeaderColumnsNum) + (App.PrintContentInfo.IsPrintPilePic ? 1 : 0);
                if (nTotalColumn % 6 != 0) { nTotalColumn *= 6; }
                var pageItem = new ReportPageItem(nNeedRows, nTotalColumn, GetLengthUnit(), _reportCarrierType);

                int row = 0;
                // Only the first page holds the header table. Its cells come first, so the cell
                // count after FillParaTable is the base position for the cells below. Rows added
                // by multi-line header text are taken out of both the page's row total and the
                // rows left for data.
                if (nDataCounted == _nHeadIndex)
                {
                    FillParaTable(pageItem, nTotalColumn);
                    row = pageItem.CellCount(); //更新，作为基点
                    pageItem.ResetRowsPerPage(nNeedRows - _nExtandRowsNum); //重设每页拥有的行数
                    nFreeRows -= _nExtandRowsNum; //剔除表头中行数大于1造成的扩展行
                }

                // Covers the pair that starts at nChnnNumStart, stopping early when the file has
                // fewer channels.
                for (int nChnn = nChnnNumStart; nChnn < Math.Min(nxyNum, nChnnNumStart + nChnnsNum); nChnn++)
                {
                    int startW = row;
                    //行号从表头参数栏之后开始
                    int nRowIndex = _nHeadIndex == nDataCounted ? _nParaRowsNum : 0;
                    // The channel title spans half the width. The first channel's title is cell 0
                    // of its row and the second's is cell 1, so the title row holds two cells and
                    // startW advances by 2.
                    int nColSpans = 3 * nTotalColumn / 6;
                    int nColIndex = nChnn - nChnnNumStart == 0 ? 0 : 1;
                    //第一行只占用1个单元格
                    pageItem.InsertCellItem(startW + nColIndex, NewDataCell(nRowIndex, nColIndex, 1, nColSpans, arr[nChnn], 1));
                    // Data cells are one sixth of the width each; the second channel's columns
                    // start at offset 3 within a six-cell row.
                    nColSpans = nTotalColumn / 6;
                    nRowIndex++;
                    startW += 2;
                    nColIndex = nChnn - nChnnNumStart == 0 ? 0 : 3;

                    // Four statistics rows of six cells each (two channels × three) occupy 24
                    // positions.
                    if (App.PrintContentInfo.IsPrintHeader && _nHeadIndex == nDataCounted)
                    {
                        //最大值、最小值、平均值
                        FillStatisticalHeader(pageItem, nChnn, nRowIndex, nColIndex, nColSpans, startW);
                        nRowIndex += 4;
                        startW += 24;
                    }

                    //测点、深度、孔径三项
                    FillGridData(pageItem, nChnn, nRowIndex, nColIndex, nColSpans, nDataCounted, nFreeRows, startW);
                }

                // The next page starts after the data rows just placed; both channels share the
                // same range.
                nDataCounted += nFreeRows;
                // A short last page is padded with blank lines up to the page maximum.
                if (nNeedRows < MaxRows)
                {
                    pageItem.NeedAppendBlankLines = MaxRows - nNeedRows;
                }
                _pageItems.Add(pageItem);
            }
        }

        /// <summary>
        ///统计项 :深度与孔径的最大值、最小值、平均值
        /// </summary>
        private void FillStatisticalHeader(ReportPageItem pageItem, int nChnnIndex, int nRowIndex, int nColIndex, int nColSpans, int nCellPosStart)
        {
            // Writes four rows of three cells: a heading row, then the maximum, minimum and
            // average rows. Positions step by 6 per row, which leaves the other three cells of
            // each six for the paired channel.
            int cellPosStart = nCellPosStart;
            string[] arr = { "", "检测深度(m)", "实测孔(槽)径(m)" };
            for (int i = 0; i < 3; i++)
            {
                pageItem.InsertCellItem(cellPosStart + nColIndex + i, NewDataCell(nRowIndex, nColIndex + i, 1, nColSpans, arr[i], 0));
            }
            cellPosStart += 6;

            // May be null; the values then print as empty strings.
            ProfileDataCollections myProfileDatasTmp = _appFileTmp.GetProfileDataByIndex(nChnnIndex);

            nRowIndex++;
            string[] fmt33 = { "0.00", "0.000", "0.0" };
            string[] arr1 = { "最大值", "最小值", "平均值" };
            for (int j = 0; j < 3; j++)
            {
                pageItem.InsertCellItem(cellPosStart + nColIndex, NewDataCell(nRowIndex + j, nColIndex, 1, nColSpans, arr1[j], 0));

                for (int i = 0; i < 2; i++)
                {
                    string strVal = "";
                    switch (j)
                    {
                        case 0:
                            // The VoiceAD index (1 - i) × 2 + 1 picks 3 for the depth column (i =
                            // 0, format 0.00) and 1 for the diameter column (i = 1, format 0.000).
                            strVal = null == myProfileDatasTmp ? "" : myProfileDatasTmp.VoiceAD[(1 - i) * 2 + 1].MaxValue.ToString(fmt33[i]);
                            break;
                        case 1:
                            strVal = null == myProfileDatasTmp ? "" : myProfileDatasTmp.VoiceAD[(1 - i) * 2 + 1].MinValue.ToString(fmt33[i]);
                            break;
                        case 2:
                            strVal = null == myProfileDatasTmp ? "" : myProfileDatasTmp.VoiceAD[(1 - i) * 2 + 1].AvgValue.ToString(fmt33[i]);
                            break;
                        default:
                            strVal = "";
                            break;
                    }
                    pageItem.InsertCellItem(cellPosStart + nColIndex + i + 1, NewDataCell(nRowIndex + j, nColIndex + i + 1, 1, nColSpans, strVal, 0));
                }
                cellPosStart += 6;
            }
        }

        /// <summary>
        /// 测点、检测深度、实测孔径
        /// </summary>
        /// <param name="pageItem"></param>
        /// <param name="nChnnIndex"></param>
        /// <param name="nRowIndex"></param>
        /// <param name="nColIndex"></param>
        /// <param name="nColSpans"></param>
        /// <param name="nDataStart"></param>
        /// <param name="nDataCount"></param>
        /// <param name="nCellPosStart"></param>
        private void FillGridData(ReportPageItem pageItem, int nChnnIndex, int nRowIndex, int nColIndex, int nColSpans,
            int nDataStart, int nDataCount, int nCellPosStart)
        {
            // Writes one heading row, then one row per data index. Each row takes six cell
            // positions shared with the paired channel, at offset 0 or 3.
            int cellPosStart = nCellPosStart;
            string[] arr = { "测点", "检测深度(m)", "实测孔(槽)径(m)" };
            for (int i = 0; i < 3; i++)
            {
                pageItem.InsertCellItem(cellPosStart + nColIndex + i, NewDataCell(nRowIndex, nColIndex + i, 1, nColSpans, arr[i], 0));
            }
            nRowIndex++;
            cellPosStart += 6;

            ProfileDataCollections myProfileDatasTmp = _appFileTmp.GetProfileDataByIndex(nChnnIndex);
            // With no profile data the rows are still written, showing the point number and
            // leaving depth and diameter empty.
            List<HoleLineData> listHoleLine = null == myProfileDatasTmp ? null : myProfileDatasTmp.HoleLineLst;
            int nTabelShowTailSeq = App.PrintContentInfo.GroupRow;
            // Depths are shown relative to the first exported point. E.g. with _nHeadIndex 5 at
            // depth 2.30 and point 7 at 2.70, the row for index 7 prints point 2 and depth 0.40.
            float fDeepStart = null == listHoleLine ? 0 : listHoleLine[_nHeadIndex].DeepValue;
            int nDataCount1 = nDataStart + nDataCount;
            if (null != listHoleLine)
            {
                // Clips the range so the last page stops at the end of the list.
                nDataCount1 = Math.Min(nDataCount1, listHoleLine.Count);
            }
            for (int i = nDataStart; i < nDataCount1; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    string str = "";
                    if (0 == j)
                    {
                        str = (i - _nHeadIndex).ToString();
                    }
                    else if (1 == j)
                    {
                        str = null == listHoleLine ? "" : (listHoleLine[i].DeepValue - fDeepStart).ToString("0.00");
                    }
                    else
                    {
                        // HoleLineM is divided by 1000 and printed with three decimals under the
                        // metre heading.
                        str = null == listHoleLine ? "" : (listHoleLine[i].HoleLineM / 1000f).ToString("0.000");
                    }

                    pageItem.InsertCellItem
                        (cellPosStart + nColIndex + j, NewDataCell(nRowIndex, nColIndex + j, 1, nColSpans, str, 0));
                }
                cellPosStart += 6;
                nRowIndex++;
            }
        }

        #region 灰度网格图相关代码
        /// <summary>
        /// 生成灰度图分页
        /// </summary>
        private void GeneraterGrayGridPage()
        {
            // Adds gray-grid table pages when IsPrintGrayGrid is set, one page set per channel
            // pair, in the same way as GeneraterGridPage.
            if (null == _appFileTmp || !_appFileTmp.IsOpenFile)
            {
                return;
            }

            if (!App.PrintContentInfo.IsPrintGrayGrid)
            {
                return;
            }

            int nChnnMaxNum = Math.Min(MaxGraphKinds - 1, _appFileTmp.ProfileCount);

            //每行带4个曲线：X X' Y Y'
            for (int i = 0; i < nChnnMaxNum; i += 2) //从0、2两个索引开始，每两张曲线图画一张
            {
                GeneraterGrayGridPage(i, 2);
            }
        }

        /// <summary>
        /// 生成灰度网格分页
        /// </summary>
        /// <param name="nChnnNumStart"></param>
        /// <param name="nChnnsNum"></param>
        private void GeneraterGrayGridPage(int nChnnNumStart, int nChnnsNum)
        {
            // Paginates a table in which each channel of the pair has a gray image column spanning
            // all data rows beside three text columns: depth, speed and time. Each page has a
            // title row, a two-row heading, then the data rows; the first page also carries the
            // header table. Example with 100 points, _nParaRowsNum 3 and 40 rows per page: page
            // one has min(106, 40) = 40 rows with 34 data rows, page two min(66 + 3, 40) = 40 rows
            // with 37.
            int MaxRows = App.PrintPageInfo.MaxTableRowsNum;
            string[] arr = { "X", "X'", "Y", "Y'" };
            int nxyNum = Math.Min(MaxGraphKinds - 1, _appFileTmp.ProfileCount);
            int curveDataCount = _nTailIndex + 1; //导出范围的结束索引（不含），与 nDataCounted 同为绝对索引

            for (int nDataCounted = _nHeadIndex; nDataCounted < curveDataCount; )
            {
                int nNeedRows = curveDataCount - nDataCounted + 3 //这个是1行刻度，2行数据的固定意义
                    + (_nHeadIndex == nDataCounted ? _nParaRowsNum : 0);
                nNeedRows = Math.Min(nNeedRows, MaxRows);

                int nFreeRows = nNeedRows - 3 - (_nHeadIndex == nDataCounted ? _nParaRowsNum : 0); //这个是1行刻度，2行数据的固定意义
                int nTotalColumn = CAlgorithm.GetFactorial(PrintContentInfo.MaxTableHeaderColumnsNum) + (App.PrintContentInfo.IsPrintPilePic ? 1 : 0);
                // Doubles the column count so the image and text columns split evenly.
                nTotalColumn = (nTotalColumn << 1);
                var pageItem = new ReportPageItem(nNeedRows, nTotalColumn, GetLengthUnit(), _reportCarrierType);

                int row = 0;
                if (nDataCounted == _nHeadIndex)
                {
                    FillParaTable(pageItem, nTotalColumn);
                    row = pageItem.CellCount(); //更新，作为基点
                    nFreeRows -= _nExtandRowsNum; //剔除表头中行数大于1造成的扩展行
                    pageItem.ResetRowsPerPage(nNeedRows - _nExtandRowsNum);
                }

                // nCellSpan1 is the image column span and nCellSpan2 the rest of a half-page, e.g.
                // 14 columns give 7 - 3 = 4 and 3.
                int nCellSpan1 = nTotalColumn / 2 - nTotalColumn / 4;
                int nCellSpan2 = nTotalColumn / 2 - nCellSpan1;
                for (int nChnn = nChnnNumStart; nChnn < Math.Min(nxyNum, nChnnNumStart + nChnnsNum); nChnn++)
                {
                    int nCellStart1 = row;
                    //行号从表头参数栏之后开始
                    int nRowIndex = _nHeadIndex == nDataCounted ? _nParaRowsNum : 0;
                    // Title row: an empty cell over the image column, then the channel label over
                    // the text columns. That makes four cells for the pair, at offsets 0 to 1 or 2
                    // to 3.
                    int nColIndex1 = nChnn - nChnnNumStart == 0 ? 0 : 2;
                    pageItem.InsertCellItem(nCellStart1 + nColIndex1, NewDataCell(nRowIndex, nColIndex1, 1, nCellSpan1, "", 1));
                    pageItem.InsertCellItem(nCellStart1 + nColIndex1 + 1, NewDataCell(nRowIndex, nColIndex1 + 1, 1, nCellSpan2, arr[nChnn], 1));
                    nRowIndex++;

                    // Heading rows: a two-row empty cell above the image plus three two-row
                    // headings. That makes eight cells for the pair, so the next block starts 8
                    // positions later once nRowIndex moves past both rows.
                    nCellStart1 += 4;
                    nColIndex1 = nChnn - nChnnNumStart == 0 ? 0 : 4;
                    pageItem.InsertCellItem(nCellStart1 + nColIndex1, NewDataCell(nRowIndex, nColIndex1, 2, nCellSpan1, "", 1));
                    FillGrayGridTitle(pageItem, nRowIndex, nColIndex1 + 1, 1, nCellStart1);

                    nRowIndex += 2;
                    nCellStart1 += 8;
                    // The image cell at offset 0 or 4 spans all nFreeRows data rows; the data
                    // cells follow at offset 1 or 5 on the first data row.
                    InsertGrayGraphToPage(pageItem, nChnn, nRowIndex, nColIndex1, nCellSpan1, nDataCounted, nFreeRows, nCellStart1);

                    nColIndex1 = nChnn - nChnnNumStart == 0 ? 1 : 5; //数据列紧跟在灰度图之后
                    FillGrayGridData(pageItem, nChnn, nRowIndex, nColIndex1, 1, nDataCounted, nFreeRows, nCellStart1);
                }

                // Same advance and blank-line padding as the diameter table.
                nDataCounted += nFreeRows;
                if (nNeedRows < MaxRows)
                {
                    pageItem.NeedAppendBlankLines = MaxRows - nNeedRows;
                }
                _pageItems.Add(pageItem);
            }
        }

        private void FillGrayGridTitle(ReportPageItem pageItem, int nRowIndex, int nColIndex, int nColSpans, int nCellPosStart)
        {
            // Three headings, each two rows tall and one column wide, with line breaks inside the
            // text.
            int cellPosStart = nCellPosStart;
            string[] arr = { "深度\r\n(m)", "声速\r\n(km/s)", "声时\r\n(us)" };

            for (int i = 0; i < 3; i++)
            {
                pageItem.InsertCellItem(cellPosStart + nColIndex + i, NewDataCell(nRowIndex, nColIndex + i, 2, nColSpans, arr[i], 0));
            }
        }

        private void FillGrayGridData(ReportPageItem pageItem, int nChnnIndex, int nRowIndex, int nColIndex, int nColSpans,
            int nDataStart, int nDataCount, int nCellPosStart)
        {
            // The logical column stays at super_nColIndex, while nColIndex only tracks cell
            // positions. The first data row holds eight cells for the pair, because both image
            // cells start there; later rows hold six. The step is therefore 8 and then 6, and the
            // offsets shift from 1 and 5 to 0 and 3 after the first row.
            int super_nColIndex = nColIndex;
            int cellPosStart = nCellPosStart;

            ProfileDataCollections myProfileDatasTmp = _appFileTmp.GetProfileDataByIndex(nChnnIndex);
            List<HoleLineData> listHoleLine = null == myProfileDatasTmp ? null : myProfileDatasTmp.HoleLineLst;
            int nTabelShowTailSeq = App.PrintContentInfo.GroupRow;
            float fDeepStart = null == listHoleLine ? 0 : listHoleLine[_nHeadIndex].DeepValue;
            int nDataCount1 = nDataStart + nDataCount;
            if (null != listHoleLine)
            {
                nDataCount1 = Math.Min(nDataCount1, listHoleLine.Count);
            }
            for (int i = nDataStart; i < nDataCount1; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    string str = "";
                    if (0 == j)
                    {
                        // Depth relative to the first exported point, speed with three decimals,
                        // time with one.
                        str = null == listHoleLine ? "" : (listHoleLine[i].DeepValue - fDeepStart).ToString("0.00");
                    }
                    else if (1 == j)
                    {
                        str = null == listHoleLine ? "" : listHoleLine[i].MudVoiceSpeed.ToString("0.000");
                    }
                    else
                    {
                        str = null == listHoleLine ? "" : listHoleLine[i].HolelineT.ToString("0.0");
                    }

                    pageItem.InsertCellItem(cellPosStart + nColIndex + j, NewDataCell(nRowIndex, super_nColIndex + j, 1, nColSpans, str, 0));
                }

                cellPosStart += 0 == i - nDataStart ? 8 : 6;
                if (i == nDataStart)
                {
                    nColIndex = 1 == nColIndex ? 0 : 3;
                }
                nRowIndex++;
            }
        }

        /// <summary>
        /// 灰度图
        /// </summary>
        /// <param name="nChnnIndex"></param>
        /// <param name="nDataStart"></param>
        /// <param name="nDataCount"></param>
        /// <param name="picW"></param>
        /// <param name="picH"></param>
        private string GreneraterGrayGridGraph(int nChnnIndex, int nDataStart, int nDataCount, int picW, int picH)
        {
            // Draws a gray image for one channel and data range at the given size and saves it as
            // a JPG named with the hole number. Returns the path, or an empty string when nothing
            // was drawn. The channel's profile data is required, since GrayStartT is read from it.
            ProfileDataCollections myProfileDatasTmp = _appFileTmp.GetProfileDataByIndex(nChnnIndex);
            int nTMaxLength = _appFileTmp.GetMaxDelayTimeLength(nChnnIndex);
            //该步执行结束后，得到的位图是Freeze状态，已经被stretch过了，WritePixels不可用，此处生成完就存储到文件，然后置空了
            WriteableBitmap grayWriteableBitmap = DrawImage.DrawGray(_appFileTmp, nChnnIndex, nDataStart, nDataCount,
                myProfileDatasTmp.GrayStartT, picW, picW, picH, false, nTMaxLength, 96);
            if (null == grayWriteableBitmap)
            {
                return "";
            }

            // Kind 4 selects the GridGrayGraph name in NewGraphPath.
            string strImagePath = NewGraphPath(_appFileTmp.ProjectInfoParameter.Holenum, 4);
            DrawImage.GenerateImage(grayWriteableBitmap, strImagePath, ImageFormat.JPG);

            return strImagePath;
        }

        private void InsertGrayGraphToPage(ReportPageItem pageItem, int nChnnIndex, int nRowIndex, int nColIndex, int nColSpan,
                                        int nDataStart, int nDataCount, int nCellPosStart)
        {
            // Sizes the picture to its cell: the width comes from the column span less 2, the
            // height from the rows it spans. Word pages measure in points, so both are converted
            // to pixels; the UI carrier is scaled instead.
            int graphW = 0, graphH = 0;
            //为了能切割，这里只能是列宽-2，不然这面灰度图超过表格，从表格开始页面切割，装不下这一行，就会导致从整个一行开始切割
            graphW = (int)pageItem.GetColumnWidth(0, nColSpan) - 2;
            graphH = (int)pageItem.GetRowHeight(nRowIndex, nDataCount);
            if (ReportPageItem.eLengthUnit.Point == pageItem.LengthUnit)
            {
                graphW = (int)PrintPageInfo.PointsToPixels(graphW);
                graphH = (int)PrintPageInfo.PointsToPixels(graphH);
            }
            else if (_reportCarrierType == ReportCarrierTypes.ToConfirmUI)
            {
                graphW = (int)MyHelper.ScaleUIPixel(graphW);
                graphH = (int)MyHelper.ScaleUIPixel(graphH);
            }

            //取出来的文件名是已经绝对路径了，放心使用
            string imageFile = GreneraterGrayGridGraph(nChnnIndex, nDataStart, nDataCount, graphW, graphH);
            // No cell is inserted when drawing failed, which leaves that area empty.
            if (!string.IsNullOrEmpty(imageFile))
            {
                pageItem.InsertCellItem(nCellPosStart + nColIndex, new ParameterTableCellItem()
                {
                    RowIndex = nRowIndex,
                    RowSpans = nDataCount,
                    ColumnIndex = nColIndex,
                    ColumnSpans = nColSpan,
                    CellContent = imageFile,
                    ContentType = ParameterTableCellItem.IXREMEXCellContentType.Image
                });
            }
        }
        #endregion

        /// <summary>
        /// 创建数据单元格
        /// </summary>
        /// <param name="nRow">行索引</param>
        /// <param name="nCol">列索引</param>
        /// <param name="nRowSpans">行合并个数</param>
        /// <param name="nColSpans">列合并个数</param>
        /// <param name="strValue">内容</param>
        /// <returns></returns>
        private ParameterTableCellItem NewDataCell(int nRow, int nCol, int nRowSpans, int nColSpans, string strValue, int nCellStyle = 0)
        {
            // Text cell. Callers pass style 1 for titles and for the verticality table and leave 0
            // for the other cells.
            return new ParameterTableCellItem()
            {
                RowIndex = nRow,
                ColumnIndex = nCol,
                RowSpans = nRowSpans,
                ColumnSpans = nColSpans,
                CellContent = strValue,
                ContentType = ParameterTableCellItem.IXREMEXCellContentType.Text,
                CellStyleIndex = nCellStyle,
            };
        }

        private ReportPageItem.eLengthUnit GetLengthUnit()
        {
            // Word export works in points and every other carrier in pixels; InsertGrayGraphToPage
            // and FillParaTable convert page measures to pixels when this is Point.
            return (_reportCarrierType == ReportCarrierTypes.ExportToWord) ?
                ReportPageItem.eLengthUnit.Point : ReportPageItem.eLengthUnit.Pixel;
        }

        /// <summary>
        /// 生成单个文件的灰度图分页
        /// </summary>
        /// <param name="myAppFile"></param>
        /// <param name="bIsLastPage"></param>
        private void GeneraterGrayPage(myAppFile myAppFile, bool bIsLastPage)
        {
            // Builds the gray picture pages of one file in list mode. Channels per page are 4 only
            // when ProfilePerPageIndex is 1 and PrintProfileCount is not 2, otherwise 2. Visible
            // profiles count as 4 when there are more than two, else 2, and their quotient (at
            // least 1) is the page count; e.g. three visible with 2 per page give two pages,
            // channels 0–1 then 2–3. Drawing starts at channel 2 only when profile 2 is the first
            // shown and at most two are visible.
            if (null == myAppFile) { return; }

            int nChnnStart = ShowStartChnnIndex(myAppFile);
            if (-1 == nChnnStart)
            {
                return;
            }

            int nChannelNumPerPage = App.PrintContentInfo.PrintProfileCount;
            if (App.PrintContentInfo.ProfilePerPageIndex == 1)
            {
                nChannelNumPerPage = (2 == nChannelNumPerPage) ? 2 : 4;
            }
            else
            {
                nChannelNumPerPage = 2;
            }
            // VisibleProfilesCount reads _appFileTmp, which AppendFileList sets to this same file
            // beforehand.
            int nVisibilityProfilesNum = VisibleProfilesCount();
            nVisibilityProfilesNum = nVisibilityProfilesNum > 2 ? 4 : 2;
            int nPagesPerGraph = nVisibilityProfilesNum / nChannelNumPerPage;
            if (0 == nPagesPerGraph)
            {
                nPagesPerGraph = 1;
            }
            nChnnStart = (2 == nChnnStart && 2 == nVisibilityProfilesNum) ? 2 : 0;

            for (int j = 0; j < nPagesPerGraph; ++j)
            {
                int nChnnIdx = (j == 0) ? nChnnStart : 2;
                int nChnnNum = nChannelNumPerPage;
                NewGraphPageItemForGray(myAppFile, nChnnIdx, nChnnNum, bIsLastPage);
            }
        }

        /// <summary>
        /// 主要是准备 行列分组规则，填充数据
        /// </summary>
        private void GeneraterGraphPage()
        {
            // Decides how many pages each graph kind needs and builds them through
            // NewGraphPageItem, in kind order 0 to 4. Nothing is added when the file is closed or
            // when none of the first four profiles is shown.
            if (null == _appFileTmp || !_appFileTmp.IsOpenFile)
            {
                return;
            }

            int nChnnStart = ShowStartChnnIndex(_appFileTmp);
            if (-1 == nChnnStart)
            {
                return;
            }

            int nChannelNumPerPage = App.PrintContentInfo.PrintProfileCount;
            if (App.PrintContentInfo.ProfilePerPageIndex == 1)
            {
                nChannelNumPerPage = (2 == nChannelNumPerPage) ? 2 : 4;
            }
            else
            {
                nChannelNumPerPage = 2;
            }
            int nVisibilityProfilesNum = VisibleProfilesCount();
            nVisibilityProfilesNum = nVisibilityProfilesNum > 2 ? 4 : 2;
            int nPagesPerGraph = nVisibilityProfilesNum / nChannelNumPerPage;
            if (nPagesPerGraph == 0)
            {
                nPagesPerGraph = 1;
            }
            int[] arrPagesNeedGraph = new int[MaxGraphKinds];
            AssignPagesNumPerGraph(nVisibilityProfilesNum, nPagesPerGraph, arrPagesNeedGraph, MaxGraphKinds - 1);
            nChnnStart = (2 == nChnnStart && 2 == nVisibilityProfilesNum) ? 2 : 0;

            for (int i = 0; i < MaxGraphKinds; ++i)
            {
                if (0 == arrPagesNeedGraph[i])
                {
                    continue;
                }

                for (int j = 0; j < arrPagesNeedGraph[i]; ++j)
                {
                    // The first page of kinds 1 and 2 starts at channel 0, other kinds at the
                    // first shown channel, and later pages start at channel 2. For kind 1, a start
                    // of 2 is what DrawStatisticsGraph reads as the diameter page. Kind 2 draws
                    // two channels per page whatever the per-page setting.
                    int nChnnIdx = (j == 0) ? ((1 == i || 2 == i) ? 0 : nChnnStart) : 2;
                    int nChnnNum = (2 == i) ? 2 : nChannelNumPerPage;
                    NewGraphPageItem(i, nChnnIdx, nChnnNum);
                }
            }
        }

        private void AssignPagesNumPerGraph(int nVisibilityProfilesNum, int nPagesPerGraph, int[] arrPages, int nArrLen = MaxGraphKinds - 1)
        {
            // Pages per kind. Curve, wave train and gray follow nPagesPerGraph. The wave-curve
            // kind needs 2 pages when more than two profiles are visible, else 1. The
            // offset/diameter kind needs 2 when both are printed with ProfilePerPageIndex 0, else
            // 1 if either is printed. A kind switched off gets 0.
            arrPages[0] = App.PrintContentInfo.IsPrintCurve ? nPagesPerGraph : 0;
            arrPages[2] = App.PrintContentInfo.IsPrintWaveCurveGraph ? (nVisibilityProfilesNum > 2 ? 2 : 1) : 0;
            arrPages[3] = App.PrintContentInfo.IsPrintWave ? nPagesPerGraph : 0;
            arrPages[4] = App.PrintContentInfo.IsPrintGray ? nPagesPerGraph : 0;
            if (App.PrintContentInfo.IsPrintEccentrity && App.PrintContentInfo.IsPrintDiameter)
            {
                arrPages[1] = (App.PrintContentInfo.ProfilePerPageIndex == 0) ? 2 : 1;
            }
            else
            {
                arrPages[1] = (App.PrintContentInfo.IsPrintEccentrity || App.PrintContentInfo.IsPrintDiameter) ? 1 : 0;
            }
        }
        private int ShowStartChnnIndex(myAppFile appFileTmp)
        {
            // Index of the first shown profile among at most four, or -1 when none is shown.
            for (int i = 0, count = Math.Min(MaxGraphKinds - 1, appFileTmp.ProfileCount); i < count; i++)
            {
                if (appFileTmp.ExperimentData.ProfileDataLst[i].Show)
                {
                    return i;
                }
            }
            return -1;
        }
        private int VisibleProfilesCount()
        {
            // Counts the shown profiles among the first four of _appFileTmp.
            int cnt = 0;
            for (int i = 0, count = Math.Min(MaxGraphKinds - 1, _appFileTmp.ProfileCount); i < count; i++)
            {
                if (_appFileTmp.ExperimentData.ProfileDataLst[i].Show)
                {
                    cnt++;
                }
            }
            return cnt;
        }

        /// <summary>
        /// 生成分页结果
        /// </summary>
        /// <param name="nGraphType">输入：生成图片的类型，0-曲线图；1-偏移距与孔径图；2-波形曲线图；3-波列图；4-灰度图</param>
        /// <param name="nChnnNumStart">曲线项 输入：当前从哪个标尺开始，想要生成图的位置</param>
        /// <param name="nChnnsNum">输入：需要生成图的数量</param>
        private void NewGraphPageItem(int nGraphType, int nChnnNumStart, int nChnnsNum)
        {
            // Out-of-range kinds add nothing.
            if (0 > nGraphType || MaxGraphKinds <= nGraphType)
            {
                return;
            }

            // Width per channel after the left ruler, e.g. (554 - 60) / 2 = 247.
            int picW = (_graphWidth - _leftRulerWidth) / nChnnsNum;

            // Curve pages reserve room for the statistics table under the picture, and every kind
            // loses the top ruler height.
            int picH = nGraphType == 0 ? _graphHeight - _nCountTableHeight : _graphHeight;
            picH -= _topRulerHeight;
            int picHTmp = _graphHeight;
            int nAllDataCount = _nTailIndex - _nHeadIndex + 1;
            // Kinds 0 and 1 fit the whole range into one picture and so get one page. Other kinds
            // ask CalcUnitCount how many points fit in picH, which may also change picW, and split
            // the range over several pages.
            int nDataCount = 2 > nGraphType ? nAllDataCount : DrawImage.CalcUnitCount(_appFileTmp, nAllDataCount, picH, ref picW);
            if (0 == nDataCount)
            {
                return;
            }
            //每页去除 1 行刻度 后 还剩下 余行 供输出曲线使用
            int nTotalNum = _nParaRowsNum + 1 + (0 == nGraphType ? 4 : 0);
            // The page has _nParaRowsNum header rows, one picture row and, on curve pages, four
            // more rows for FillCountTableInPageEnd. Curve pages also multiply the column count by
            // 8.
            int nTotalColumn = CAlgorithm.GetFactorial(PrintContentInfo.MaxTableHeaderColumnsNum) + (App.PrintContentInfo.IsPrintPilePic ? 1 : 0);
            if (0 == nGraphType)
            {
                nTotalColumn *= 8; //与曲线刻度(8列展现)对齐
            }
            int nStartIndex = _nHeadIndex;

            while (nStartIndex < nAllDataCount + _nHeadIndex)
            {
                var pageItem = new ReportPageItem(nTotalNum, nTotalColumn, GetLengthUnit(), _reportCarrierType);

                //每一页都会有一个工程表，生成工程表
                FillParaTable(pageItem, nTotalColumn);
                // The first FillParaTable call of a report may shrink _graphHeight through
                // AdjustParaTableRowsNum. When that happened after picH was computed, picH and the
                // points per page are recomputed so the picture fits the reduced area.
                if (nStartIndex == _nHeadIndex && picHTmp != _graphHeight)
                {
                    picH = nGraphType == 0 ? _graphHeight - _nCountTableHeight : _graphHeight;
                    picH -= _topRulerHeight;
                    nDataCount = 2 > nGraphType ? nAllDataCount : DrawImage.CalcUnitCount(_appFileTmp, nAllDataCount, picH, ref picW);
                    if (0 == nDataCount)
                    {
                        return;
                    }
                    picHTmp = _graphHeight;
                }
                // The end index is inclusive. A failed drawing stops this kind's pagination
                // without adding the page.
                string file = DrawGraph(nGraphType, nChnnNumStart, nChnnsNum, nStartIndex, nStartIndex + nDataCount - 1, picW, picH);
                if (string.IsNullOrEmpty(file))
                {
                    return;
                }

                // The picture row is as tall as the picture plus its top ruler; for the UI carrier
                // the value is converted with PixelIndependentdevice.
                int rowHeighth = picH + _topRulerHeight;
                rowHeighth = _reportCarrierType == ReportCarrierTypes.ToConfirmUI ?
                        (int)MyHelper.PixelIndependentdevice(rowHeighth) : rowHeighth;
                pageItem.SetRowHeight(_nParaRowsNum, rowHeighth);
                // The image cell spans the full width, on the row just after the header table.
                pageItem.AppendCellItem(new ParameterTableCellItem()
                {
                    RowIndex = _nParaRowsNum,
                    ColumnIndex = 0,
                    ColumnSpans = nTotalColumn,
                    CellContent = file,
                    ContentType = ParameterTableCellItem.IXREMEXCellContentType.Image
                });

                //画统计表
                if (0 == nGraphType)
                {
                    FillCountTableInPageEnd(pageItem, nTotalColumn);
                }

                _pageItems.Add(pageItem);

                nStartIndex += nDataCount;
            }
        }

        private void NewGraphPageItemForGray(myAppFile myAppFile, int nChnnNumStart, int nChnnsNum, bool isLastPage)
        {
            // List-mode variant of NewGraphPageItem. It always adds the statistics table and
            // multiplies the columns by 8, and it draws the whole export range in one picture, so
            // the loop runs once.
            int picW = (_graphWidth - _leftRulerWidth) / nChnnsNum;

            int picH = _graphHeight - _nCountTableHeight;
            picH -= _topRulerHeight;
            int picHTmp = _graphHeight;
            int nAllDataCount = _nTailIndex - _nHeadIndex + 1;
            int nDataCount = nAllDataCount;
            if (0 == nDataCount)
            {
                return;
            }
            //每页去除 1 行刻度 后 还剩下 余行 供输出曲线使用
            int nTotalNum = _nParaRowsNum + 1 + 4;
            int nTotalColumn = CAlgorithm.GetFactorial(PrintContentInfo.MaxTableHeaderColumnsNum) + (App.PrintContentInfo.IsPrintPilePic ? 1 : 0);
            nTotalColumn *= 8; //与曲线刻度(8列展现)对齐
            int nStartIndex = _nHeadIndex;
            while (nStartIndex < nAllDataCount + _nHeadIndex)
            {
                var pageItem = new ReportPageItem(nTotalNum, nTotalColumn, GetLengthUnit(), _reportCarrierType);

                //每一页都会有一个工程表，生成工程表
                FillParaTable(pageItem, nTotalColumn);
                // On the last file the picture area is lowered by 20. The reduction is stored in
                // _graphHeight, and the picHTmp test below recomputes picH from it.
                if (isLastPage) { _graphHeight -= 20; }
                if (nStartIndex == _nHeadIndex && picHTmp != _graphHeight)
                {
                    picH = _graphHeight - _nCountTableHeight;
                    picH -= _topRulerHeight;
                    nDataCount = nAllDataCount;
                    if (0 == nDataCount)
                    {
                        return;
                    }
                    picHTmp = _graphHeight;
                }
                // DrawColorGraph draws from the file passed in.
                string file = DrawColorGraph(myAppFile, nChnnNumStart, nChnnsNum, nStartIndex, nStartIndex + nDataCount - 1, picW, picH);

                if (string.IsNullOrEmpty(file))
                {
                    return;
                }

                int rowHeighth = picH + _topRulerHeight;
                rowHeighth = _reportCarrierType == ReportCarrierTypes.ToConfirmUI ?
                        (int)MyHelper.PixelIndependentdevice(rowHeighth) : rowHeighth;
                pageItem.SetRowHeight(_nParaRowsNum, rowHeighth);
                pageItem.AppendCellItem(new ParameterTableCellItem()
                {
                    RowIndex = _nParaRowsNum,
                    ColumnIndex = 0,
                    ColumnSpans = nTotalColumn,
                    CellContent = file,
                    ContentType = ParameterTableCellItem.IXREMEXCellContentType.Image
                });

                //画统计表
                FillCountTableInPageEnd(pageItem, nTotalColumn);

                _pageItems.Add(pageItem);

                nStartIndex += nDataCount;
            }
        }

        /// <summary>
        /// 管线
        /// </summary>
        /// <param name="nColSpans"></param>
        /// <returns></returns>
        private ParameterTableCellItem TubeWiringBitmapCellItem(int nColSpans)
        {
            // Image cell for the latest tube diagram, placed in row 0 and spanning all header
            // rows. Its column follows row 0's items: item count × item width.
            return new ParameterTableCellItem()
            {
                RowIndex = 0,
                RowSpans = _nParaRowsNum,
                ColumnIndex = App.PrintContentInfo.GetColumsNumInRow(0) * nColSpans,
                ColumnSpans = nColSpans,
                CellContent = TubeWiringBitmapPath(),
                ContentType = ParameterTableCellItem.IXREMEXCellContentType.Image
            };
        }

        /// <summary>
        /// 画图
        /// </summary>
        /// <param name="nGraphType"></param>
        /// <param name="nChnnNumStart"></param>
        /// <param name="nChnnsNum"></param>
        /// <param name="nStartIndex"></param>
        /// <param name="nEndIndex"></param>
        /// <param name="picW"></param>
        /// <param name="picH"></param>
        private string DrawGraph(int nGraphType, int nChnnNumStart, int nChnnsNum, int nStartIndex, int nEndIndex, int picW, int picH)
        {
            // Kind 1 draws offset/diameter, kind 2 the wave-curve graph, and kinds 0, 3 and 4 go
            // to DrawSingleGraph. The picture is saved under a name chosen by kind, and the path
            // is returned only if the file exists afterwards.
            WriteableBitmap bitmap = null;
            if (1 == nGraphType)
            {
                bitmap = DrawStatisticsGraph(nChnnNumStart, nChnnsNum, nStartIndex, nEndIndex, picW, picH);
            }
            else if (2 == nGraphType)
            {
                bitmap = DrawWaveCurveGraph(nChnnNumStart, nChnnsNum, nStartIndex, nEndIndex, picW, picH);
            }
            else
            {
                bitmap = DrawSingleGraph(nGraphType, nChnnNumStart, nChnnsNum, nStartIndex, nEndIndex, picW, picH);
            }

            if (null == bitmap)
            {
                return "";
            }

            //取出来的文件名是已经绝对路径了，放心使用
            string strImagePath = NewGraphPath(_appFileTmp.ProjectInfoParameter.Holenum, nGraphType);
            DrawImage.GenerateImage(bitmap, strImagePath, ImageFormat.JPG);

            return File.Exists(strImagePath) ? strImagePath : "";
        }

        private string DrawColorGraph(myAppFile appFileTmp, int nChnnNumStart, int nChnnsNum, int nStartIndex, int nEndIndex, int picW, int picH)
        {
            // Saves under kind 5's name in NewGraphPath; the hole number comes from _appFileTmp.
            WriteableBitmap bitmap = null;

            bitmap = DrawSingleGraph(appFileTmp, nChnnNumStart, nChnnsNum, nStartIndex, nEndIndex, picW, picH);

            if (null == bitmap)
            {
                return "";
            }

            //取出来的文件名是已经绝对路径了，放心使用
            string strImagePath = NewGraphPath(_appFileTmp.ProjectInfoParameter.Holenum, 5);
            DrawImage.GenerateImage(bitmap, strImagePath, ImageFormat.JPG);

            return File.Exists(strImagePath) ? strImagePath : "";
        }

        private WriteableBitmap DrawSingleGraph(myAppFile appFileTmp, int nChnnNumStart, int nChnnsNum, int nStartIndex, int nEndIndex, int picW, int picH)
        {
            // Fixed kind 5: the gray-picture branch of the other DrawSingleGraph, drawing from the
            // file passed in. maxRadiu therefore comes from the file's real-time radius, and the
            // choice of left ruler depends only on IsFixGridHeight.
            int nGraphType = 5;
            WriteableBitmap[] arrWriteableBitmaps = new WriteableBitmap[MaxGraphKinds - 1];
            WriteableBitmap leftRuler = null, fillRuler = null;
            WriteableBitmap[] arrfullWriteableBitmaps = new WriteableBitmap[MaxGraphKinds - 1];
            WriteableBitmap topRuler = null;
            double maxRadiu = nGraphType == 0 ? App.DisplaySetting.MaxRadiu : appFileTmp.GetRealTimeMaxRadius();
            //根据标尺刻度参数 算出来总高度
            double verticalDistance = appFileTmp.Experimentpara.Distance / 1000.0d;
            //画左侧标尺
            leftRuler = (App.PrintContentInfo.IsFixGridHeight && 3 != nGraphType) ?
                DrawImage.DrawLeftRuler2(nStartIndex - _nHeadIndex, nEndIndex - nStartIndex + 1, verticalDistance, _leftRulerWidth, picH, 96, 96)
                : DrawImage.DrawLeftRuler(nStartIndex - _nHeadIndex, nEndIndex - nStartIndex + 1, verticalDistance, _leftRulerWidth, picH, 96, 96);

            bool[] arrWhetherShow = new bool[MaxGraphKinds - 1];
            // Resolution of the channel bitmaps: scaled for print preview, 96 otherwise; the
            // rulers and the merged picture use 96.
            int me = _reportCarrierType == ReportCarrierTypes.PrintPreview ? (int)MyHelper.ScaleUIPixel(96) : 96;
            int te = _reportCarrierType == ReportCarrierTypes.PrintPreview ? (int)MyHelper.ScaleUIPixel(96) : 96;
            int nChnnMaxIndex = Math.Min(MaxGraphKinds - 1, appFileTmp.ProfileCount);

            for (int i = 0; i < nChnnMaxIndex; i++)
            {
                arrWhetherShow[i] = appFileTmp.ExperimentData.ProfileDataLst[i].Show;
            }

            int index = 0;
            // Width of the image inside picW, from kind 5, picW and the display radius; any
            // remainder becomes padding.
            float real_with = DrawImage.GetRealWidth(nGraphType, picW, App.DisplaySetting.MaxRadiu);

            // Up to nChnnsNum channels from nChnnNumStart. A hidden channel still gets a blank
            // bitmap of width picW so later channels keep their positions.
            for (int i = nChnnNumStart; i < nChnnMaxIndex && index < nChnnsNum; i++, index++)
            {
                if (!arrWhetherShow[i])
                {
                    if (4 == nGraphType)
                    {
                        arrWriteableBitmaps[index] = DrawImage.CreateWriteableBitmap((int)real_with, picH, me, te);
                    }
                    else
                    {
                        arrWriteableBitmaps[index] = DrawImage.CreateWriteableBitmap(picW, picH, me, te);
                    }
                }
                else
                {
                    // Padding goes on the left of even slots and on the right of odd slots (see
                    // MergeGraph's argument order), so the two images of a pair meet in the
                    // middle.
                    bool nIsEvenChnn = true;
                    if (index % 2 == 1)
                    {
                        nIsEvenChnn = false;
                    }
                    arrWriteableBitmaps[index] = DrawImage.DrawGrayPic(appFileTmp, appFileTmp.ShiftStep, i, nStartIndex,
                        nEndIndex - nStartIndex + 1, picW, (int)real_with, picH, me, te, true);

                    // The padding width is what picW leaves beside the image.
                    int fillLength = picW - (int)real_with;
                    if (fillLength > 0)
                    {
                        fillRuler = DrawImage.CreateWriteableBitmap(fillLength, picH, me, te);
                        fillRuler = DrawImage.DrawFillPic(fillLength, picH, nIsEvenChnn, me, te);
                        arrWriteableBitmaps[index] = MergeGraph(fillRuler, arrWriteableBitmaps[index], nIsEvenChnn);
                    }
                }
            }

            // If no channel was processed there is no picture, and the caller returns an empty
            // path.
            if (0 == index)
            {
                leftRuler = null; topRuler = null;
                return null;
            }
            //画顶部的数值和长度标尺
            topRuler = DrawImage.DrawTopRuler(appFileTmp, maxRadiu, nChnnNumStart, nChnnsNum, arrWhetherShow, picW, real_with, _topRulerHeight, 0 == nGraphType, 96, 96);

            var bitmap = MergeAllGraph(topRuler, leftRuler, arrWriteableBitmaps, MaxGraphKinds - 1);

            leftRuler = null; topRuler = null;
            for (int i = 0; i < MaxGraphKinds - 1; i++)
            {
                arrWriteableBitmaps[i] = null;
            }

            return bitmap;
        }
        /// <summary>
        /// Appends the project header table to a page: rows of enabled items from PrintContentInfo,
        /// each item one "name: value" text cell. Rows with no enabled item are skipped, so the
        /// table stays compact. A row's height grows to the measured line count of its longest
        /// text, and the extra rows are reported to AdjustParaTableRowsNum. With IsPrintPilePic an
        /// extra column holds the tube diagram, drawn on the first call and reused afterwards.
        /// </summary>
        private void FillParaTable(ReportPageItem pageItem, int nColsNum)
        {
            //一行可以有多少组 信息列
            int nReportItemColumns = CAlgorithm.GetFactorial(PrintContentInfo.MaxTableHeaderColumnsNum);
            int nTotalReportItemColumns = nReportItemColumns + (App.PrintContentInfo.IsPrintPilePic ? 1 : 0);
            // Width in table columns of one item slot, e.g. 6 slots and 48 columns give 8.
            int nReportItemNoColWidth = nColsNum / nTotalReportItemColumns;
            int nRowsNumExtand = 0;
            //行循环 ：一共可以有多少 行
            for (int row = 0, rowCnt = 0; row < PrintContentInfo.MaxTableHeaderRowsNum; row++)
            {
                //当前行启用的参数个数
                int nRowsPerLine = App.PrintContentInfo.GetColumsNumInRow(row);
                if (0 == nRowsPerLine)
                {
                    continue;
                }

                int nNumRowsSpan = 0;
                // The last printed row takes the remaining _nHeaderRowsNum - rowCnt rows and other
                // rows take one; the measured line count can only enlarge this.
                if (_nParaRowsNum - 1 == rowCnt)
                {
                    nNumRowsSpan = _nHeaderRowsNum - rowCnt;
                }
                else
                {
                    nNumRowsSpan = 1;
                }
                //一个单元格  包括参数名 与 参数值
                int nColSpans = ((nReportItemColumns / nRowsPerLine) * nReportItemNoColWidth);
                int nColIndex = 0;
                int nEnableParaIndex = 0;
                for (int i = 0; i < PrintContentInfo.MaxTableHeaderColumnsNum; i++)
                {
                    int nIndexTmp = row * PrintContentInfo.MaxTableHeaderColumnsNum + i;
                    if (App.PrintContentInfo.IsEnabledInHeaderList(nIndexTmp))
                    {
                        // Text width for measuring: Word widths are in points and are converted
                        // after a 2-point margin; other carriers subtract 2.65 directly.
                        double fColWidth = pageItem.GetColumnWidth(nColIndex, nColSpans);
                        if (_reportCarrierType == ReportCarrierTypes.ExportToWord)
                        {
                            fColWidth = PrintPageInfo.PointsToPixels(fColWidth - 2.0d);
                        }
                        else
                        {
                            fColWidth -= 2.65d;
                        }
                        string strTableCell = GetTableHeaderCellText(nIndexTmp);
                        int nLineCount = ShareElement.MeasureLineCount(strTableCell, (float)PrintPageInfo.PointsToPixels(App.PrintPageInfo.TableFontSize), App.PrintPageInfo.NormalFontName,
                           fColWidth);
                        if (nLineCount > nNumRowsSpan)
                        {
                            nNumRowsSpan = nLineCount;
                        }

                        // The cell's column is the enabled-item index, not the grid column, and
                        // rowCnt is the compacted row number.
                        pageItem.AppendCellItem(NewDataCell(rowCnt, nEnableParaIndex, 1, nColSpans, strTableCell, 0));

                        nColIndex += nColSpans;
                        nEnableParaIndex++;
                    }
                }
                // Multi-line rows add their extra lines to nRowsNumExtand.
                if (1 < nNumRowsSpan)
                {
                    pageItem.AdjustRowHeight(rowCnt, nNumRowsSpan);
                    nRowsNumExtand += nNumRowsSpan - 1;
                }

                // Later pages reuse the diagram already drawn, appending its cell after row 0's
                // items.
                if (0 == rowCnt && _bHasDrawTube)
                {
                    pageItem.AppendCellItem(TubeWiringBitmapCellItem(nReportItemNoColWidth));
                }
                rowCnt++;
            }
            // Runs on every call but acts once per report; see AdjustParaTableRowsNum.
            AdjustParaTableRowsNum(nRowsNumExtand); //调整表格区域高度

            // First call with the tube picture enabled: draw the diagram at the size of its column
            // and the header rows, then insert its cell just after row 0's items.
            if (App.PrintContentInfo.IsPrintPilePic && !_bHasDrawTube)
            {
                //列宽
                int nTubeWidth = (int)pageItem.GetColumnWidth(nReportItemColumns * nReportItemNoColWidth, nReportItemNoColWidth);
                int nTubeHeight = (int)pageItem.GetRowHeight(0, _nParaRowsNum);
                DrawTubeWiringBitmap(nTubeWidth, nTubeHeight);
                pageItem.InsertCellItem(App.PrintContentInfo.GetColumsNumInRow(0),
                    TubeWiringBitmapCellItem(nReportItemNoColWidth));
            }
        }
        /// <summary>
        /// 固定网格 需要调整表高度
        /// </summary>
        /// <param name="nExtantRowsNum"></param>
        private void AdjustParaTableRowsNum(int nExtantRowsNum)
        {
            // Lowers the graph height once by the height of the rows added for multi-line header
            // text. E.g. 2 extra rows at a line height that converts to 16 pixels take 32 off
            // _graphHeight. The count is kept for the table page builders.
            if (_bIsAdjustGraphHeight) { return; }

            if (0 < nExtantRowsNum)
            {
                this._nExtandRowsNum = nExtantRowsNum;
                double lineHeight = PrintPageInfo.PointsToPixels((double)App.PrintPageInfo.LineHeight);
                if (_reportCarrierType == ReportCarrierTypes.ToConfirmUI)
                {
                    lineHeight = MyHelper.ScaleUIPixel(lineHeight);
                }
                _graphHeight -= (int)Math.Ceiling(nExtantRowsNum * lineHeight);
            }

            _bIsAdjustGraphHeight = true;
        }

        private string GetTableHeaderCellText(int nIndex)
        {
            // Returns "" for disabled items. Carriage returns in the item name become spaces, and
            // the value follows after ": ".
            if (!App.PrintContentInfo.IsEnabledInHeaderList(nIndex))
            {
                return "";
            }
            return (App.PrintContentInfo.HeaderInfolst[nIndex].ItemOtherName + ": ").Replace('\r', ' ') + App.PrintContentInfo.HeaderInfolst[nIndex].ItemValue;
        }

        /// <summary>
        /// 画管线系相连图
        /// </summary>
        /// <param name="nBmpW"></param>
        /// <param name="nBmpH"></param>
        private void DrawTubeWiringBitmap(int nBmpW, int nBmpH)
        {
            // The number is incremented before the path is built, so this drawing gets its own
            // file, which later TubeWiringBitmapCellItem calls refer to.
            _nTubeNo++;
            string file = TubeWiringBitmapPath();
            int curAngle = App.PrintContentInfo.PrintAngle;
            int shapeTmp = _appFileTmp.Analysizeres.nTestShape;                
            int nProfileHighPart = App.DisplaySetting.ShowProfileNumI;
            int sonshape = App.PrintContentInfo.nTestShape;
            DrawPilePic drawPilec = new DrawPilePic(curAngle, nBmpW, nBmpH, 8, shapeTmp, nProfileHighPart, sonshape);
            DrawImage.GenerateImage(drawPilec.DrawPic(1, System.Windows.Media.Colors.White, null, false), file, ImageFormat.JPG);
            // Marks the diagram as drawn so FillParaTable reuses it on the following pages.
            _bHasDrawTube = true;
        }

        private string TubeWiringBitmapPath()
        {
            return ReportBuilder.ImageTempDirectory + @"\TubeWiringDiagram" + _nTubeNo + ".jpg";
        }

        /// <summary>
        /// 合并 曲线图、灰度图、波列图
        /// </summary>
        /// <param name="nGraphType"></param>
        /// <param name="nChnnNumStart"></param>
        /// <param name="nChnnsNum"></param>
        /// <param name="nStartIndex"></param>
        /// <param name="nEndIndex"></param>
        /// <returns></returns>
        private WriteableBitmap DrawSingleGraph(int nGraphType, int nChnnNumStart, int nChnnsNum,
            int nStartIndex, int nEndIndex, int picW, int picH)
        {
            // Builds one picture from up to nChnnsNum channel bitmaps side by side, with a left
            // depth ruler and a top ruler. Kind 0 draws hole-line curves, kind 3 wave curves, and
            // kinds 4 and 5 gray images padded to picW; DrawGrayPic's last argument is true only
            // for kind 5. Returns null when no channel was processed.
            WriteableBitmap[] arrWriteableBitmaps = new WriteableBitmap[MaxGraphKinds - 1];
            WriteableBitmap leftRuler = null, fillRuler = null;
            WriteableBitmap[] arrfullWriteableBitmaps = new WriteableBitmap[MaxGraphKinds - 1];
            WriteableBitmap topRuler = null;
            // Curves use the display's configured radius for their scale, other kinds the file's
            // measured maximum. Wave trains (kind 3) get DrawLeftRuler even when IsFixGridHeight
            // is set.
            double maxRadiu = nGraphType == 0 ? App.DisplaySetting.MaxRadiu : _appFileTmp.GetRealTimeMaxRadius();
            //根据标尺刻度参数 算出来总高度
            double verticalDistance = _appFileTmp.Experimentpara.Distance / 1000.0d;

            //画左侧标尺
            leftRuler = (App.PrintContentInfo.IsFixGridHeight && 3 != nGraphType) ?
                DrawImage.DrawLeftRuler2(nStartIndex - _nHeadIndex, nEndIndex - nStartIndex + 1, verticalDistance, _leftRulerWidth, picH, 96, 96)
                : DrawImage.DrawLeftRuler(nStartIndex - _nHeadIndex, nEndIndex - nStartIndex + 1, verticalDistance, _leftRulerWidth, picH, 96, 96);

            bool[] arrWhetherShow = new bool[MaxGraphKinds - 1];
            int me = _reportCarrierType == ReportCarrierTypes.PrintPreview ? (int)MyHelper.ScaleUIPixel(96) : 96;
            int te = _reportCarrierType == ReportCarrierTypes.PrintPreview ? (int)MyHelper.ScaleUIPixel(96) : 96;
            int nChnnMaxIndex = Math.Min(MaxGraphKinds - 1, _appFileTmp.ProfileCount);

            for (int i = 0; i < nChnnMaxIndex; i++)
            {
                arrWhetherShow[i] = _appFileTmp.ExperimentData.ProfileDataLst[i].Show;
            }

            int index = 0;
            float real_with = DrawImage.GetRealWidth(nGraphType, picW, App.DisplaySetting.MaxRadiu);

            for (int i = nChnnNumStart; i < nChnnMaxIndex && index < nChnnsNum; i++, index++)
            {
                // Hidden channels keep their slot with a blank bitmap; kind 4 makes it the real
                // image width, other kinds picW.
                if (!arrWhetherShow[i])
                {
                    if (4 == nGraphType)
                    {
                        arrWriteableBitmaps[index] = DrawImage.CreateWriteableBitmap((int)real_with, picH, me, te);
                    }
                    else
                    {
                        arrWriteableBitmaps[index] = DrawImage.CreateWriteableBitmap(picW, picH, me, te);
                    }
                }
                else
                {
                    if (0 == nGraphType)
                    {
                        arrWriteableBitmaps[index] = DrawImage.DrawHoleLinePic(_appFileTmp, nStartIndex,
                       nEndIndex - nStartIndex + 1, _appFileTmp.ShiftStep, i, picW, real_with, picH, me, te);
                    }
                    else if (3 == nGraphType)
                    {
                        arrWriteableBitmaps[index] = DrawImage.DrawCurvePic(_appFileTmp, i, nStartIndex, nEndIndex - nStartIndex + 1, picW, real_with, picH, false, me, te);
                    }
                    else if (4 == nGraphType || 5 == nGraphType)
                    {
                        bool nIsEvenChnn = true;
                        if (index % 2 == 1)
                        {
                            nIsEvenChnn = false;
                        }
                        arrWriteableBitmaps[index] = DrawImage.DrawGrayPic(_appFileTmp, _appFileTmp.ShiftStep, i, nStartIndex,
                            nEndIndex - nStartIndex + 1, picW, (int)real_with, picH, me, te, 5 == nGraphType ? true : false);

                        int fillLength = picW - (int)real_with;
                        if (fillLength > 0)
                        {
                            fillRuler = DrawImage.CreateWriteableBitmap(fillLength, picH, me, te);
                            fillRuler = DrawImage.DrawFillPic(fillLength, picH, nIsEvenChnn, me, te);
                            arrWriteableBitmaps[index] = MergeGraph(fillRuler, arrWriteableBitmaps[index], nIsEvenChnn);
                        }
                    }
                }
            }

            if (0 == index)
            {
                leftRuler = null; topRuler = null;
                return null;
            }
            //画顶部的数值和长度标尺
            if (4 == nGraphType)
            {
                topRuler = DrawImage.DrawTopRuler(_appFileTmp, maxRadiu, nChnnNumStart, nChnnsNum, arrWhetherShow, picW, real_with, _topRulerHeight, 0 == nGraphType, 96, 96);

            }
            else
            {
                topRuler = DrawImage.DrawTopRuler(_appFileTmp, maxRadiu, nChnnNumStart, nChnnsNum, arrWhetherShow, picW, picW, _topRulerHeight, 0 == nGraphType, 96, 96);
            }
            if (4 == nGraphType)
            {
                //再合并生成一整张画图
                WriteableBitmap bitmap = MergeAllGraph(topRuler, leftRuler, arrWriteableBitmaps, MaxGraphKinds - 1);

                leftRuler = null; topRuler = null;
                for (int i = 0; i < MaxGraphKinds - 1; i++)
                {
                    arrWriteableBitmaps[i] = null;
                }

                return bitmap;
            }
            else
            {
                WriteableBitmap bitmap = MergeAllGraph(topRuler, leftRuler, arrWriteableBitmaps, MaxGraphKinds - 1);

                leftRuler = null; topRuler = null;
                for (int i = 0; i < MaxGraphKinds - 1; i++)
                {
                    arrWriteableBitmaps[i] = null;
                }

                return bitmap;
            }


        }

        /// <summary>
        /// 合并偏移距与孔径图
        /// </summary>
        /// <param name="nChnnNumStart"></param>
        /// <param name="nChnnsNum"></param>
        /// <param name="nStartIndex"></param>
        /// <param name="nEndIndex"></param>
        /// <returns></returns>
        private WriteableBitmap DrawStatisticsGraph(int nChnnNumStart, int nChnnsNum, int nStartIndex, int nEndIndex, int picW, int picH)
        {
            // Builds the offset/diameter picture from up to two panels of width 2 × picW. A start
            // channel other than 0 marks the second page of the two-page layout and is allowed
            // only when both graphs are printed. With both printed and ProfilePerPageIndex 0, page
            // one has only the offset graph and page two (start 2) only the diameter.
            // ProfilePerPageIndex 1 puts both on one page under a combined ruler. A graph switched
            // off leaves a blank panel when ProfilePerPageIndex is 1 and nothing otherwise.
            if (0 != nChnnNumStart) { if (!(App.PrintContentInfo.IsPrintEccentrity && App.PrintContentInfo.IsPrintDiameter)) { return null; } }

            WriteableBitmap[] arrWriteableBitmaps = new WriteableBitmap[2];
            WriteableBitmap leftRuler = null;
            WriteableBitmap topRuler = null;
            int viewW = 2 * picW;
            double maxRadiu = App.DisplaySetting.MaxRadiu;
            double verticalDistance = _appFileTmp.Experimentpara.Distance / 1000.0d;
            //画左侧标尺
            leftRuler = App.PrintContentInfo.IsFixGridHeight ?
                DrawImage.DrawLeftRuler2(nStartIndex - _nHeadIndex, nEndIndex - nStartIndex + 1, verticalDistance, _leftRulerWidth, picH, 96, 96)
                : DrawImage.DrawLeftRuler(nStartIndex - _nHeadIndex, nEndIndex - nStartIndex + 1, verticalDistance, _leftRulerWidth, picH, 96, 96);

            // bAllWrite means this page starts with the offset graph in slot 0; otherwise slot 0
            // is left for the diameter graph.
            bool bAllWrite = (0 == nChnnNumStart && App.PrintContentInfo.IsPrintEccentrity);
            int index = bAllWrite ? 0 : 1;
            if (bAllWrite)
            {
                arrWriteableBitmaps[index] = DrawImage.DrawEccentrity(_appFileTmp.EccentricityLst, nStartIndex,
                nEndIndex - nStartIndex + 1, (uint)_appFileTmp.Analysizeres.TestLength,
                _appFileTmp.ShiftStep, viewW, picH, 96, 96);
            }
            else
            {
                arrWriteableBitmaps[index] =
                    (1 == App.PrintContentInfo.ProfilePerPageIndex) ? DrawImage.CreateWriteableBitmap(viewW, picH, 96, 96) : null;
            }

            if ((0 == App.PrintContentInfo.ProfilePerPageIndex) && bAllWrite)
            {
                arrWriteableBitmaps[1] = null;
            }
            else
            {
                //画孔径图
                index = bAllWrite ? 1 : 0;
                if (App.PrintContentInfo.IsPrintDiameter)
                {
                    arrWriteableBitmaps[index] = DrawImage.DrawDiameter(_appFileTmp.EccentricityLst, nStartIndex,
                 nEndIndex - nStartIndex + 1, (uint)_appFileTmp.Analysizeres.TestLength,
                 _appFileTmp.ShiftStep, _appFileTmp.Experimentpara.HoleDiameter, viewW, picH, 96, 96);
                }
                else
                {

                    arrWriteableBitmaps[index] =
                        (1 == App.PrintContentInfo.ProfilePerPageIndex) ? DrawImage.CreateWriteableBitmap(viewW, picH, 96, 96) : null;
                }
            }

            //画顶部的数值和长度标尺
            if (App.PrintContentInfo.IsPrintEccentrity && !App.PrintContentInfo.IsPrintDiameter)
            {
                topRuler = DrawImage.DrawTopRuler2(maxRadiu, viewW, _topRulerHeight, "总偏移距", "mm", true, 96, 96);
            }
            else if (!App.PrintContentInfo.IsPrintEccentrity && App.PrintContentInfo.IsPrintDiameter)
            {
                topRuler = DrawImage.DrawTopRuler2(maxRadiu * 2.0d, viewW, _topRulerHeight, "孔径曲线", "mm", false, 96, 96);
            }
            else if (1 == App.PrintContentInfo.ProfilePerPageIndex)
            {
                WriteableBitmap topRuler1 =
                    DrawImage.DrawTopRuler2(maxRadiu, viewW, _topRulerHeight, "总偏移距", "mm", true, 96, 96);
                WriteableBitmap topRuler2 =
                    DrawImage.DrawTopRuler2(maxRadiu * 2.0d, viewW, _topRulerHeight, "孔径曲线", "mm", false, 96, 96);
                // Both rulers side by side in one bitmap twice the panel width.
                topRuler = DrawImage.CreateWriteableBitmap(viewW * 2, _topRulerHeight, 96, 96);
                DrawImage.PasteToBitmap(topRuler1, topRuler, 0, 0, false); topRuler1 = null;
                DrawImage.PasteToBitmap(topRuler2, topRuler, viewW, 0, false);
            }
            else
            {
                topRuler = (0 == nChnnNumStart) ? DrawImage.DrawTopRuler2(maxRadiu, viewW, _topRulerHeight, "总偏移距", "mm", true, 96, 96) :
                    DrawImage.DrawTopRuler2(maxRadiu * 2.0d, viewW, _topRulerHeight, "孔径曲线", "mm", false, 96, 96);
            }

            return MergeAllGraph(topRuler, leftRuler, arrWriteableBitmaps, 2);
        }

        /// <summary>
        /// 合并波形曲线
        /// </summary>
        /// <param name="nChnnNumStart"></param>
        /// <param name="nChnnsNum"></param>
        /// <param name="nStartIndex"></param>
        /// <param name="nEndIndex"></param>
        /// <param name="picW"></param>
        /// <param name="picH"></param>
        /// <returns></returns>
        private WriteableBitmap DrawWaveCurveGraph(int nChnnNumStart, int nChnnsNum, int nStartIndex,
            int nEndIndex, int picW, int picH)
        {
            if (!App.PrintContentInfo.IsPrintWaveCurveGraph) { return null; }

            // Layout across 2 × picW: two gray images of curveW, two hole-line images of grooveW
            // and a groove diameter drawing of curveW, e.g. picW 200 gives 100 + 100 + 50 + 50 +
            // 100 = 400. Slots index and index + 2 hold at most two channels, as
            // GeneraterGraphPage passes 2 for this kind.
            int curveW = picW / 2, grooveW = curveW / 2;
            WriteableBitmap[] arrWriteableBitmaps = new WriteableBitmap[5];
            WriteableBitmap leftRuler = null;
            WriteableBitmap topRuler = null;

            double verticalDistance = _appFileTmp.Experimentpara.Distance / 1000.0d;
            //画左侧标尺
            leftRuler = DrawImage.DrawLeftRuler2(nStartIndex - _nHeadIndex, nEndIndex - nStartIndex + 1,
                verticalDistance, _leftRulerWidth, picH, 96, 96);

            bool[] arrWhetherShow = new bool[MaxGraphKinds - 1];
            int me = _reportCarrierType == ReportCarrierTypes.PrintPreview ? (int)MyHelper.ScaleUIPixel(96) : 96;
            int te = _reportCarrierType == ReportCarrierTypes.PrintPreview ? (int)MyHelper.ScaleUIPixel(96) : 96;
            int nChnnMaxIndex = Math.Min(MaxGraphKinds - 1, _appFileTmp.ProfileCount);
            for (int i = 0; i < nChnnMaxIndex; i++)
            {
                arrWhetherShow[i] = _appFileTmp.ExperimentData.ProfileDataLst[i].Show;
            }

            int index = 0;
            for (int i = nChnnNumStart; i < nChnnMaxIndex && index < nChnnsNum; i++, index++)
            {
                if (!arrWhetherShow[i])
                {
                    arrWriteableBitmaps[index] = DrawImage.CreateWriteableBitmap(curveW, picH, me, te);
                    arrWriteableBitmaps[index + 2] = DrawImage.CreateWriteableBitmap(grooveW, picH, me, te);
                }
                else
                {
                    arrWriteableBitmaps[index] = DrawImage.DrawGrayPic(_appFileTmp, _appFileTmp.ShiftStep, i, nStartIndex,
                        nEndIndex - nStartIndex + 1, curveW, curveW, picH, me, te, false);
                    float real_with = DrawImage.GetRealWidth(2, grooveW, App.DisplaySetting.MaxRadiu);
                    arrWriteableBitmaps[index + 2] = DrawImage.DrawHoleLinePic(_appFileTmp, nStartIndex,
                       nEndIndex - nStartIndex + 1, _appFileTmp.ShiftStep, i, grooveW, real_with, picH, me, te);
                }
            }
            if (0 == index)
            {
                leftRuler = null; topRuler = null;
                return null;
            }
            // The groove is drawn half the hole diameter wide and one and a half times it deep,
            // e.g. 800 gives 400 and 1200.
            float HoleDepth = 3.0f * _appFileTmp.Experimentpara.HoleDiameter / 2.0f;
            float grooveWidth = 1.0f * _appFileTmp.Experimentpara.HoleDiameter / 2.0f;
            arrWriteableBitmaps[4] = DrawImage.DrawDiameter2(_appFileTmp.EccentricityLst, (0 == nChnnNumStart), grooveWidth,
                HoleDepth, nStartIndex, nEndIndex - nStartIndex + 1,
                (uint)_appFileTmp.Analysizeres.TestLength,
                _appFileTmp.ShiftStep, _appFileTmp.Experimentpara.HoleDiameter, curveW, picH, me, te);

            //画顶部的数值和长度标尺
            WriteableBitmap[] arrTopRulers = new WriteableBitmap[3];
            // The curve ruler uses the file's measured radius, the groove ruler the display
            // radius.
            arrTopRulers[0] = DrawImage.DrawTopRuler(_appFileTmp, _appFileTmp.GetRealTimeMaxRadius(),
                    nChnnNumStart, nChnnsNum, arrWhetherShow, curveW, curveW, _topRulerHeight,
                    false, 96, 96);
            arrTopRulers[1] = DrawImage.DrawTopRuler(_appFileTmp, App.DisplaySetting.MaxRadiu,
                    nChnnNumStart, nChnnsNum, arrWhetherShow, grooveW, grooveW, _topRulerHeight, true, 96, 96);
            arrTopRulers[2] = DrawImage.DrawTopRuler3(grooveWidth, HoleDepth, curveW, _topRulerHeight, "Groove Width", "mm", false, 96, 96);
            // The three ruler pieces are joined left to right above the pictures.
            topRuler = MergeGraph(arrTopRulers, 3, true);

            //再合并两个图
            WriteableBitmap bitmap = MergeAllGraph(topRuler, leftRuler, arrWriteableBitmaps, 5);

            leftRuler = null; topRuler = null;
            for (int i = 0; i < 4; i++)
            {
                arrWriteableBitmaps[i] = null;
            }

            return bitmap;
        }


        private string NewGraphPath(string strPileNo, int nGraphType)
        {
            // The name is "<counter>_<hole>_<kind>.jpg" in the temporary image directory, or
            // "<counter><kind>.jpg" without a hole number. The kind name is picked by nGraphType %
            // 6, e.g. counter 7, hole P3 and kind 0 give 7_P3_CurveGraph.jpg.
            int nIndex = nGraphType % 6;
            string[] arr = { "CurveGraph", "DiameterGraph", "WaveTrainGraph", "GrayGraph", "GridGrayGraph", "BlankGraph" };

            // Post-increment, so the first image of a report gets number 0.
            string strPath = ReportBuilder.ImageTempDirectory + @"\" + (_graphNo++);

            if (!string.IsNullOrEmpty(strPileNo)) { strPath = strPath + "_" + strPileNo + "_"; }

            strPath += arr[nIndex];
            strPath += ".jpg";
            return strPath;
        }

        /// <summary>
        /// 合并顶部标尺、左侧标尺、各参数图 为一个图，
        /// </summary>
        /// <param name="topRuler"></param>
        /// <param name="leftRuler"></param>
        /// <param name="arrWriteableBitmaps"></param>
        /// <param name="nArrLen"></param>
        /// <returns></returns>
        private WriteableBitmap MergeAllGraph(WriteableBitmap topRuler, WriteableBitmap leftRuler,
            WriteableBitmap[] arrWriteableBitmaps, int nArrLen)
        {
            // Canvas width is the sum of the part widths plus the left ruler; height is the
            // tallest part or ruler plus the top ruler. E.g. a left ruler 60 wide, a top ruler 40
            // high and two parts of 200 × 700 give 460 × 740. Offsets use _leftRulerWidth and
            // _topRulerHeight, not the rulers' own sizes, so rulers must be drawn at exactly those
            // sizes, as the callers do.
            int fullW = 0, fullH = 0;
            for (int i = 0; i < nArrLen; i++)
            {
                if (null != arrWriteableBitmaps[i])
                {
                    fullW += arrWriteableBitmaps[i].PixelWidth;
                    if (fullH < arrWriteableBitmaps[i].PixelHeight) { fullH = arrWriteableBitmaps[i].PixelHeight; }
                }
            }

            if (null != leftRuler)
            {
                fullW += leftRuler.PixelWidth;
                fullH = Math.Max(fullH, leftRuler.PixelHeight);
            }
            if (null != topRuler)//该步骤添加了刻度后，最终合图面积增了一圈
            {
                fullH += topRuler.PixelHeight;
                fullW = Math.Max(fullW, topRuler.PixelWidth + (null == leftRuler ? 0 : leftRuler.PixelWidth));
            }

            // With nothing to draw the result is null.
            if (0 == fullW || 0 == fullH) { return null; }

            int col = 0;//下一个参数生成图的开始点 X左边距
            int row = 0;
            WriteableBitmap bitmap = DrawImage.CreateWriteableBitmap(fullW, fullH, 96, 96);
            // The canvas stays locked while WritePixels copies each part from its back buffer;
            // each part is locked while it is read.
            bitmap.Lock();
            int nBmpSize = 0;
            if (null != leftRuler)
            {
                col = _leftRulerWidth;
            }
            if (null != topRuler)//画顶部标尺
            {
                nBmpSize = topRuler.BackBufferStride * topRuler.PixelHeight;
                bitmap.WritePixels(new System.Windows.Int32Rect(0, 0, topRuler.PixelWidth, topRuler.PixelHeight),
                   topRuler.BackBuffer, nBmpSize, topRuler.BackBufferStride, col, 0);
                row = _topRulerHeight;
            }
            if (null != leftRuler)//画左侧标尺
            {
                nBmpSize = leftRuler.BackBufferStride * leftRuler.PixelHeight;
                bitmap.WritePixels(new System.Windows.Int32Rect(0, 0, leftRuler.PixelWidth, leftRuler.PixelHeight),
                   leftRuler.BackBuffer, nBmpSize, leftRuler.BackBufferStride, 0, row);
            }

            for (int i = 0; i < nArrLen; i++)
            {
                if (null != arrWriteableBitmaps[i])
                {
                    arrWriteableBitmaps[i].Lock();
                    nBmpSize = arrWriteableBitmaps[i].BackBufferStride * arrWriteableBitmaps[i].PixelHeight;
                    bitmap.WritePixels(new System.Windows.Int32Rect(0, 0, arrWriteableBitmaps[i].PixelWidth,
                        arrWriteableBitmaps[i].PixelHeight),
                       arrWriteableBitmaps[i].BackBuffer, nBmpSize, arrWriteableBitmaps[i].BackBufferStride, col, row);
                    // Parts go left to right in array order, and null slots are skipped without
                    // leaving a gap.
                    col += arrWriteableBitmaps[i].PixelWidth;
                    arrWriteableBitmaps[i].Unlock();
                }
            }

            bitmap.Unlock();

            return bitmap;
        }

        /// <summary>
        /// 合并 图形与填充区域
        /// </summary>
        /// <param name="arrWriteableBitmap"></param>
        /// <param name="fillWriteableBitmap"></param>
        /// <param name="isLeft"></param>
        /// <returns></returns>
        private WriteableBitmap MergeGraph(WriteableBitmap arrWriteableBitmap, WriteableBitmap fillWriteableBitmap, bool isLeft)
        {
            // Joins two bitmaps horizontally. With isLeft the first argument is placed at x 0 and
            // the second after it; otherwise the second comes first. The height is the taller of
            // the two.
            int nBmpH = 0;
            int offset = 0;
            nBmpH = Math.Max(arrWriteableBitmap.PixelHeight, fillWriteableBitmap.PixelHeight);
            WriteableBitmap bitmap = DrawImage.CreateWriteableBitmap(arrWriteableBitmap.PixelWidth + fillWriteableBitmap.PixelWidth,
                nBmpH, 96, 96);

            bitmap.Lock();
            int nBmpSize = 0;
            if (!isLeft)
            {
                if (null != fillWriteableBitmap)
                {
                    offset = fillWriteableBitmap.PixelWidth;
                    nBmpSize = fillWriteableBitmap.BackBufferStride * fillWriteableBitmap.PixelHeight;
                    bitmap.WritePixels(new System.Windows.Int32Rect(0, 0, fillWriteableBitmap.PixelWidth,
                        fillWriteableBitmap.PixelHeight),
                       fillWriteableBitmap.BackBuffer, nBmpSize, fillWriteableBitmap.BackBufferStride, 0, 0);
                }
                if (null != arrWriteableBitmap)
                {
                    nBmpSize = arrWriteableBitmap.BackBufferStride * arrWriteableBitmap.PixelHeight;
                    bitmap.WritePixels(new System.Windows.Int32Rect(0, 0, arrWriteableBitmap.PixelWidth,
                        arrWriteableBitmap.PixelHeight),
                       arrWriteableBitmap.BackBuffer, nBmpSize, arrWriteableBitmap.BackBufferStride, offset, 0);
                }
            }
            else
            {
                if (null != arrWriteableBitmap)
                {
                    offset = arrWriteableBitmap.PixelWidth;
                    nBmpSize = arrWriteableBitmap.BackBufferStride * arrWriteableBitmap.PixelHeight;
                    bitmap.WritePixels(new System.Windows.Int32Rect(0, 0, arrWriteableBitmap.PixelWidth,
                        arrWriteableBitmap.PixelHeight),
                       arrWriteableBitmap.BackBuffer, nBmpSize, arrWriteableBitmap.BackBufferStride, 0, 0);
                }
                if (null != fillWriteableBitmap)
                {
                    nBmpSize = fillWriteableBitmap.BackBufferStride * fillWriteableBitmap.PixelHeight;
                    bitmap.WritePixels(new System.Windows.Int32Rect(0, 0, fillWriteableBitmap.PixelWidth,
                        fillWriteableBitmap.PixelHeight),
                       fillWriteableBitmap.BackBuffer, nBmpSize, fillWriteableBitmap.BackBufferStride, offset, 0);
                }
            }
            bitmap.Unlock();

            return bitmap;
        }

        /// <summary>
        /// 合并 各个曲线的 标尺
        /// </summary>
        /// <param name="arrWriteableBitmaps"></param>
        /// <returns></returns>
        private WriteableBitmap MergeGraph(WriteableBitmap[] arrWriteableBitmaps, int nArrLen, bool bOrientationX)
        {
            // Places the non-null bitmaps left to right when bOrientationX is true and top to
            // bottom otherwise. The canvas is the sum of the sizes along that axis and the largest
            // size across it.
            int fullW = 0, fullH = 0;
            for (int i = 0; i < nArrLen; i++)
            {
                if (null != arrWriteableBitmaps[i])
                {
                    if (bOrientationX)
                    {
                        fullW += arrWriteableBitmaps[i].PixelWidth;
                        if (fullH < arrWriteableBitmaps[i].PixelHeight) { fullH = arrWriteableBitmaps[i].PixelHeight; }
                    }
                    else
                    {
                        fullH += arrWriteableBitmaps[i].PixelHeight;
                        if (fullW < arrWriteableBitmaps[i].PixelWidth) { fullW = arrWriteableBitmaps[i].PixelWidth; }
                    }
                }
            }

            if (0 == fullW || 0 == fullH) { return null; }

            WriteableBitmap bitmap = DrawImage.CreateWriteableBitmap(fullW, fullH, 96, 96);

            bitmap.Lock();
            int nBmpSize = 0;
            int col = 0, row = 0;
            for (int i = 0; i < nArrLen; i++)
            {
                if (null != arrWriteableBitmaps[i])
                {
                    arrWriteableBitmaps[i].Lock();
                    nBmpSize = arrWriteableBitmaps[i].BackBufferStride * arrWriteableBitmaps[i].PixelHeight;
                    bitmap.WritePixels(new System.Windows.Int32Rect(0, 0, arrWriteableBitmaps[i].PixelWidth,
                        arrWriteableBitmaps[i].PixelHeight),
                       arrWriteableBitmaps[i].BackBuffer, nBmpSize, arrWriteableBitmaps[i].BackBufferStride, col, row);
                    if (bOrientationX)
                    {
                        col += arrWriteableBitmaps[i].PixelWidth;
                    }
                    else
                    {
                        row += arrWriteableBitmaps[i].PixelHeight;
                    }
                    arrWriteableBitmaps[i].Unlock();
                }
            }

            bitmap.Unlock();

            return bitmap;
        }

        /// <summary>
        /// 填充 最后统计图
        /// </summary>
        /// <param name="pageItem"></param>
        /// <param name="nColsNum"></param>
        private void FillCountTableInPageEnd(ReportPageItem pageItem, int nColsNum)
        {
            // Two table rows below the picture row, starting at _nParaRowsNum + 1: the first spans
            // three page rows and the second one, matching the four rows the callers reserve.
            // There are 8 columns with sediment thickness, else 7, each nColsNum divided by that
            // count wide, e.g. 48 / 7 = 6. The values come from CountTableCellValues in a 2 ×
            // columns array.
            int nRowsOfEndTable = 2; //2表2行
            int nNumColsPerGroup = App.PrintContentInfo.IsPrintSedimentThickness ? 8 : 7;
            int[] arrLineSeq = { 3, 1 };
            int nColWidthTmp = nColsNum / nNumColsPerGroup;
            string[,] arrValue = new string[2, nNumColsPerGroup];
            CReportContents.CountTableCellValues(_appFileTmp, arrValue);
            int nArrOffSet = _nParaRowsNum + 1;
            for (int i = 0; i < nRowsOfEndTable; i++)
            {
                for (int j = 0; j < nNumColsPerGroup; j++)
                {
                    pageItem.AppendCellItem(NewDataCell(nArrOffSet, j, arrLineSeq[i], nColWidthTmp, arrValue[i, j], 0));
                }
                nArrOffSet += arrLineSeq[i];
            }
        }
        #region 空图
        private void GenerateBlankPage()
        {
            // Header table plus a blank picture of the full graph size, saved under kind 5's name
            // without a hole number; used when there is no open file or no file list.
            int nTotalNum = _nParaRowsNum + 1;
            int nTotalColumn = CAlgorithm.GetFactorial(PrintContentInfo.MaxTableHeaderColumnsNum) + (App.PrintContentInfo.IsPrintPilePic ? 1 : 0);

            var pageItem = new ReportPageItem(nTotalNum, nTotalColumn, GetLengthUnit(), _reportCarrierType);
            //每一页都会有一个工程表，生成工程表
            FillParaTable(pageItem, nTotalColumn);
            //只生成空白图
            int fullW = _graphWidth;
            // Read after FillParaTable, so a height already reduced for multi-line header rows
            // applies.
            int fullH = _graphHeight;
            int me = _reportCarrierType == ReportCarrierTypes.PrintPreview ? (int)MyHelper.ScaleUIPixel(96) : 96;
            int te = _reportCarrierType == ReportCarrierTypes.PrintPreview ? (int)MyHelper.ScaleUIPixel(96) : 96;
            WriteableBitmap bitmap = DrawImage.CreateWriteableBitmap(fullW, fullH, me, te);

            string file = NewGraphPath("", 5);
            DrawImage.GenerateImage(bitmap, file, ImageFormat.JPG);

            int rowHeight = _graphHeight;
            rowHeight = _reportCarrierType == ReportCarrierTypes.ToConfirmUI ?
                                (int)MyHelper.PixelIndependentdevice(rowHeight) : rowHeight;
            pageItem.SetRowHeight(_nParaRowsNum, rowHeight);
            pageItem.AppendCellItem(new ParameterTableCellItem()
            {
                RowIndex = _nParaRowsNum,
                ColumnIndex = 0,
                ColumnSpans = nTotalColumn,
                CellContent = file,
                ContentType = ParameterTableCellItem.IXREMEXCellContentType.Image
            });

            _pageItems.Add(pageItem);
            return;
        }
        #endregion

        public override void Dispose()
        {
            // Base resources are released first, then the page list.
            base.Dispose();

            Dispose(true);
        }

        private bool isDisposed = false;

        /// <summary>
        /// With Disposing true, the page references and the list are dropped; the finalizer passes
        /// false and only the flag is set. Calls after the first do nothing.
        /// </summary>
        protected void Dispose(bool Disposing)
        {
            if (!this.isDisposed)
            {
                if (Disposing)
                {
                    if (_pageItems != null)
                    {
                        for (int i = 0; i < _pageItems.Count; i++)
                        {
                            _pageItems[i] = null;
                        }
                        _pageItems.Clear();
                        _pageItems = null;
                    }
                }
            }
            // Set on every call, so a second Dispose leaves the list alone.
            this.isDisposed = true;
        }

    }
}
