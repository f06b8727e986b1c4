/*
 * Produces a filled Word report from a custom template. The constructor picks the template's
 * configuration path and a free temporary output name; ReadCustomReportInfo then loads the
 * template path, print options and bookmark items, and DoExportCustomReport writes the document.
 * Export opens each result file in turn through one shared myAppFile, writes single values once,
 * and adds a table row and a titled graph per file. It then fills count totals gathered across all
 * files and, after a layout update, the graph page range. The global App.PrintContentInfo may
 * change while reading and is restored from a backup when export ends.
 */
using System;
using System.Collections.Generic;
using GarroRa.Model.Report.BookMark;
using System.Xml;
using System.IO;

namespace GarroRa.Model.Report.CustomTemplate
{
    internal class ExportCustomReport : ExportToWord
    {
        private string _strXmlPath = "";
        private string _strDotPath = "";
        private string _strSavePath = "";
        private string _strMenuItemName = "";

        private BookMarksCollection _bookMarkItems;

        private string[] _strResultFilePaths;
        /// <summary>
        /// Index of the current result file among those that opened; -1 before export. It also
        /// selects the multi-hole row and the graph bookmark for that file.
        /// </summary>
        private int _nFileIndex = -1;

        /// <summary>
        /// One reader reused for every result file and closed once after all of them are written.
        /// </summary>
        private myAppFile _tmpAppFile;

        /// <summary>
        /// Running count statistics, in the same order as BookMarkDictionary.CountParaNameList.
        /// Null when the template has no count bookmarks, which turns off all count work.
        /// </summary>
        private List<object> _countValueList;

        /// <summary>
        /// Names of the chained per-file graph bookmarks: entry n belongs to file n, and the last
        /// entry marks the spot after the final graph.
        /// </summary>
        private List<string> _lstGraphBookMark;
        private CCustomReportGraphGenerater _reportGraphGenerater;

        /// <summary>
        /// Snapshot of the global print content, taken at construction and copied back in Dispose.
        /// </summary>
        private PrintContentInfo _printContentInfoBk;

        //曲线图打印设置
        private bool _bIsPrintHoleLine;
        private bool _bIsPrintGrayGraph;
        private bool _bIsPrintTubeWiringGraph;

        /// <summary>
        /// The configuration is looked up at CustomReportDirectory\name\name.xml, and the output
        /// path is fixed here, before export runs.
        /// </summary>
        public ExportCustomReport(string[] strResultFilePaths, string strDotTemplateName)
        {
            _strXmlPath = App.CustomReportDirectory + "\\" + strDotTemplateName + "\\" + strDotTemplateName + ".xml";
            _strMenuItemName = strDotTemplateName;

            _strResultFilePaths = strResultFilePaths;

            _bookMarkItems = new BookMarksCollection();

            _printContentInfoBk = new PrintContentInfo(App.PrintContentInfo);
            _tmpAppFile = new myAppFile();

            ParseSaveDotPath();
        }

        /// <summary>
        /// Releases only the count list; the document, the graph generator and the shared print
        /// settings are handled in Dispose.
        /// </summary>
        ~ExportCustomReport()
        {
            if (null != _countValueList)
            {
                _countValueList.Clear();
            }
            _countValueList = null;
        }

        /// <summary>
        /// Must return true before DoExportCustomReport, which opens the template path set here.
        /// Returns false when the configuration is missing, has no root or has no Custom element.
        /// </summary>
        public bool ReadCustomReportInfo()
        {
            if (false == File.Exists(_strXmlPath) || null == _bookMarkItems)
            {
                return false;
            }

            XmlDocument _DomXML = new XmlDocument();
            // With no resolver, external references in the configuration such as DTDs are not
            // fetched.
            _DomXML.XmlResolver = null;
            _DomXML.Load(_strXmlPath);
            XmlElement root = _DomXML.DocumentElement;
            if (null == root)
            {
                return false;
            }

            XmlElement customNode = xmlHelper.GetElement(root, "Custom");
            if (null == customNode)
            {
                return false;
            }
            string strDotFileName = "";
            xmlHelper.GetElementValue(customNode, "DotTemplateName", out strDotFileName);
            _strDotPath = App.CustomReportDirectory + "\\" + _strMenuItemName + "\\" + strDotFileName;
            // Reads the three graph print switches used later by the graph generator and by the
            // page-range calculation.
            GarroRa.Control.Report.CDotTemplateInfoPage.LoadPrintGraphContentFromXml(root
                , out _bIsPrintHoleLine, out _bIsPrintGrayGraph, out _bIsPrintTubeWiringGraph);

            ReadBookMarkItems(root);
            // Table header settings are loaded into the global print content only for templates
            // with a curve graph; otherwise that global is left as it was.
            if (_bookMarkItems.HasCurveGraph)
            {
                //电阻率报告单的打印部分不读此部分
                XmlElement tableHeaderNode = xmlHelper.GetElement(root, "tableHeaderItems");
                if (null == tableHeaderNode)
                {
                    App.PrintContentInfo.DefaultHeaderList();
                }
                else
                {
                    App.PrintContentInfo.LoadFromXml(tableHeaderNode);
                }
            }
            // Clears the loaded tree; everything needed has already been copied into fields.
            root.RemoveAll();
            return true;
        }

