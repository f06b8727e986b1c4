/*
 * Writes experiment results to .xlsx workbooks with Aspose.Cells, in two layouts. DoExportToExcel
 * first lays out per-profile summary blocks (title, headings, max/min/avg rows). It then appends
 * each profile's hole-line rows below them; the two writers share the workbook, sheet and styles
 * through fields and pass the current row by reference. ExportSingleDeep instead writes one column
 * per profile containing the raw samples at the selected depth, with a sample-index column on the
 * left. Both methods build a new workbook on each call and save it to the given path.
 */
using System;
using System.Linq;
using Aspose.Cells;

namespace GarroRa
{
    public class ExportToExcel
    {
        /// <summary>
        /// Set again by each export method before its helpers run; WriteTableHeader and
        /// WriteTableValue depend on them being set.
        /// </summary>
        private Workbook book;
        private Worksheet sheet;
        private Style cellStyle;
        private Style cellTitleStyle;
        private string outfilepath;


        public ExportToExcel()
        {

        }

        /// <summary>
        /// Writes a new sheet with the header blocks first and the value rows after them, then
        /// saves the file as Xlsx.
        /// </summary>
        public void DoExportToExcel(string filename)
        {
            outfilepath = filename;

            book = new Workbook();
            sheet = book.Worksheets[0];

            cellTitleStyle = new Style();
            cellTitleStyle.HorizontalAlignment = TextAlignmentType.Center;
            cellTitleStyle.Font.Name = "宋体";
            cellTitleStyle.Font.Size = 14;
            cellTitleStyle.Font.IsBold = true;

            cellStyle = new Style();
            cellStyle.HorizontalAlignment = TextAlignmentType.Center;//文字居中
            cellStyle.Font.Name = "宋体";//文字字体
            cellStyle.Font.Size = 9;//文字大小

            int row = 0;

            // After the header, row points at the first free row, where WriteTableValue starts.
            WriteTableHeader(ref row);

            WriteTableValue(ref row);
            
            book.Save(outfilepath, SaveFormat.Xlsx);
        }

        private void WriteTableHeader(ref int row)
        {
            // One title per profile, picked by the profile index.
            string[] headername = {"X", "X'", "Y", "Y'"};
            string[] baseheader = new string[] { "测点", "检测深度(m)", "实测孔(槽)径(m)" };
            string[] valueheadername = { "最大值", "最小值", "平均值" };
            string[] valueformat = { "0.00", "0.000", "0.0" };

            int col = 0; 

            // Each profile owns three columns starting at i * 3; for example, profile 1 fills
            // columns 3, 4 and 5.
            for (int i = 0; i < (int)ConstFactor.Profile_count; ++i)
            {
                // Every block restarts at row 0 so the blocks sit side by side, and after the last
                // block row is left at 5.
                row = 0;
                sheet.Cells.Merge(row, i * 3, 1, 3);//横向合并单元格
                Cell cell = sheet.Cells[0, i * 3];
                cell.PutValue(headername[i]);
                cell.SetStyle(cellTitleStyle);//设置单元格样式

                row++;

                ProfileDataCollections profiledata = App.myAppFile.ExperimentData.ProfileDataLst[i];
                // j = 0 writes the column headings; j = 1, 2 and 3 write the max, min and average
                // rows, each labelled in the block's first column.
                for (int j = 0; j < 4; ++j)
                {
                    if (j > 0)
                    {
                        col = i * 3;
                        cell = sheet.Cells[row, col];
                        cell.PutValue(valueheadername[j-1]);
                        cell.SetStyle(cellStyle);
                    }
                    // k = 0 fills the depth column from VoiceAD[3] with format "0.00", and k = 1
                    // fills the diameter column from VoiceAD[1] with format "0.000", following (1
                    // - k) * 2 + 1.
                    for (int k = 0; k < 2; ++k)
                    {
                        String cellvalue = "";
                        switch (j)
                        { 
                            case 0: cellvalue = baseheader[k + 1];break;
                            case 1: cellvalue = profiledata.VoiceAD[(1 - k) * 2 + 1].MaxValue.ToString(valueformat[k]);break;
                            case 2: cellvalue = profiledata.VoiceAD[(1 - k) * 2 + 1].MinValue.ToString(valueformat[k]); break;
                            case 3: cellvalue = profiledata.VoiceAD[(1 - k) * 2 + 1].AvgValue.ToString(valueformat[k]); break;
                            default: cellvalue = ""; break;
                        }
                        col = i * 3 + k + 1;
                        cell = sheet.Cells[row, col];
                        cell.PutValue(cellvalue);
                        cell.SetStyle(cellStyle);
                    }
                    row++;
                }
            }
        }

