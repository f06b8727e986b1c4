/*
 * Builds a Word report of hole measurement records as one or more tables and saves it to a doc or
 * docx path. ExportCountInfo checks the file extension, creates a new Aspose document and builder
 * in the inherited _wdDoc and _wdBuilder fields, and applies page setup from App.PrintPageInfo. It
 * then splits the list into tables of MaxTableRowsNum rows, header rows included, and passes them
 * to one of two drawing routines. Each routine draws its header only in the first table, fills
 * rows through a PrepareRowContext method and separates tables with page breaks. The style,
 * header, footer and page-number helpers use the same shared builder and read every setting from
 * App.PrintPageInfo, so a document must exist before they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows;
using System.Windows.Controls;
using GarroRa.Model;
using System.Windows.Media;
using Aspose.Words;
using Aspose.Words.Tables;
using System.Drawing.Printing;
using GarroRa.Model.Report;
using System.Diagnostics;

namespace GarroRa{
    /// <summary>
    /// All methods write through the builder's current position and formatting, which every call
    /// shares, so calls on one instance must not overlap; ExportCountInfo sets both fields to null
    /// when it finishes.
    /// </summary>
    public class ExportToWord : AsposeWordsEngine
    {
        private int _pagenum;
        private int _extRowCount;
        /// <summary>
        /// Table width in points that both layouts divide among their data columns; it keeps the
        /// value 210 until SetPageInfo replaces it with one computed from the print settings.
        /// </summary>
        private float _fGraphWidth = 210;
        private float _fGraphHeight = 297;
        protected float fPageCellWidth;
        protected float fPageCellHeight;
        /// <summary>
        /// Row count passed to CaculateGraphSizePoints; it starts at 4 and SetPageInfo replaces it
        /// with the result of CalcTableRowCount.
        /// </summary>
        private int _htablerowcount = 4;
        private bool _isResetGraphHeight = true;
        /// <summary>
        /// Ten temporary bitmap paths under App.TempPath, filled in by the constructor.
        /// </summary>
        private string[] tmpfilePathArr = new string[10];
        protected string szPilePicPath = "";
        public ExportToWord()
        {
            szPilePicPath = App.TempPath + "\\myAnlePilePic.bmp";
            // Only the folder is created; the paths built here and below are plain strings, and no
            // file is written.
            if (!Directory.Exists(App.TempPath))
            {
                Directory.CreateDirectory(App.TempPath);
            }
            for (int i = 0; i < 10; i++)
            {
                // For i = 0 this gives \img_1.bmp and for i = 9 \img_10.bmp, so the names are
                // numbered from 1.
                string szLocalPath = "\\img_" + (i + 1).ToString() + ".bmp";
                tmpfilePathArr[i] = App.TempPath + szLocalPath;
            }
        }

        /// <summary>
        /// Returns false without touching any file when the name does not end in doc, DOC, docx or
        /// DOCX, or when the list is null or empty. Otherwise it builds a new document, writes
        /// every table, saves it and returns true. Exceptions from saving are not caught and reach
        /// the caller.
        /// </summary>
        public bool ExportCountInfo(string fileName, int nReportMode, List<sCrossSectionInfo> Lst)
        {
            if (!CheckExtNameVaild(fileName))
            {
                return false;
            }


            if (Lst == null || Lst.Count == 0)
            {
                return false;
            }
            // Each export starts from a new document and builder, independent of any earlier
            // CreateDocument call.
            _wdDoc = new Aspose.Words.Document();
            _wdBuilder = new Aspose.Words.DocumentBuilder(_wdDoc);

            SetPageSetup(_wdBuilder);
            SetPageInfo();
            int nMaxTableRows = App.PrintPageInfo.MaxTableRowsNum;
            // Ceiling division over records plus the first table's header rows: 25 records, a
            // one-row header and 10 rows per table give 26, so nTable becomes 3.
            int nHeadRows = (nReportMode == 0) ? 3 : 1;
            int nTable = (Lst.Count + nHeadRows) / nMaxTableRows;
            if ((Lst.Count + nHeadRows) % nMaxTableRows != 0)
            {
                nTable++;
            }

            //注意：表格的宽度
            _wdBuilder.MoveToDocumentStart();
            // Mode 0 draws the layout with a three-row merged header and 11 columns; any other
            // value draws the layout with a one-row header and 12 columns.
            if (nReportMode == 0)

                DrawCountInfo1(nTable, nMaxTableRows, Lst);

            else
                DrawCountInfo2(nTable, nMaxTableRows, Lst);

            // The save format follows the extension: docx names get the Open XML format, and doc
            // names the binary Word 97-2003 format.
            _wdDoc.Save(fileName, SaveFormatOf(fileName));
            // Once these fields are cleared, helpers that check for null, such as
            // InitializedStyle, do nothing until a new document is made.
            _wdBuilder = null;
            _wdDoc = null;
            return true;
        }
        /// <summary>
        /// Writes the three header rows of layout 1 into the table the caller has started and uses
        /// the captions in order through nIndex. A caption goes only into a cell that starts a
        /// merge or stands alone, never into a cell merged into a previous one.
        /// </summary>
        private void  DrawCountInfo1HeaderTable()
        {
            // Row 1 takes captions 0-4 (columns 1-4, then column 5 spanning columns 5-11). Row 2
            // takes caption 5 at column 5, caption 6 at column 6 spanning columns 6-8, then
            // captions 7, 8 and 9 at columns 9-11. Row 3 takes captions 10-13 at columns 6-9, so
            // all 14 are used.
            string[] Headstr = new string[] { "序号", "孔(槽)号", "检测\n时间", "设计\n孔(槽)深\n(m)", "测孔(槽)结果", "实测\n孔(槽)深\n(m)", 
             "孔(槽)径", "孔(槽)斜", "垂直度%", "孔(槽)底沉渣(cm)" ,"D最大\n（mm）", "D最小\n（mm）", "D平均\n（mm）", "偏心距(cm)", };
            int nColumnCount = 11;
            // The first two columns are fixed at 23 points, 46 in all, and the other nine share
            // the rest of the width SetPageInfo computed from the print settings.
            double width = (_fGraphWidth - 46) * 1.0 / (nColumnCount - 2);
            int nIndex = 0;
            for (int row = 1; row <= 3; row++)
            {
                for (int col = 1; col <= nColumnCount; col++)
                {
                    Cell cell = _wdBuilder.InsertCell();

                    cell.CellFormat.Borders.LineStyle = LineStyle.Single;
                    cell.CellFormat.Borders.Color = System.Drawing.Color.Black;
                    if (col <= 2)
                    {

                        cell.CellFormat.PreferredWidth = PreferredWidth.FromPoints(23);
                    }
                    else
                    {

                        cell.CellFormat.PreferredWidth = PreferredWidth.FromPoints(width);
                    }
                    cell.CellFormat.VerticalAlignment = CellVerticalAlignment.Center;

                    // Row and paragraph formats are builder settings applied to the row being
                    // built, so setting them in each cell before EndRow keeps every row at least
                    // 28 points high with centred text.
                    _wdBuilder.RowFormat.HeightRule = HeightRule.AtLeast;
                    _wdBuilder.RowFormat.Height = 28;
                    _wdBuilder.ParagraphFormat.LineSpacing = 1.5;
                    _wdBuilder.ParagraphFormat.LineSpacingRule = LineSpacingRule.AtLeast;
                    _wdBuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                    // Columns 1-4 span all three rows: the caption goes in row 1, and rows 2 and 3
                    // merge upward into it.
                    if (row == 1 && col >= 1 && col <= 4)
                    {
                        cell.CellFormat.VerticalMerge = CellMerge.First;
                        cell.CellFormat.HorizontalMerge = CellMerge.None;
                        _wdBuilder.Write(Headstr[nIndex++]);
                    }
                    else if (row >= 2 && col >= 1 && col <= 4)
                    {
                        cell.CellFormat.VerticalMerge = CellMerge.Previous;
                        cell.CellFormat.HorizontalMerge = CellMerge.None;

                    }
                    else if (row == 1 && col == 5)
                    {
                        // Row 1 column 5 starts a horizontal merge that columns 6-11 join, so one
                        // caption runs across them.
                        cell.CellFormat.HorizontalMerge = CellMerge.First;
                        cell.CellFormat.VerticalMerge = CellMerge.None;
                        _wdBuilder.Write(Headstr[nIndex++]);
                    }
                    else if (row == 1 && col > 5)
                    {
                        cell.CellFormat.HorizontalMerge = CellMerge.Previous;
                        cell.CellFormat.VerticalMerge = CellMerge.None;
                    }
                    else if (row == 2 && col == 6)
                    {
                        // In row 2, columns 6-8 merge into one caption cell above the three
                        // diameter columns of row 3.
                        cell.CellFormat.HorizontalMerge = CellMerge.First;
                        cell.CellFormat.VerticalMerge = CellMerge.None;
                        _wdBuilder.Write(Headstr[nIndex++]);

                    }
                    else if (row == 2 && (col == 7 || col == 8))
                    {
                        cell.CellFormat.HorizontalMerge = CellMerge.Previous;
                        cell.CellFormat.VerticalMerge = CellMerge.None;

                    }
                    else if (row == 2 && (col == 5 || col == 10 || col == 11))
                    {
                        // Columns 5, 10 and 11 start a vertical merge in row 2 that row 3 joins.
                        cell.CellFormat.VerticalMerge = CellMerge.First;
                        cell.CellFormat.HorizontalMerge = CellMerge.None;
                        _wdBuilder.Write(Headstr[nIndex++]);

                    }
                    else if (row == 3 && (col == 5 || col == 10 || col == 11))
                    {
                        cell.CellFormat.VerticalMerge = CellMerge.Previous;
                        cell.CellFormat.HorizontalMerge = CellMerge.None;

                    }
                    else
                    {
                        // Every remaining cell is unmerged and takes the next caption: row 2
                        // column 9 and row 3 columns 6-9.
                        cell.CellFormat.HorizontalMerge = CellMerge.None;
                        cell.CellFormat.VerticalMerge = CellMerge.None;
                        _wdBuilder.Write(Headstr[nIndex++]);
                    }
                }
                _wdBuilder.EndRow();
            }
        }
        /// <summary>
        /// Writes the single header row of layout 2, with one caption per column and no merging.
        /// </summary>
        private void DrawCountInfo2HeaderTable()
        {
            int nWidth = (int)Math.Ceiling(_fGraphWidth);
            string[] Headstr = new string[] {"序号","孔(槽)号" ,"成孔(槽)\n日期", "测试\n日期", "设计\n孔(槽)深\n(m)", "实测\n孔(槽)深\n(m)", 
            "设计\n孔(槽)径\n(mm)", "最大\n孔(槽)径\n(mm)", "最小\n孔(槽)径\n(mm)", "平均\n孔(槽)径\n(mm)","沉渣\n厚度\n(cm)","垂直\n度\n%" };
            int nColumnCount = 12;
            // Two 20-point columns take 40 points and the other ten share the rest. The width is
            // rounded up first.
            double width = (nWidth - 40) * 1.0 / (nColumnCount - 2);
            for (int col = 0; col < nColumnCount; col++)
            {
                Cell cell = _wdBuilder.InsertCell();

                cell.CellFormat.Borders.LineStyle = LineStyle.Single;
                cell.CellFormat.Borders.Color = System.Drawing.Color.Black;
                if (col < 2)
                {
                    cell.CellFormat.PreferredWidth = PreferredWidth.FromPoints(20);
                }
                else
                {
                    cell.CellFormat.PreferredWidth = PreferredWidth.FromPoints(width);
                }
                cell.CellFormat.VerticalAlignment = CellVerticalAlignment.Center;

                _wdBuilder.RowFormat.HeightRule = HeightRule.AtLeast;
                _wdBuilder.RowFormat.Height = 28;
                _wdBuilder.ParagraphFormat.LineSpacing = 1.5;
                _wdBuilder.ParagraphFormat.LineSpacingRule = LineSpacingRule.AtLeast;
                _wdBuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                cell.CellFormat.HorizontalMerge = CellMerge.None;
                cell.CellFormat.VerticalMerge = CellMerge.None;
                _wdBuilder.Write(Headstr[col]);
            }
            _wdBuilder.EndRow();
        }
        /// <summary>
        /// Draws pageTotal tables of layout 1, each after an empty paragraph, and fills rows from
        /// Lst in order through nCount, which carries over from one table to the next. Filling
        /// stops as soon as the list runs out, so the last table may be shorter.
        /// </summary>
        private void DrawCountInfo1(int pageTotal, int pagelineCount, List<sCrossSectionInfo> Lst)
        {
            int nCount = 0;

            string[] sLineText = new string[11];

            // Uses the same width as the header, so data cells line up under the header cells.
            double width = (_fGraphWidth - 46) * 1.0 / 9;
            for (int i = 0; i < pageTotal; i++)
            {
                _wdBuilder.InsertBreak(BreakType.ParagraphBreak);

                _wdBuilder.StartTable();//表格

                // Only the first table has a header, and its three rows count toward
                // pagelineCount: with 20 rows per table, the first holds 17 records and later
                // tables hold 20.
                if (i == 0)
                    DrawCountInfo1HeaderTable();
                for (int row = ((i == 0) ? 3 : 0); row < pagelineCount; row++)
                {

                    if (nCount >= Lst.Count)
                        break;
                    // Column 0 shows the record's position in Lst, so the first record is numbered
                    // 0.
                    sLineText[0] = nCount.ToString();
                    // One buffer is refilled for each record, and columns 1-10 are all
                    // overwritten, so no text carries over from the previous record.
                    PrepareRowContext1(ref sLineText, Lst[nCount]);
                    for (int col = 0; col < 11; col++)
                    {
                        Cell cell = _wdBuilder.InsertCell();

                        cell.CellFormat.Borders.LineStyle = LineStyle.Single;
                        cell.CellFormat.Borders.Color = System.Drawing.Color.Black;
                        if (col < 2)
                        {
                            cell.CellFormat.PreferredWidth = PreferredWidth.FromPoints(23);//设置行宽
                        }
                        else
                        {
                            cell.CellFormat.PreferredWidth = PreferredWidth.FromPoints(width);//设置行宽
                        }
                        cell.CellFormat.VerticalAlignment = CellVerticalAlignment.Center;
                        cell.CellFormat.HorizontalMerge = CellMerge.None;
                        cell.CellFormat.VerticalMerge = CellMerge.None;
                        _wdBuilder.Write(sLineText[col]);

                        _wdBuilder.RowFormat.HeightRule = HeightRule.AtLeast;
                        _wdBuilder.RowFormat.Height = 28;
                        _wdBuilder.ParagraphFormat.LineSpacing = 1.5;
                        _wdBuilder.ParagraphFormat.LineSpacingRule = LineSpacingRule.AtLeast;
                        _wdBuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                    }
                    _wdBuilder.EndRow();
                    nCount++;
                }
                _wdBuilder.EndTable();

                _wdBuilder.InsertBreak(BreakType.ParagraphBreak);
                // A page break follows every table except the last, so the document does not end
                // with an empty page.
                if (i < pageTotal - 1)
                    _wdBuilder.InsertBreak(BreakType.PageBreak);
            }
            sLineText = null;
        }

        /// <summary>
        /// Fills columns 1-10 of a layout 1 row; the caller sets column 0, and column 10 is left
        /// blank. Depths keep two decimals (12.5 becomes 12.50), diameters are rounded to whole
        /// numbers (1203.6 becomes 1204), and eccentricity keeps one decimal.
        /// </summary>
        private void PrepareRowContext1(ref string[] sLineText, sCrossSectionInfo csinfo)
        {
            sLineText[1] = csinfo.boltNumber;
            sLineText[2] = csinfo.TestDate;
            sLineText[3] = csinfo.designDeepth.ToString("0.00");
            sLineText[4] = csinfo.originDeepth.ToString("0.00");
            sLineText[5] = csinfo.maxDiameter.ToString("0");
            sLineText[6] = csinfo.minDiameter.ToString("0");
            sLineText[7] = csinfo.avgDiameter.ToString("0");
            sLineText[8] = csinfo.maxEccentricity.ToString("0.0");
            sLineText[9] = csinfo.maxVerticalDegree.ToString("0.00");
            sLineText[10] = "";

        }
        /// <summary>
        /// Fills columns 1-11 of a layout 2 row, so the array must hold at least 12 entries. Column
        /// 10 stays empty, and the vertical degree goes last with two decimals.
        /// </summary>
        private void PrepareRowContext2(ref string[] sLineText, sCrossSectionInfo csinfo)
        {
            sLineText[1] = csinfo.boltNumber;
            sLineText[2] = csinfo.perfusionDate;
            sLineText[3] = csinfo.TestDate;
            sLineText[4] = csinfo.designDeepth.ToString("0.00");
            sLineText[5] = csinfo.originDeepth.ToString("0.00");
            sLineText[6] = csinfo.designDiameter.ToString("0");
            sLineText[7] = csinfo.maxDiameter.ToString("0");
            sLineText[8] = csinfo.minDiameter.ToString("0");
            sLineText[9] = csinfo.avgDiameter.ToString("0");
            sLineText[10] = "";
            sLineText[11] = csinfo.maxVerticalDegree.ToString("0.00");
        }

        /// <summary>
        /// Works like DrawCountInfo1 but with 12 columns and a one-row header, so the first table
        /// starts counting at 1 and holds pagelineCount - 1 records.
        /// </summary>
        private void DrawCountInfo2(int pageTotal, int pagelineCount, List<sCrossSectionInfo> Lst)
        {
            int nCount = 0;

            string[] sLineText = new string[12];

            double width = (_fGraphWidth - 40) * 1.0 / 10;
            for (int i = 0; i < pageTotal; i++)
            {
                _wdBuilder.InsertBreak(BreakType.ParagraphBreak);

                _wdBuilder.StartTable();//表格

                if (i == 0)
                    DrawCountInfo2HeaderTable();
                for (int row = ((i != 0) ? 0 : 1); row < pagelineCount; row++)
                {
                    if (nCount >= Lst.Count)
                        break;
                    sLineText[0] = nCount.ToString();
                    PrepareRowContext2(ref sLineText, Lst[nCount]);
                    for (int col = 0; col < 12; col++)
                    {
                        Cell cell = _wdBuilder.InsertCell();
                        cell.CellFormat.Borders.LineStyle = LineStyle.Single;
                        cell.CellFormat.Borders.Color = System.Drawing.Color.Black;
                        if (col < 2)
                        {
                            cell.CellFormat.PreferredWidth = PreferredWidth.FromPoints(20);//设置行宽
                        }
                        else
                        {
                            cell.CellFormat.PreferredWidth = PreferredWidth.FromPoints(width);//设置行宽
                        }
                        cell.CellFormat.VerticalAlignment = CellVerticalAlignment.Center;
                        cell.CellFormat.HorizontalMerge = CellMerge.None;
                        cell.CellFormat.VerticalMerge = CellMerge.None;
                        _wdBuilder.Write(sLineText[col]);

                        _wdBuilder.RowFormat.HeightRule = HeightRule.AtLeast;
                        _wdBuilder.RowFormat.Height = 28;
                        _wdBuilder.ParagraphFormat.LineSpacing = 1.5;
                        _wdBuilder.ParagraphFormat.LineSpacingRule = LineSpacingRule.AtLeast;
                        _wdBuilder.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                    }
                    _wdBuilder.EndRow();
                    nCount++;
                }
                _wdBuilder.EndTable();

                _wdBuilder.InsertBreak(BreakType.ParagraphBreak);
                if (i < pageTotal - 1)
                    _wdBuilder.InsertBreak(BreakType.PageBreak);
            }
            sLineText = null;
        }

        //创建新文档
        public bool CreateDocument()
        {
            if (!base.CreateDocument(""))
                return false;
            InitializedStyle();
            return true;
        }

        /// <summary>
        /// 设置打印纸张信息
        /// </summary>
        /// <param name="builder"></param>
        protected void SetPageSetup(DocumentBuilder builder)
        {
            // Each stored margin and distance is divided by 10 before CentimetersToPoints, so the
            // settings hold ten times the centimetre value.
            builder.PageSetup.PaperSize = Aspose.Words.PaperSize.A4;

            builder.PageSetup.TopMargin = PrintPageInfo.CentimetersToPoints(App.PrintPageInfo.TopMargin / 10.0);
            builder.PageSetup.LeftMargin = PrintPageInfo.CentimetersToPoints(App.PrintPageInfo.LeftMargin / 10.0);
            builder.PageSetup.BottomMargin = PrintPageInfo.CentimetersToPoints(App.PrintPageInfo.BottomMargin / 10.0);
            builder.PageSetup.RightMargin = PrintPageInfo.CentimetersToPoints(App.PrintPageInfo.RightMargin / 10.0);

            builder.PageSetup.FooterDistance = PrintPageInfo.CentimetersToPoints(App.PrintPageInfo.FooterDistance / 10);
            builder.PageSetup.HeaderDistance = PrintPageInfo.CentimetersToPoints(App.PrintPageInfo.HeaderDistance / 10);

            // With the line-grid layout, LinesPerPage from the settings sets how many text lines
            // each page is laid out with.
            builder.PageSetup.LayoutMode = Aspose.Words.SectionLayoutMode.LineGrid;
            builder.PageSetup.LinesPerPage = App.PrintPageInfo.LineNumberPerPage;

        }
        /// <summary>
        /// Passes the path to the shell as the process file name, so the file opens in a maximised
        /// window in whatever program is registered for its type. The method returns right after
        /// starting the process.
        /// </summary>
        protected void OpenCurWord(string wordPath)
        {
            Process P = new Process();
            P.StartInfo.FileName = wordPath;
            P.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
            P.Start();
        }
        /// <summary>
        /// Checks the ending with IndexOf from a start index: searching from nLen - 3 can only find
        /// "doc" in the last three characters, and searching from nLen - 4 only "docx" in the last
        /// four. For "a.docx" (length 6), the "doc" search over "ocx" fails and the "docx" search
        /// from index 2 succeeds. Only all-lower or all-upper endings match.
        /// </summary>
        protected bool CheckExtNameVaild(string fileName)
        {
            int nLen = fileName.Length;
            if ((fileName.IndexOf("doc", nLen - 3)) != -1 || fileName.IndexOf("DOC", nLen - 3) != -1 ||
                fileName.IndexOf("docx", nLen - 4) != -1 || fileName.IndexOf("DOCX", nLen - 4) != -1)
                return true;
            return false;
        }
        /// <summary>
        /// The save format that the file name's extension asks for: Docx for docx names, else Doc.
        /// </summary>
        protected static SaveFormat SaveFormatOf(string fileName)
        {
            return fileName.EndsWith("docx", StringComparison.OrdinalIgnoreCase) ? SaveFormat.Docx : SaveFormat.Doc;
        }
        /// <summary>
        /// Returns at once when there is no document or builder. It reuses a style named
        /// ixremexTableStyle if the document already has one, otherwise it adds a copy of TableNormal
        /// under that name, so calling it twice never adds the style twice. The Normal style is
        /// reset on every call.
        /// </summary>
        protected void InitializedStyle()
        {
            if (_wdDoc == null || _wdBuilder == null)
                return;

            _tableStyle = null;
            string strCustomStyleName = "ixremexTableStyle";
            StyleCollection allstyles = _wdDoc.Styles;
            if ((allstyles != null) && allstyles.Count > 0)
            {
                foreach (Aspose.Words.Style mystyle in allstyles)
                {
                    if (string.Compare(mystyle.Name, strCustomStyleName) == 0)
                    {
                        _tableStyle = mystyle;
                        break;
                    }
                }
            }
            _wdDoc.Styles[StyleIdentifier.Normal].Font.Name = App.PrintPageInfo.NormalFontName;
            _wdDoc.Styles[StyleIdentifier.Normal].Font.Size = App.PrintPageInfo.NormalFontSize;
            // With the Multiple rule, Aspose reads LineSpacing in points where 12 means one line,
            // so a font size of 12 gives single spacing and 10.5 gives 0.875 lines.
            _wdDoc.Styles[StyleIdentifier.Normal].ParagraphFormat.LineSpacingRule = LineSpacingRule.Multiple;
            _wdDoc.Styles[StyleIdentifier.Normal].ParagraphFormat.LineSpacing = App.PrintPageInfo.NormalFontSize;
            if (_tableStyle == null)
            {
                _tableStyle = _wdDoc.Styles.AddCopy(_wdDoc.Styles[StyleIdentifier.TableNormal]);

                _tableStyle.Name = strCustomStyleName;

                _tableStyle.ParagraphFormat.Alignment = ParagraphAlignment.Left;
                _tableStyle.ParagraphFormat.LineSpacingRule = LineSpacingRule.Multiple;
                _tableStyle.ParagraphFormat.LineSpacing = App.PrintPageInfo.TableFontSize;
                _tableStyle.Font.Size = App.PrintPageInfo.TableFontSize;
                _tableStyle.Font.Name = App.PrintPageInfo.TableFontName;
            }
        }
        //初始化一些页面参数
        //根据设置，计算出文档每页分为多少表格
        protected void SetPageInfo()
        {
            // The row count must be set first because CaculateGraphSizePoints takes it as input.
            // The width it writes is what the drawing code divides among columns, so this must run
            // before drawing to take effect.
            _htablerowcount = App.PrintContentInfo.CalcTableRowCount(false);
            App.PrintPageInfo.CaculateGraphSizePoints(_htablerowcount, out _fGraphWidth, out _fGraphHeight);
        }

        //页眉和页脚
        protected void HeadersFooters()
        {
            // Nothing is changed when the header, the footer and the page number are all off.
            if (!App.PrintPageInfo.ShouldPrintHeader && !App.PrintPageInfo.ShouldPrintFooter
                && !App.PrintPageInfo.IsPrintNumber)
                return;

            // Only the first section gets the header and footer; the tables stay in one section
            // because page breaks, not section breaks, separate them.
            _wdBuilder.MoveToSection(0);

            InsertHeaders();
            InsertFooters();
            _wdBuilder.MoveToDocumentEnd();
            // Layout is updated before fields so that the page and page-count fields inserted by
            // InsertPageNumber get real values.
            _wdDoc.UpdatePageLayout();
            _wdDoc.UpdateFields();
        }
        /// <summary>
        /// Writes into the primary footer. When the footer text and the page number have the same
        /// position index, they share one alignment. Otherwise both go on one left-aligned line,
        /// padded with strings from GetBlankString and ordered by position index. When only one is
        /// enabled, it gets its own alignment.
        /// </summary>
        private void InsertFooters()
        {
            if (!App.PrintPageInfo.ShouldPrintFooter && !App.PrintPageInfo.IsPrintNumber)
                return;

            // The font is set between PopFont and PushFont, so the footer font is the one saved on
            // the builder's font stack. It is set before moving into the footer so that the text
            // written there uses it.
            _wdBuilder.PopFont();
            _wdBuilder.Font.Size = App.PrintPageInfo.FootHeight;
            _wdBuilder.Font.Name = App.PrintPageInfo.GetFontName(App.PrintPageInfo.FootFontIndex);
            _wdBuilder.PushFont();
            _wdBuilder.MoveToHeaderFooter(HeaderFooterType.FooterPrimary);

            if (App.PrintPageInfo.ShouldPrintFooter && App.PrintPageInfo.IsPrintNumber)//页眉和页脚都显示
            {
                if (App.PrintPageInfo.FootPosIndex == App.PrintPageInfo.NumberPosIndex)//位置和对齐方式都一样
                {
                    _wdBuilder.ParagraphFormat.Alignment = IntConvertAlignment(App.PrintPageInfo.FootPosIndex);
                    // Writeln ends the paragraph, so the page number goes on the line below the
                    // footer text.
                    _wdBuilder.Writeln(App.PrintPageInfo.FootContent);
                    InsertPageNumber();
                }
                else//页脚的位置 不在同一行，在同一行的话有空格区分
                {
                    _wdBuilder.ParagraphFormat.Alignment = ParagraphAlignment.Left;
                    string leftStr = "";
                    string rightStr = "";
                    App.PrintPageInfo.GetBlankString(out leftStr, out rightStr);//页码的显示位置为第一个 如:  页码     Footer          页码
                    _wdBuilder.Write(leftStr);
                    if (App.PrintPageInfo.NumberPosIndex < App.PrintPageInfo.FootPosIndex)//页码排在前面
                    {
                        InsertPageNumber();
                        _wdBuilder.Write(rightStr);
                        _wdBuilder.Write(App.PrintPageInfo.FootContent);
                    }
                    else//页脚排在前面
                    {
                        _wdBuilder.Write(App.PrintPageInfo.FootContent);
                        InsertPageNumber();
                        _wdBuilder.Write(rightStr);
                    }
                }
            }
            else if (App.PrintPageInfo.ShouldPrintFooter)//只显示页脚
            {
                _wdBuilder.ParagraphFormat.Alignment = IntConvertAlignment(App.PrintPageInfo.FootPosIndex);
                _wdBuilder.Write(App.PrintPageInfo.FootContent);
            }
            else if (App.PrintPageInfo.IsPrintNumber)//只显示页码
            {
                _wdBuilder.ParagraphFormat.Alignment = IntConvertAlignment(App.PrintPageInfo.NumberPosIndex);
                InsertPageNumber();
            }
        }

        /// <summary>
        /// Wraps a PAGE field in text chosen by PageNumType: 1 gives .3., 2 gives -3-, and 3 gives
        /// 第3页. Type 4 adds 共, a NUMPAGES field and 页, for example 第3页共5页, and any other value
        /// gives the bare number. The fields show numbers once they are updated, as HeadersFooters
        /// does.
        /// </summary>
        private void InsertPageNumber()
        {
            string szLeft = "";
            string szRight = "";
            if (1 == App.PrintPageInfo.PageNumType)
            {
                szLeft = szRight = ".";
            }
            else if (2 == App.PrintPageInfo.PageNumType)
            {
                szLeft = szRight = "-";
            }
            else if (3 == App.PrintPageInfo.PageNumType
                || 4 == App.PrintPageInfo.PageNumType)
            {
                szLeft = "第";
                szRight = "页";
            }

            if (!string.IsNullOrEmpty(szLeft))
                _wdBuilder.Write(szLeft);
            _wdBuilder.InsertField("Page");
            if (!string.IsNullOrEmpty(szRight))
                _wdBuilder.Write(szRight);
            if (4 == App.PrintPageInfo.PageNumType)
            {
                _wdBuilder.Write("共");
                _wdBuilder.InsertField("NumPages");
                _wdBuilder.Write("页");
            }
        }
        private void InsertHeaders()
        {
            // Only runs when headers are on. PopFont followed by PushFont resets the builder font
            // to the saved one before the header's alignment, size and font are applied.
            if (App.PrintPageInfo.ShouldPrintHeader)
            {
                _wdBuilder.MoveToHeaderFooter(HeaderFooterType.HeaderPrimary);
                _wdBuilder.PopFont();
                _wdBuilder.PushFont();
                _wdBuilder.ParagraphFormat.Alignment
                    = IntConvertAlignment(App.PrintPageInfo.HeadPosIndex);
                _wdBuilder.Font.Size = App.PrintPageInfo.HeadHeight;
                _wdBuilder.Font.Name = App.PrintPageInfo.GetFontName(App.PrintPageInfo.HeadFontIndex);
                _wdBuilder.Write(App.PrintPageInfo.HeadContent);
            }

        }
        //计算一页包含的行
        private int getTotalRowPerPage()
        {
            // The usable height is divided by 6.5, rounded to the nearest whole number by adding
            // 0.5 before truncating, and 2 is subtracted. With a height of 297 and margins of 25
            // each, 247 / 6.5 = 38, adding 0.5 and truncating gives 38, and the result is 36.
            int totalRows = (int)((App.PrintPageInfo.PageHeight
                - App.PrintPageInfo.TopMargin - App.PrintPageInfo.BottomMargin) / 6.5 + 0.5) - 2;
            return totalRows; 
        }

    }
}