        /// <summary>
        /// Replaces the current items and rebuilds their block grouping. The count list is created
        /// only when some item is a count item, and BookMarkDictionary seeds it.
        /// </summary>
        public void ReadBookMarkItems(XmlElement root)
        {
            _bookMarkItems.Clear();
            _bookMarkItems.LoadFromXml(root);
            _bookMarkItems.UpdateBlockInfoList();

            if ( _bookMarkItems.HasCountBookMarkItem() )
            {
                _countValueList = new List<object>();
                BookMarkDictionary.InitializedCountParaValueList(_countValueList);
            }
        }

        /// <summary>
        /// Order matters: per-file values first, then count totals once every file has added to
        /// them, then a table and page layout update so the range block sees current page numbers,
        /// then the page-break change and save. Returns false when the template cannot open or
        /// there are no result files; both outcomes run Dispose. True does not confirm the saved
        /// document exists.
        /// </summary>
        public bool DoExportCustomReport()
        {
            if ( false == OpenDocument(_strDotPath) || null == _strResultFilePaths || 0 == _strResultFilePaths.Length )
            {
                Dispose();
                return false;
            }

            InitializedStyle();

            // Starts at 0 so the first opened file writes the one-time basic values.
            _nFileIndex = 0;

            CReportBlockInfoCollection reportBlockInfoCollection = _bookMarkItems.BlockInfoList;
            foreach ( string strFilePath in _strResultFilePaths )
            {
                WriteOneFileInfoToReport(strFilePath, reportBlockInfoCollection);
            }

            WriteCountBookMarkItems(reportBlockInfoCollection);
            _wdDoc.UpdateTableLayout();
            _wdDoc.UpdatePageLayout();
            WriteRangeBookMarkItems(reportBlockInfoCollection);

            _tmpAppFile.Close(); 
            AdjustGraphPosition(); 

            SaveDocument(_strSavePath);
            if (File.Exists(_strSavePath))
            {
                OpenCurWord(_strSavePath);
            }

            Dispose();
            return true;
        }

        /// <summary>
        /// A result file that fails to open is skipped without advancing _nFileIndex. The next file
        /// that opens takes its index and, if it is the first, still writes the basic values.
        /// </summary>
        private void WriteOneFileInfoToReport(string strResultFilePath, 
            CReportBlockInfoCollection blockInfoLst)
        {
            if ( false == _tmpAppFile.OpenFile(strResultFilePath) )
            {
                return;
            }

            //更新_bookMarkItems基本信息书签，未更新计算出来的信息书签
            //此处主要是非多孔定值类型的值
            UpdateUnCountBookMarkItemValues();

            //1 写一个工程文件信息
            foreach ( CReportBlockInfo reportBlockInfo in blockInfoLst )
            {
                /*
                 * 根据我们现在的逻辑，由于第一次读取文件会ParseFileItems
                 * 因此第二次（或更多）次读取文件不需要再写回基本信息项
                 * 经过按m_nFileIndex进行判断，可写掉一些
                 * 
                 * 而长期下来，可能会有一些变化，在此条件下会导致问题，
                 * 但是现在可以防止很多多余查询与写入
                 */
                if (0 >= _nFileIndex
                    || reportBlockInfo.HasMultiFileColumn
                    || reportBlockInfo.HasGraphItem)
                {
                    WriteOneFileInfoToReportBlock(reportBlockInfo);
                }
            }

            // Count statistics build up over all files and are written once, after the loop in
            // DoExportCustomReport.
            if (null != _countValueList)
            {
                BookMarkDictionary.UpdateCountInfoBookMarkValue(_countValueList, _tmpAppFile);
            }

            _nFileIndex++;
        }