        private void WriteTableValue(ref int row)
        {
           // All profiles start their value rows at the row handed in, so their columns line up.
           int row1 = row;

           int col = 0;
           string[] baseheader = new string[] { "测点", "检测深度(m)", "实测孔(槽)径(m)" };

           for (int i = 0; i < (int)ConstFactor.Profile_count; i++)
            {
                ProfileDataCollections profiledata = App.myAppFile.ExperimentData.ProfileDataLst[i];
                // A profile with no hole lines is skipped entirely, and its three columns stay
                // empty below the header.
                if (profiledata == null || profiledata.HoleLineLst == null || profiledata.HoleLineLst.Count == 0)
                {
                    continue;
                }

                // Each profile restarts at the shared start row; when the method returns, row
                // holds the end of the last profile written.
                row = row1;
                for (int j = 0; j < 3; j++)
                {
                    col = i * 3 + j;
                    Cell cell = sheet.Cells[row, col];
                    cell.PutValue(baseheader[j]);
                    cell.SetStyle(cellStyle);
                }

                row++;
                int nar = profiledata.HoleLineLst.Count ;
                for (int k = 0; k < nar; ++k)
                {
                    HoleLineData pdata = profiledata.HoleLineLst[k];
                    // A null entry is skipped without advancing row, so no blank row is left for
                    // it.
                    if (pdata == null) continue;
                    String svalue = "";
                    for (int j = 0; j < 3; ++j)
                    {
                        switch (j)
                        {
                            case 0: svalue = pdata.Num.ToString(); break;
                            case 1: 
                                float depth = pdata.DeepValue;
                                svalue = depth.ToString("0.00"); break;
                            // HoleLineM is divided by ConstFactor.Kilo before being shown with
                            // three decimals.
                            case 2: svalue = (pdata.HoleLineM / (int)ConstFactor.Kilo).ToString("0.000"); break;
                            default: svalue = ""; break;
                        }

                        col = i * 3 + j;
                        Cell cell = sheet.Cells[row, col];
                        cell.PutValue(svalue);
                        cell.SetStyle(cellStyle);
                    }
                    row++;
                }
            }
        }

        public void ExportSingleDeep(string filename)
        {
            // Returns without creating a file when there is no experiment data, when profile 0 has
            // no element list, or when SelectedIndex is outside that list.
            if (App.myAppFile == null || App.myAppFile.ExperimentData == null)
            {
                return;
            }

            ProfileDataCollections pCol = App.myAppFile.ExperimentData[0];
            if (pCol == null || pCol.DataElementLst == null)
            {
                return;
            }

            if (App.myAppFile.SelectedIndex < 0 || App.myAppFile.SelectedIndex >= pCol.DataElementLst.Count)
            {
                return;
            }

            outfilepath = filename;

            book = new Workbook();
            sheet = book.Worksheets[0];

            cellTitleStyle = new Style();
            cellTitleStyle.HorizontalAlignment = TextAlignmentType.Center;
            cellTitleStyle.Font.Name = "宋体";
            cellTitleStyle.Font.Size = 14;
            cellTitleStyle.Font.IsBold = true;

            cellStyle = new Style();
            cellStyle.HorizontalAlignment = TextAlignmentType.Center;//文字居中
            cellStyle.Font.Name = "宋体";//文字字体
            cellStyle.Font.Size = 9;//文字大小

            int row = 0;
            int nColumCount = App.myAppFile.ProfileCount;
            string strHeaderName = string.Empty;
            float fvalue = pCol[App.myAppFile.SelectedIndex].DeepValue;
            // The merged title is the selected depth with two decimals and an "m" suffix, for
            // example 12.50m.
            strHeaderName = string.Format("{0:F2}m", fvalue);

            sheet.Cells.Merge(row, 0, 1, 5);//横向合并单元格
            sheet.Cells[row, 0].PutValue(strHeaderName);
            row++;
            int nRow1 = row;

            int nMuneraterow = App.myAppFile.Machinepara.SampleLen;
            // Column 0 holds a heading and then the sample indices; with SampleLen 4, row 1 is the
            // heading and rows 2 to 5 hold 0 to 3.
            for (int i = 0; i < nMuneraterow + 1; i++)
            {
                if (i == 0)
                {
                    strHeaderName = "序号";
                }
                else
                {
                    strHeaderName = string.Format("{0}", i - 1);
                }
                Cell cell = sheet.Cells[row, 0];
                cell.PutValue(strHeaderName);
                cell.SetStyle(cellStyle);

                row++;
            }
            // Profile nCol writes to column nCol + 1, starting again at the first row below the
            // title.
            for (int nCol = 0; nCol < nColumCount; ++nCol)
            {
                row = nRow1;
                pCol = App.myAppFile.ExperimentData[nCol];
                int nCount = pCol.DeepCount;
                // When the selected element is missing, marked invalid or has no samples, the
                // column is left empty.
                if (pCol[App.myAppFile.SelectedIndex] == null || pCol[App.myAppFile.SelectedIndex].IsVaild == false
                    || pCol[App.myAppFile.SelectedIndex].pDatas == null)
                {
                    continue;
                }

                short[] pDatas = pCol[App.myAppFile.SelectedIndex].pDatas;
                for (int i = 0; i < nMuneraterow + 1; ++i)
                {
                    if (i == 0)
                    {
                        strHeaderName = App.ProfileName[nCol];
                    }
                    else
                    {
                        // Row i shows sample i - 1, so pDatas must hold at least SampleLen values.
                        strHeaderName = string.Format("{0}", pDatas[i - 1]);
                    }
                    Cell cell = sheet.Cells[row, nCol + 1];
                    cell.PutValue(strHeaderName);
                    cell.SetStyle(cellStyle);

                    row++;
                }
            }
            book.Save(outfilepath, SaveFormat.Xlsx);
        }
    }
}