        /// <summary>
        /// A block may hold several kinds of item, so the three checks run independently; basic
        /// values are written only for the first opened file.
        /// </summary>
        private void WriteOneFileInfoToReportBlock(CReportBlockInfo reportBlockInfo)
        {
            if (null == _tmpAppFile || ! _tmpAppFile.IsOpenFile )
            {
                return;
            }

            if ( reportBlockInfo.HasBasicItem && 0 ==_nFileIndex )
            {
                WriteOneFileInfoToBasicReportBlock(reportBlockInfo.Children);
            }

            if (reportBlockInfo.HasMultiFileColumn)
            {
                WriteOneFileInfoToMultiHoleReportBlock(reportBlockInfo);
            }

            if ( reportBlockInfo.HasGraphItem )
            {
                InsertImageToBookMark(reportBlockInfo.Children);
            }
        }

        //常规类信息，第一次读取文件插入即可
        private void WriteOneFileInfoToBasicReportBlock(List<BookMarkItem> partialItems)
        {
            // Only plain text items with a value are written; an empty value leaves the template
            // unchanged at that bookmark. The builder writes at the bookmark's position.
            foreach ( BookMarkItem item in partialItems)
            {
                if ( string.IsNullOrEmpty(item.Text) ||
                    BookMarkItem.eValueType.Normal_Text != item.ValueType )
                {
                    continue;
                }

                _wdBuilder.MoveToBookmark(item.BookMark);
                _wdBuilder.Write(item.Text);
            }
        }

        /*
         * 多条文件逻辑：
         * （1）以序号为主列，该行没有其他数据时，该行视作多余空行
         *     （序号列放在第一列，第一列的cell内容为空，表示该行没有数据写入）
         * （2）记录该表格独立的下一插入行位置
         * （3）按文件索引与插入行geshu进行比较，当文件索引小于插入行数时，
         *     表示之前已经有插入行被填充了数据，则可以从插入行开始写入；
         *     当文件索引大于等于插入行数时，表示之前插入的行均已填充了数据，
         *     该行不是空行，则需要插入新行
         */
        private void WriteOneFileInfoToMultiHoleReportBlock(CReportBlockInfo reportBlockInfo)
        {
            // MultiFileValueRow is the next row to fill and moves down one row per file.
            // BlankRowsNum is computed once, on the first file, from rows already blank in the
            // template. Example: value row 3 with rows 3 and 4 blank fills rows 3 and 4 for files
            // 0 and 1; for file 2 it calls InsertOneRow and then writes row 5.
            if (false == reportBlockInfo.IsTable || 1 > reportBlockInfo.MultiFileValueRow)
            {
                return;
            }

            List<BookMarkItem> partialItems = reportBlockInfo.Children;
            Aspose.Words.Tables.Table objTable = TableAt(reportBlockInfo.PageTableIndex);
            if (null == objTable)
            {
                return;
            }

            if (-1 == reportBlockInfo.BlankRowsNum)
            {
                reportBlockInfo.BlankRowsNum = CalculateBlankRowCount(objTable, reportBlockInfo.MultiFileValueRow);
            }
            if ( _nFileIndex >= reportBlockInfo.BlankRowsNum)
            {
                InsertOneRow(objTable, reportBlockInfo.MultiFileValueRow - 1);
            }

            foreach ( BookMarkItem item in partialItems)
            {
                if (item.ValueType == BookMarkItem.eValueType.MultiHole_Text)
                {
                    // The 序号 item gets the 1-based file number instead of a looked-up value,
                    // overwriting Text on the shared item.
                    if ("序号" == item.ParaName )
                    {
                        item.Text = (_nFileIndex + 1).ToString();
                    }
                    SetCellText(objTable, reportBlockInfo.MultiFileValueRow, item.ColIndex, item.Text);
                }
            }
            reportBlockInfo.MultiFileValueRow += 1;
        }

        /// <summary>
        /// Uses the block's first Normal_Graph item. The first call captures page settings, creates
        /// the graph generator and inserts bookmark name_1 after the template bookmark. Every call
        /// then titles its file's bookmark, inserts the next one and passes the spot to the
        /// generator. Example: file 0 titles name_1 and adds name_2; file 1 finds name_2 at list
        /// index 1, titles it and adds name_3.
        /// </summary>
        private void InsertImageToBookMark(List<BookMarkItem> partialItems)
        {
            if ( null == partialItems || 0 >= partialItems.Count )
            {
                return;
            }

            BookMarkItem objBookMarkItem = partialItems.Find(
                delegate(BookMarkItem key)
                {
                    return key.ValueType == BookMarkItem.eValueType.Normal_Graph;
                });

            if ( null == objBookMarkItem )
            {
                return;
            }

            string strBookMarkName = "";
            Aspose.Words.Bookmark wdOldBookMark = null;
            Aspose.Words.Bookmark wdBookMark = null;
            if (null == _reportGraphGenerater)
            { 
                wdOldBookMark = _wdDoc.Range.Bookmarks[objBookMarkItem.BookMark];
                if (null == wdOldBookMark)
                {
                    return;
                }

                _wdBuilder.MoveToBookmark(objBookMarkItem.BookMark);
                // Must come after the move so the page settings are read from the graph's section.
                GetCurrentPageInfo();

                _reportGraphGenerater = new CCustomReportGraphGenerater(_bIsPrintHoleLine
                    , _bIsPrintGrayGraph, _bIsPrintTubeWiringGraph);
                _lstGraphBookMark = new List<string>();
                strBookMarkName = objBookMarkItem.BookMark + string.Format("_{0:D}", (_nFileIndex + 1));
                InsertBookMark(wdOldBookMark.BookmarkEnd.ParentNode, strBookMarkName);
                _lstGraphBookMark.Add(strBookMarkName);
            }
            else
            {
                // Works because each earlier call added one entry, so entry _nFileIndex is the
                // bookmark the previous file left.
                strBookMarkName = _lstGraphBookMark[_nFileIndex];
            }

        
            string strTitleText = string.Format("附图{0}:孔号{1}", _nFileIndex + 1, _tmpAppFile.ProjectInfoParameter.Holenum);
            wdBookMark = _wdDoc.Range.Bookmarks[strBookMarkName];
            if (null == wdBookMark)
            {
                return;
            }
            // Replaces the bookmark's content with a figure title holding the 1-based file number
            // and the hole number.
            wdBookMark.Text = strTitleText;

            string strNewBookMark = objBookMarkItem.BookMark + string.Format("_{0:D}", (_nFileIndex + 2));
            InsertBookMark(wdBookMark.BookmarkEnd.ParentNode, strNewBookMark);
            _lstGraphBookMark.Add(strNewBookMark);
            
            _reportGraphGenerater.ExportGraphTableToClipboard(wdBookMark.BookmarkStart.ParentNode, _tmpAppFile);
        }

        private void WriteCountBookMarkItems(CReportBlockInfoCollection blockInfoLst)
        {
            foreach (CReportBlockInfo reportBlockInfo in blockInfoLst)
            {
                if (reportBlockInfo.HasCountInfoItem)
                {
                    WriteOneReportBlockCountInfo(reportBlockInfo);
                }
            }
        }

        /// <summary>
        /// Values are picked by the item's position in the count parameter list, so _countValueList
        /// must keep the same order. Names not in that list are skipped.
        /// </summary>
        private void WriteOneReportBlockCountInfo(CReportBlockInfo reportBlockInfo)
        {
            if ( null == _countValueList || 0 >= _countValueList.Count )
            {
                return;
            }
            List<string> countParaNameList = BookMarkDictionary.CountParaNameList();
         
            foreach (BookMarkItem item in reportBlockInfo.Children)
            {
                if (item.ValueType == BookMarkItem.eValueType.Count_Text)
                {
                    int nIndex = BookMarkDictionary.IndexOfCountParaList(item.InnerParaName, countParaNameList);
                    if ( -1 == nIndex )
                    {
                        continue;
                    } 
                    _wdBuilder.MoveToBookmark(item.BookMark);
                    _wdBuilder.Write(_countValueList[nIndex].ToString());
                }
            }
        }

        /// <summary>
        /// Refreshes Text for every non-count item from the open file. ParaName is mapped to an
        /// index through the parameter dictionary, and that index is used as a key in the value
        /// dictionary. Items whose index is outside 0..Count-1 keep their previous Text, which may
        /// come from an earlier file.
        /// </summary>
        private void UpdateUnCountBookMarkItemValues()
        {
            if (null == _bookMarkItems || 0 >= _bookMarkItems.Count)
            {
                return;
            } 

            Dictionary<int, string> ReportItemDic
                = CReportContents.ReportParameterDictionary();
            Dictionary<int, string> ReportValueDic
                = CReportContents.ReportValueDictionary(_tmpAppFile);

            for (int i = 0; i < _bookMarkItems.Count; i++)
            {
                if (null == _bookMarkItems[i] 
                    || BookMarkItem.eValueType.Count_Text == _bookMarkItems[i].ValueType)
                {
                    continue;
                }

                int nValueIndex = CReportContents.FindValueIndex(
                    _bookMarkItems[i].ParaName, ReportItemDic);
                if (0 > nValueIndex
                    || ReportValueDic.Count <= nValueIndex)
                {
                    continue;
                }

                _bookMarkItems[i].Text = ReportValueDic[nValueIndex];
            }
        }

        private void WriteRangeBookMarkItems(CReportBlockInfoCollection blockInfoLst)
        {
            foreach (CReportBlockInfo reportBlockInfo in blockInfoLst)
            {
                if (reportBlockInfo.HasGraphRange)
                {
                    WriteGraphRangeBlock(reportBlockInfo);
                }
            }
        }

        /// <summary>
        /// Finds the graph page span. Start is one past the page of the first graph bookmark; end
        /// is the page of the trailing bookmark, minus one when both gray and hole-line graphs
        /// print, and never below start. Example: pages 4 and 9 give start 5, end 9 and a count of
        /// 5; with both options, end becomes 8 and the count 4.
        /// </summary>
        private void WriteGraphRangeBlock(CReportBlockInfo reportBlockInfo)
        {
            if (null == _lstGraphBookMark || 0 >= _lstGraphBookMark.Count)
            {
                return;
            }
            // The first name belongs to the first graph; the last is the bookmark inserted after
            // the final graph.
            Aspose.Words.Bookmark beginBookMark = _wdDoc.Range.Bookmarks[_lstGraphBookMark[0]];
            Aspose.Words.Bookmark endBookMark = _wdDoc.Range.Bookmarks[_lstGraphBookMark[_lstGraphBookMark.Count-1]];

            if (null == beginBookMark || null == endBookMark )
            {
                return;
            }

            int nBeginPageIndex = GetPageIndexOfSection(beginBookMark.BookmarkEnd.ParentNode) + 1;
            int nEndPageIndex = GetPageIndexOfSection(endBookMark.BookmarkStart.ParentNode);

            if (_bIsPrintGrayGraph && _bIsPrintHoleLine )
            {
                nEndPageIndex--;
            }

            if (nEndPageIndex < nBeginPageIndex)
            {
                nEndPageIndex = nBeginPageIndex;
            }

            int nPageNum = nEndPageIndex - nBeginPageIndex + 1;

            foreach (BookMarkItem item in reportBlockInfo.Children)
            {
                string strText = "";
                // Only the three range names get text; other items in the block are left
                // untouched.
                if ( "GraphPagesNum" == item.InnerParaName )
                {
                    strText = nPageNum.ToString();
                }
                else if("GraphPageStart" == item.InnerParaName )
                {
                    strText = nBeginPageIndex.ToString();
                }
                else if ("GraphPageEnd" == item.InnerParaName)
                {
                    strText = nEndPageIndex.ToString();
                }
                
                if ( !string.IsNullOrEmpty(strText) )
                {
                    _wdBuilder.MoveToBookmark(item.BookMark);
                    _wdBuilder.Write(strText);
                }
            }
        }

        /*
         * 计算多余空行行数
         * 表格从指定行，递归搜索一个单元格都不为空的行时，停止搜索
         * 返回搜索到的一个单元格都不为空的上一行
         */
        private int CalculateBlankRowCount(Aspose.Words.Tables.Table objTable, int nStartRow)
        {
            // Counts consecutive rows from nStartRow whose cells are all empty after trimming
            // whitespace and cell-end marks, stopping at the first row with any text. Rows without
            // cells are passed over uncounted. Example: starting at row 3, blank rows 3 and 4
            // followed by text in row 5 give 2; a start at or past the row count gives 0.
            if (null == objTable.Rows || nStartRow >= objTable.Rows.Count)
            {
                return 0;
            }

            int iRowCount = objTable.Rows.Count;
            
            int iBlankRowIndex = 0;
            for ( int i = nStartRow; i < iRowCount; i++ )
            {
                Aspose.Words.Tables.CellCollection cells = objTable.Rows[i].Cells;
                if (null != cells && 0 < cells.Count)
                {
                    for ( int j = 0; j < cells.Count; j++)
                    {
                        if (!string.IsNullOrEmpty(cells[j].GetText().Trim().Trim('\a')))
                        {
                            return iBlankRowIndex;
                        }
                    }
                    iBlankRowIndex++;	
                }
            }

            return iBlankRowIndex;
        }

        /// <summary>
        /// Turns off header, footer and page numbers in the global print settings and copies the
        /// current section's margins. Each margin is the centimetre value times ten, truncated by
        /// the int cast (2.54 becomes 25).
        /// </summary>
        private void GetCurrentPageInfo()
        {
            App.PrintPageInfo.IsCheckHead = false;
            App.PrintPageInfo.IsCheckFoot = false;
            App.PrintPageInfo.IsPrintNumber = false;

            App.PrintPageInfo.LeftMargin = (int)(PrintPageInfo.PointsToCentimeters(_wdBuilder.PageSetup.LeftMargin) * 10);
            App.PrintPageInfo.TopMargin = (int)(PrintPageInfo.PointsToCentimeters(_wdBuilder.PageSetup.TopMargin) * 10);
            App.PrintPageInfo.RightMargin = (int)(PrintPageInfo.PointsToCentimeters(_wdBuilder.PageSetup.RightMargin) * 10);
            App.PrintPageInfo.BottomMargin = (int)(PrintPageInfo.PointsToCentimeters(_wdBuilder.PageSetup.BottomMargin) * 10); 
            App.PrintPageInfo.HeaderDistance = (int)(PrintPageInfo.PointsToCentimeters(_wdBuilder.PageSetup.HeaderDistance) * 10); 
            App.PrintPageInfo.FooterDistance = (int)(PrintPageInfo.PointsToCentimeters(_wdBuilder.PageSetup.FooterDistance) * 10);
        }

        /// <summary>
        /// Forces a page break before the paragraph holding the first graph bookmark, so the graphs
        /// start on a new page. Nothing changes when that bookmark is not directly in a paragraph
        /// or the break is already set.
        /// </summary>
        private void AdjustGraphPosition()
        {
            if ( null == _lstGraphBookMark || 0 >= _lstGraphBookMark.Count )
            {
                return;
            }
            Aspose.Words.Bookmark bookmark = _wdDoc.Range.Bookmarks[_lstGraphBookMark[0]];
            if (null == bookmark)
            {
                return;
            }

            Aspose.Words.Node node = bookmark.BookmarkStart.ParentNode;
            if (null == node || Aspose.Words.NodeType.Paragraph != node.NodeType )
            {
                return;
            }

            Aspose.Words.Paragraph par = node as Aspose.Words.Paragraph;
            if (null == par || par.ParagraphFormat.PageBreakBefore)
            {
                return;
            }

            par.ParagraphFormat.PageBreakBefore = true;
        }

        /// <summary>
        /// Ends the graph generator, clears the items and graph names, and restores the global
        /// print content. DoExportCustomReport calls it on both its outcomes.
        /// </summary>
        private void Dispose()
        {
            if (null != _reportGraphGenerater)
            {
                _reportGraphGenerater.Finished();
            }

            _bookMarkItems.Clear();

            App.PrintContentInfo.Copy(_printContentInfoBk);

            if (null != _lstGraphBookMark)
            {
                _lstGraphBookMark.Clear();
            }
        }

        /// <summary>
        /// Starts from the number of .doc files in the temporary folder and counts up until
        /// temp_N.doc is free. Example: three .doc files with temp_3.doc already present give
        /// temp_4.doc.
        /// </summary>
        private void ParseSaveDotPath()
        {
            string strTmpPath = App.TempPath;
            DirectoryInfo tmpDirInfo = new DirectoryInfo(strTmpPath);
            int nIndex = tmpDirInfo.GetFileSystemInfos("*.doc", SearchOption.TopDirectoryOnly).Length;
            while (File.Exists(strTmpPath + "\\temp" + string.Format("_{0:D}.doc", nIndex)))
            {
                nIndex++;
            }
            _strSavePath = strTmpPath + "\\temp" + string.Format("_{0:D}.doc", nIndex);
        }
    }
}
