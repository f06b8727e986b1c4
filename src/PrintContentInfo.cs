/*
 * Holds the settings that drive report printing and export: a set of print flags and numeric
 * options, plus a twelve-slot table of report-header cells laid out as four rows of three columns,
 * where index = row * 3 + column. Most properties raise PropertyChanged only when their value
 * changes. Copy, the copy constructor and AdjustFixedGridSizeByHole write the backing fields
 * directly and notify nobody. The header table is created by the constructor, filled with
 * localized defaults by DefaultHeaderList, given values by UpdateHeaderListValue, and written to
 * and read back from XML by SaveToXml and LoadFromXml. Static helpers strip, split and rebuild
 * header field names and units for that XML form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

namespace GarroRa
{
    // 打印报表参数
    public class PrintContentInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// 报表样式（StyleIndex 的取值，DrawImage.CalcUnitCount 按它定每页图的深度范围，RulerScaleIndex 无比例尺时）：
        /// LIST10 = 0 导出范围全部绘在一页（缺省值，自定义报告也置 0）；LIST20 = 1 每页 20m；其余值每页 30m
        /// </summary>
        public enum PageStyle { LIST10 = 0, LIST20 = 1 }

       
        /// <summary>
        /// Allocates the twelve header slots before DefaultHeaderList runs, because that method
        /// writes into every slot. All other settings keep their field initializer defaults.
        /// </summary>
        public PrintContentInfo()
        {
            _headerInfolst = new GridCellInfo[MaxTableHeaderCount];
            
            // 检测报告头项目及值初始化
            DefaultHeaderList();
      }

        /// <summary>
        /// Builds a new object from another instance's settings. The header array is freshly
        /// allocated, so each non-null source cell is cloned with CloneTo and no cell object is
        /// shared with the source; null source slots stay null. Passing null throws a
        /// NullReferenceException on the first property read, unlike Copy, which returns quietly.
        /// </summary>
        public PrintContentInfo(PrintContentInfo printcontents)
        {
            _headerInfolst = new GridCellInfo[MaxTableHeaderCount];
            _grayClarity = printcontents.GrayClarity;
            // _headerInfolst was assigned just above, so only a null source array skips the header
            // copy.
            if (printcontents.HeaderInfolst != null && _headerInfolst != null)
            {
                for (int i = 0; i < MaxTableHeaderCount; i++)
                {
                    if (printcontents.HeaderInfolst[i] != null)
                    {
                        if (_headerInfolst[i] == null)
                        {
                            _headerInfolst[i] = printcontents.HeaderInfolst[i].CloneTo();
                        }
                        else
                        {
                            _headerInfolst[i].Copy(printcontents.HeaderInfolst[i]);
                        }
                    }
                }
            }
            // The scalar settings are read through the source's getters or, for a few, its fields
            // directly; both give the same stored value. No change notification fires here.
            _isCurveBottom = printcontents.IsCurveBottom;
            _isPrintCurve = printcontents.IsPrintCurve;
            _isPrintGray = printcontents.IsPrintGray;
            _isPrintGrid = printcontents._isPrintGrid;
            _isPrintVoiceT = printcontents.IsPrintVoiceT;
            _isPrintWave = printcontents.IsPrintWave;
            _lineWidth = printcontents.LineWidth;
            _profilePerPageIndex = printcontents.ProfilePerPageIndex;
            _reportIndex = printcontents.ReportIndex;
            _rulerscaleindex = printcontents.RulerScaleIndex;
            _styleIndex = printcontents.StyleIndex;
            _yiqiModel = printcontents.YIQIModel;
            _isPrintGrayGrid = printcontents.IsPrintGrayGrid;
            _gridGroupNum = printcontents.GridGroupNum;
            _pagePerRow = printcontents.PagePerRow;
            _groupRow = printcontents.GroupRow;
            _isPrintHeader = printcontents._isPrintHeader;
            _isWordableEdit = printcontents.IsWordableEdit;
            _wordBorder = printcontents.WordBorder;
            _wordGrid = printcontents.WordGrid;
            _printModeIndex = printcontents.PrintModeIndex;
            _isPrintPilePic = printcontents.IsPrintPilePic;
            _ntestshape = printcontents.nTestShape;
            _printangle = printcontents.PrintAngle;
            _nclockDirectI = printcontents.nClockDirectI;
            _isprintGridLine = printcontents._isprintGridLine;
            _fixGridHeight = printcontents.FixGridHeight;
            _iprintProfileCount = printcontents.PrintProfileCount;
            _isprintEccentrity = printcontents.IsPrintEccentrity;
            _isprintDiameter = printcontents.IsPrintDiameter;
            _isfixGridWidth = printcontents.IsFixGridWidth;
            _fixGridWidth = printcontents.FixGridWidth;
            _isfixGridHeight = printcontents.IsFixGridHeight;
            _bInsideFill = printcontents.IsInsideFill;
            _bPrintSedimentThickness = printcontents.IsPrintSedimentThickness;
            _bPrintWaveCurveGraph = printcontents.IsPrintWaveCurveGraph;
           
        }

        /// <summary>
        /// Overwrites this instance's settings with another's, keeping the same object; a null
        /// argument leaves everything unchanged. Fields are assigned directly, so PropertyChanged
        /// is not raised and listeners are not told about the new values.
        /// </summary>
        public void Copy(PrintContentInfo printcontents)
        {
            if (printcontents == null)
            {
                return;
            }

            _grayClarity = printcontents.GrayClarity;
            if (printcontents.HeaderInfolst != null && _headerInfolst != null)
            {
                for (int i = 0; i < MaxTableHeaderCount; i++)
                {
                    // A null source cell leaves the matching target cell as it was rather than
                    // clearing it.
                    if (printcontents.HeaderInfolst[i] != null)
                    {
                        // An existing target cell is updated in place with GridCellInfo.Copy, so
                        // the same object stays in the slot; an empty slot gets a fresh clone.
                        if (_headerInfolst[i] == null)
                        {
                            _headerInfolst[i] = printcontents.HeaderInfolst[i].CloneTo();
                        }
                        else
                        {
                            _headerInfolst[i].Copy(printcontents.HeaderInfolst[i]);
                        }
                    }
                }
            }
            _isCurveBottom = printcontents.IsCurveBottom;
            _isPrintCurve = printcontents.IsPrintCurve;
            _isPrintGray = printcontents.IsPrintGray;
            _isPrintGrid = printcontents._isPrintGrid;
            _isPrintVoiceT = printcontents.IsPrintVoiceT;
            _isPrintWave = printcontents.IsPrintWave;
            _lineWidth = printcontents.LineWidth;
            _profilePerPageIndex = printcontents.ProfilePerPageIndex;
            _reportIndex = printcontents.ReportIndex;
            _rulerscaleindex = printcontents.RulerScaleIndex;
            _styleIndex = printcontents.StyleIndex;
            _yiqiModel = printcontents.YIQIModel;
            _isPrintGrayGrid = printcontents.IsPrintGrayGrid;
            _gridGroupNum = printcontents.GridGroupNum;
            _pagePerRow = printcontents.PagePerRow;
            _groupRow = printcontents.GroupRow;
            _isPrintHeader = printcontents.IsPrintHeader;
            _isWordableEdit = printcontents.IsWordableEdit;
            _wordBorder = printcontents.WordBorder;
            _wordGrid = printcontents.WordGrid;
            _printModeIndex = printcontents.PrintModeIndex;
            _isPrintPilePic = printcontents.IsPrintPilePic;
            _ntestshape = printcontents.nTestShape;
            _printangle = printcontents.PrintAngle;
            _nclockDirectI = printcontents.nClockDirectI;
            _isprintGridLine = printcontents.IsPrintGridLine;
            _fixGridHeight = printcontents.FixGridHeight;
            _iprintProfileCount = printcontents.PrintProfileCount;
            _isprintEccentrity = printcontents.IsPrintEccentrity;
            _isprintDiameter = printcontents.IsPrintDiameter;
            _isfixGridWidth = printcontents.IsFixGridWidth;
            _fixGridWidth = printcontents.FixGridWidth;
            _isfixGridHeight = printcontents.IsFixGridHeight;
            _bInsideFill = printcontents.IsInsideFill;
            _bPrintSedimentThickness = printcontents.IsPrintSedimentThickness;
            _bPrintWaveCurveGraph = printcontents.IsPrintWaveCurveGraph;
        }

        // 是否打印径向剖面图
        public bool IsPrintCurve
        {
            // The setters in this group share one pattern: the backing field is updated and
            // PropertyChanged raised with the property name only when the new value differs.
            // Assigning the current value again is silent.
            get { return _isPrintCurve; }
            set
            {
                if (_isPrintCurve != value)
                {
                    _isPrintCurve = value;
                    OnPropertyChanged("IsPrintCurve");
                }
            }
        }

        // 是否打印左右侧断面图
        public bool IsCurveBottom
        {
            get { return _isCurveBottom; }
            set
            {
                if (_isCurveBottom != value)
                {
                    _isCurveBottom = value;
                    OnPropertyChanged("IsCurveBottom");
                }
            }
        }

        // 是否打印平视图径向波形图
        public bool IsPrintWave 
        {
            get { return _isPrintWave; }
            set
            {
                if (_isPrintWave != value)
                {
                    _isPrintWave = value;
                    OnPropertyChanged("IsPrintWave");
                }
            }
        }

        // 是否打印灰度图
        public bool IsPrintGray
        {
            get { return _isPrintGray; }
            set
            {
                if (_isPrintGray != value)
                {
                    _isPrintGray = value;
                    OnPropertyChanged("IsPrintGray");
                }
            }
        }

        // 曲线风格序号
        public int StyleIndex
        {
            // Values follow PageStyle above; SetCustomReportContentInfo resets this to 0 (LIST10).
            get { return _styleIndex; }
            set
            {
                if (_styleIndex != value)
                {
                    _styleIndex = value;
                    OnPropertyChanged("StyleIndex");
                }
            }
        }

        // 曲线宽度
        public int LineWidth
        {
            get { return _lineWidth; }
            set
            {
                if (_lineWidth != value)
                {
                    _lineWidth = value;
                    OnPropertyChanged("LineWidth");
                }
            }
        }

        // 灰度清晰度
        public int GrayClarity
        {
            get { return _grayClarity; }
            set
            {
                if (_grayClarity != value)
                {
                    _grayClarity = value;
                    OnPropertyChanged("GrayClarity");
                }
            }
        }

        // 是否打印甚高波形图
        public bool IsPrintVoiceT
        {
            get { return _isPrintVoiceT; }
            set
            {
                if (_isPrintVoiceT != value)
                {
                    _isPrintVoiceT = value;
                    OnPropertyChanged("IsPrintVoiceT");
                }
            }
        }

        // 仪器型号
        public int YIQIModel
        {
            get { return _yiqiModel; }
            set
            {
                if (_yiqiModel != value)
                {
                    _yiqiModel = value;
                    OnPropertyChanged("YIQIModel");
                }
            }
        }

        // 报表模式
        public int ReportIndex
        {
            get { return _reportIndex; }
            set
            {
                if (_reportIndex != value)
                {
                    _reportIndex = value;
                    OnPropertyChanged("ReportIndex");
                }
            }
        }

        // 剖面图页序号
        public int ProfilePerPageIndex
        {
            get { return _profilePerPageIndex; }
            set
            {
                if (_profilePerPageIndex != value)
                {
                    _profilePerPageIndex = value;
                    OnPropertyChanged("ProfilePerPageIndex");
                }
            }
        }
        // 横轴比例尺  
        public int RulerScaleIndex
        {
            // Defaults to 6, the same value SetCustomReportContentInfo restores.
            get { return _rulerscaleindex; }
            set
            {
                if (_rulerscaleindex != value)
                {
                    _rulerscaleindex = value;
                    OnPropertyChanged("RulerScaleIndex");
                }
            }
        }

        // 是否打印网格图
        public bool IsPrintGrid 
        {
            get { return _isPrintGrid; }
            set
            {
                if (_isPrintGrid != value)
                {
                   _isPrintGrid = value;
                    OnPropertyChanged("IsPrintGrid");
                }
            }
        }

        // 是否打印灰度图网格
        public bool IsPrintGrayGrid
        {
            get { return _isPrintGrayGrid; }
            set
            {
                if (_isPrintGrayGrid != value)
                {
                    _isPrintGrayGrid = value;
                    OnPropertyChanged("IsPrintGrayGrid");
                }
            }
        }


        // 网格图展开组序号
        public int GridGroupNum
        {
            get { return _gridGroupNum; }
            set
            {
                if (_gridGroupNum != value)
                {
                    _gridGroupNum = value;
                    OnPropertyChanged("GridGroupNum");
                }
            }
        }
        // 网格图展开时的区域组数量（展开为几个小组）
        public int GroupRow 
        {
            get { return _groupRow; }
            set
            {
                if (_groupRow != value)
                {
                    _groupRow = value;
                    OnPropertyChanged("GroupRow");
                }
            }
        }
        // 网格图每组中的测点数
        public int PagePerRow 
        {
            get { return _pagePerRow; }
            set
            {
                if (_pagePerRow != value)
                {
                    _pagePerRow = value;
                    OnPropertyChanged("PagePerRow");
                }
            }
        }

        // 是否打印检测报头信息
        public bool IsPrintHeader
        {
            get { return _isPrintHeader; }
            set
            {
                if (_isPrintHeader != value)
                {
                    _isPrintHeader = value;
                    OnPropertyChanged("IsPrintHeader");
                }
            }
        }

        // 是否编辑信息
        public bool IsWordableEdit 
        {
            get { return _isWordableEdit; }
            set
            {
                if (_isWordableEdit != value)
                {
                    _isWordableEdit = value;
                    OnPropertyChanged("IsWordableEdit");
                }
            }
        }

        // 页眉页脚留白宽度
        public int WordBorder 
        {
            get { return _wordBorder; }
            set
            {
                if (_wordBorder != value)
                {
                    _wordBorder = value;
                    OnPropertyChanged("WordBorder");
                }
            }
        }
        // 表格行间距
        public int WordGrid 
        {
            get { return _wordGrid; }
            set
            {
                if (_wordGrid != value)
                {
                    _wordGrid = value;
                    OnPropertyChanged("WordGrid");
                }
            }
        }

        // 打印桩身分布图(坐标系)
        public bool IsPrintPilePic 
        {
            get { return _isPrintPilePic; }
            set
            {
                if (_isPrintPilePic != value)
                {
                    _isPrintPilePic = value;
                    OnPropertyChanged("IsPrintPilePic");
                }
            }
        }

        // 桩截面图形状
        public int nTestShape
        {
            get { return _ntestshape; }
            set
            {
                if (_ntestshape != value)
                {
                    _ntestshape = value;
                    OnPropertyChanged("nTestShape");
                }
            }
        }

        // 分布图打印角度
        public int PrintAngle
        {
            get { return _printangle; }
            set
            {
                if (_printangle != value)
                {
                    _printangle = value;
                    OnPropertyChanged("PrintAngle");
                }
            }
        }

        // 平面图测量方向
        public int nClockDirectI
        {
            get { return _nclockDirectI; }
            set
            {
                if (_nclockDirectI != value)
                {
                    _nclockDirectI = value;
                    OnPropertyChanged("nClockDirectI");
                }
            }
        }

        // 是否打印分布图网格
        public bool IsPrintGridLine 
        {
            get { return _isprintGridLine; }
            set
            {
                if (_isprintGridLine != value)
                {
                    _isprintGridLine = value;
                    OnPropertyChanged("IsPrintGridLine");
                }
            }
        }

        // 是否固定列宽
        public bool IsFixGridWidth
        {
            get { return _isfixGridWidth; }
            set
            {
                if (_isfixGridWidth != value)
                {
                    _isfixGridWidth = value;
                    OnPropertyChanged("IsFixGridWidth");
                }
            }
        }

        // 固定列宽的宽度
        public int FixGridWidth
        {
            get { return _fixGridWidth; }
            set
            {
                if (_fixGridWidth != value)
                {
                    _fixGridWidth = value;
                    OnPropertyChanged("FixGridWidth");
                }
            }
        }

        // 是否固定行高
        public bool IsFixGridHeight
        {
            get { return _isfixGridHeight; }
            set
            {
                if (_isfixGridHeight != value)
                {
                    _isfixGridHeight = value;
                    OnPropertyChanged("IsFixGridHeight");
                }
            }
        }

        // 固定行高的高度
        public int FixGridHeight
        {
            get { return _fixGridHeight; }
            set
            {
                if (_fixGridHeight != value)
                {
                    _fixGridHeight = value;
                    OnPropertyChanged("FixGridHeight");
                }
            }
        }

        // 是否打印偏心距
        public bool IsPrintEccentrity   
        {
            get { return _isprintEccentrity; }
            set
            {
                if (_isprintEccentrity != value)
                {
                    _isprintEccentrity = value;
                    OnPropertyChanged("IsPrintEccentrity");
                }
            }
        }

        // 是否打印桩径
        public bool IsPrintDiameter  
        {
            get { return _isprintDiameter; }
            set
            {
                if (_isprintDiameter != value)
                {
                    _isprintDiameter = value;
                    OnPropertyChanged("IsPrintDiameter");
                }
            }
        }

        // 是否显示界面绘制辅助内填充
        public bool IsInsideFill 
        {
            get { return _bInsideFill; }
            set
            {
                if (_bInsideFill != value)
                {
                    _bInsideFill = value;
                    OnPropertyChanged("IsInsideFill");
                }
            }
        }

        // 是否统计分布图浮渣厚度
        public bool IsPrintSedimentThickness 
        {
            get { return _bPrintSedimentThickness; }
            set
            {
                if (_bPrintSedimentThickness != (value))
                {
                    _bPrintSedimentThickness = (value);
                    OnPropertyChanged("IsPrintSedimentThickness");
                }
            }
        }

        // 是否打印波形图
        public bool IsPrintWaveCurveGraph 
        {
            get { return _bPrintWaveCurveGraph; }
            set
            {
                if (_bPrintWaveCurveGraph != value)
                {
                    _bPrintWaveCurveGraph = value;
                    OnPropertyChanged("IsPrintWaveCurveGraph");
                }
            }
        }

        // 打印模式
        public int PrintModeIndex 
        {
            get { return _printModeIndex; }
            // Unlike the properties above, PrintModeIndex, HeaderInfolst and PrintProfileCount
            // store their value without raising PropertyChanged.
            set { _printModeIndex = value; }
        }

        public GridCellInfo[] HeaderInfolst
        {
            // Returns the live array, so callers that edit its cells change this instance's
            // header. A replacement array needs at least MaxTableHeaderCount slots, because the
            // header methods index it from 0 to 11 without checking its length.
            get { return _headerInfolst; }
            set { _headerInfolst = value; }
        }

        public int PrintProfileCount
        {
            get { return _iprintProfileCount; }
            set { _iprintProfileCount = value; }
        }

        #region
        /// <summary>
        /// Raised only by the property setters through OnPropertyChanged. Copy, the constructors
        /// and direct field writes never raise it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes a local copy of the delegate, so a handler removed between the null check and the
        /// call cannot cause a null invocation.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        // 根据孔深及孔径确定十二列灰度图和十二列网格图的固定网格宽度
        public void AdjustFixedGridSizeByHole(float _holeDepth, float _holeDia)
        {
            // Picks the fixed row height from the depth band: below 50 gives 1, 50 up to but not
            // including 100 gives 2, and 100 and above gives 5. The column width is 50 for a
            // diameter up to 1500 and 100 above it. For example, depth 75 and diameter 1600 give
            // height 2 and width 100. A NaN argument fails every comparison and leaves its field
            // unchanged. Only the backing fields change, so no PropertyChanged is raised and the
            // IsFix flags are left alone.
            if (_holeDepth < 50.0f)
            {
                _fixGridHeight = 1;
            }
            else if (_holeDepth >= 50.0f && _holeDepth < 100.0f)
            {
                _fixGridHeight = 2;
            }
            else if (_holeDepth >= 100.0f)
            {
                _fixGridHeight = 5;
            }

            if (_holeDia <= 1500.0f)
            {
                _fixGridWidth = 50;
            }
            else if (_holeDia > 1500.0f)
            {
                _fixGridWidth = 100;
            }
        }

       
        // 获得自定义报头实际行数, 供创建word文档表格初始化
        public int CalcTableRowCount(bool bNonePrintPilePic = false)
        {
            // Counts the header rows, out of four, that hold at least one enabled cell. The inner
            // break stops at the first enabled cell, so each row counts once. For example, enabled
            // cells only in rows 0 and 2 give 2.
            int iRowNum = 0;

            for (int i = 0; i < MaxTableHeaderRowsNum; i++ )
            {
                for (int j = 0; j < MaxTableHeaderColumnsNum; j++)
                {
                    int iIndex = i * MaxTableHeaderColumnsNum + j;
                    if (IsEnabledInHeaderList(iIndex))
                    {
                        iRowNum++;
                        break;
                    }
                }
            }

            // Passing true returns the raw count. Otherwise, when _isPrintPilePic is set, the
            // count is raised to at least 4, so the example above would give 4.
            if (bNonePrintPilePic)
            {
                return iRowNum;
            }

            // 图像信息最小4行
            iRowNum = (iRowNum < 4 && _isPrintPilePic) ? 4 : iRowNum;

            return iRowNum;
        }

        public void DefaultHeaderList()
        {
            // Every slot is cleared first, so custom names, values and enable flags are discarded.
            // UpdateLanguage calls this to rebuild the names in the current language.
            for (int i = 0; i < MaxTableHeaderCount; i++ )
            {
                _headerInfolst[i] = null;
            }

            string strReportHeaderPrexkey = "CReportContents.ReportDefaultHeader";
            for (int i = 0, j = 0 ; i < 12; i ++ )
            {
                // Indices where i % 3 == 2 (2, 5, 8, 11) form the third column of each row and get
                // a blank, disabled cell. The other eight slots take localized names whose
                // resource key suffix j + 1 runs from 1 to 8 in slot order: slot 0 uses suffix 1,
                // slot 1 suffix 2 and slot 3 suffix 3. These cells start enabled with empty
                // values.
                if (i % 3 == 2)
                {
                    _headerInfolst[i] = new GridCellInfo("", "", false);
                }
                else
                {
                    string itemKey = CLanguageHelper.FromResourceDictionary(strReportHeaderPrexkey + (j + 1).ToString());
                    _headerInfolst[i] = new GridCellInfo(itemKey, "", true);
                    j++;
                }
            }
        }

        public void UpdateHeaderListValue(myAppFile appFile)
        {
            // Does nothing when the header array is missing.
            if (_headerInfolst == null)
            {
                return;
            }

            // 报告头实际打印的字段
            Dictionary<int, string> pdict = CReportContents.ReportParameterDictionary();
            // 获取打开的桩文件报告头各字段实际值
            Dictionary<int, string> vdict = CReportContents.ReportValueDictionary(appFile != null && appFile.IsOpenFile ? appFile : null);

            for (int i = 0; i < MaxTableHeaderCount; i++)
            {
                if (_headerInfolst[i] != null)
                {
                    // 寻找报告头该字段实际打印第几列
                    int index = CReportContents.FindValueIndex(_headerInfolst[i].ItemName, pdict);
                    // Only cells whose name is found in pdict get a value; the rest keep their
                    // current ItemValue. The range check treats vdict keys as running from 0 to
                    // Count - 1, because vdict is then read by key.
                    if (0 <= index && vdict.Count > index)
                    {
                        // 更新报告头该列实际对应值
                        _headerInfolst[i].ItemValue = vdict[index];
                    }
                }
            }
        }

        /// <summary>
        /// Writes default values straight into the shared App.PrintContentInfo header, not into
        /// this instance's own array. The slots used (0, 1, 3, 4, 6, 7, 9, 10) are the named cells
        /// DefaultHeaderList creates, so the blank third-column slots are left alone. appFile and
        /// those slots must be non-null, since nothing here checks them.
        /// </summary>
        public void UpdateheaderInfolst(myAppFile appFile)
        {
          // 用户自定义报告头默认值
          App.PrintContentInfo.HeaderInfolst[0].ItemValue = appFile.ProjectInfoParameter.ProName;
          App.PrintContentInfo.HeaderInfolst[1].ItemValue = appFile.Experimentpara.TestStandard;
          App.PrintContentInfo.HeaderInfolst[3].ItemValue = appFile.ProjectInfoParameter.DetectUnit;
          App.PrintContentInfo.HeaderInfolst[4].ItemValue = appFile.APTFileHeader.machinetype;

          App.PrintContentInfo.HeaderInfolst[6].ItemValue = appFile.ProjectInfoParameter.Holenum;

          // Slot 7 joins the date and time with a single space between them.
          App.PrintContentInfo.HeaderInfolst[7].ItemValue = appFile.ProjectInfoParameter.DetectDate + " ";
          App.PrintContentInfo.HeaderInfolst[7].ItemValue += appFile.ProjectInfoParameter.DetectTime;

          // Hole depth is formatted with two decimals, so 12.5 becomes "12.50"; the diameter uses
          // the default number format.
          App.PrintContentInfo.HeaderInfolst[9].ItemValue = appFile.Experimentpara.Holedeep.ToString("0.00");
          App.PrintContentInfo.HeaderInfolst[10].ItemValue = appFile.Experimentpara.HoleDiameter.ToString();

        }

        // 报表头数据表格指定行有多少列数据被选择显示
        public int GetColumsNumInRow(int nRow)
        {
            // Rows outside 0 to 3 count as having no columns.
            if (nRow < 0 || nRow >= MaxTableHeaderRowsNum)
            {
                return 0;
            }

            int colNum = 0;
            // Counts the enabled cells in the row. Row 1 covers indices 3, 4 and 5, so with the
            // default list it yields 2.
            for (int j = 0; j < MaxTableHeaderColumnsNum; j++)
            {
                int iIndex = nRow * MaxTableHeaderColumnsNum + j;
                if (IsEnabledInHeaderList(iIndex))
                {
                    colNum++;
                }
            }

            return colNum;
        }

        /// <summary>
        /// Gives true only for an in-range index whose slot holds a cell with IsEnable set.
        /// Negative indices, too-large indices and null slots all give false.
        /// </summary>
        public bool IsEnabledInHeaderList(int nIndex)
        {
            if (nIndex < 0 || nIndex >= MaxTableHeaderCount)
            {
                return false;
            }
            if (_headerInfolst[nIndex] != null && _headerInfolst[nIndex].IsEnable)
            {
                return true;
            }
            return false;
        }

        // 选择自定义报告导出时, 批量重置设置报告配置
        public void SetCustomReportContentInfo(bool isPrintHoleLineCurve, bool isPrintGrayGraph, bool isPrintTubeWiringGraph)
        {
            // Like UpdateheaderInfolst, this writes to App.PrintContentInfo, not this instance.
            // The assignments go through the properties, so listeners are notified for every value
            // that actually changes, except PrintProfileCount, whose setter raises nothing. The
            // three arguments choose the curve, gray and pile graphs. Wave, grid, gray-grid,
            // eccentricity and diameter printing are switched off. Profile count, page index,
            // ruler scale and style go back to their field defaults.
            App.PrintContentInfo.PrintProfileCount = 4;
            App.PrintContentInfo.ProfilePerPageIndex = 1;
            App.PrintContentInfo.IsPrintCurve = isPrintHoleLineCurve;
            App.PrintContentInfo.IsPrintWave = false;
            App.PrintContentInfo.IsPrintGray = isPrintGrayGraph;
            App.PrintContentInfo.IsPrintGrid = false;
            App.PrintContentInfo.IsPrintGrayGrid = false;
            App.PrintContentInfo.IsPrintPilePic = isPrintTubeWiringGraph;
            App.PrintContentInfo.IsPrintEccentrity = false;
            App.PrintContentInfo.IsPrintDiameter = false;
            App.PrintContentInfo.RulerScaleIndex = 6;
            App.PrintContentInfo.StyleIndex = 0;
        }

        // 保存当前报表头各字段及参数设置生成的值
        public void SaveToXml(XmlDocument xmlDoc, XmlElement root)
        {
            // Writes one TableHeaderItem under root for each non-null slot. Null slots are
            // skipped, so the written items do not carry their slot positions, and LoadFromXml
            // packs them from slot 0 upward.
            for (int i = 0; i < MaxTableHeaderCount; i++)
            {
                if (_headerInfolst[i] != null)
                {
                    XmlElement newItemElem = xmlDoc.CreateElement("TableHeaderItem");
                    // 字段名
                    string nodeName = CheckNodeName(_headerInfolst[i].ItemName);
                    xmlHelper.CreateElement(xmlDoc, newItemElem, "ItemName", nodeName);
                    // 别名
                    string strOtherName = "";
                    string strUnit = "";
                    // OtherName is written only when the name contains the localized Hole-Trench
                    // text.
                    if (GetOtherName(_headerInfolst[i].ItemName, ref strOtherName))
                    {
                        xmlHelper.CreateElement(xmlDoc, newItemElem, "OtherName", strOtherName);
                    }
                    // 单位
                    strUnit = GetUnit(_headerInfolst[i].ItemName);
                    // Unit is written only for names ending in (m), (cm) or (mm).
                    if ("" != strUnit)
                    {
                        xmlHelper.CreateElement(xmlDoc, newItemElem, "Unit", strUnit);
                    }
                    // 值
                    xmlHelper.CreateElement(xmlDoc, newItemElem, "ItemValue", _headerInfolst[i].ItemValue);
                    // 是否可见
                    xmlHelper.CreateElement(xmlDoc, newItemElem, "IsEnable", _headerInfolst[i].IsEnable);
                    root.AppendChild(newItemElem);
                }
            }
        }

        public void LoadFromXml(XmlElement root)
        {
            // nIndex is the slot for the next item, counting only nodes that cast to XmlElement.
            // GetElementsByTagName searches all descendants of root, not just its direct children.
            int nIndex = 0;
            foreach (XmlNode node in root.GetElementsByTagName("TableHeaderItem"))
            {
                var xmlItem = node as XmlElement;
                if (xmlItem != null)
                {
                    string itemName = "";
                    string itemOtherName = "";
                    string itemUnit = "";
                    string itemValue = "";
                    bool isEnable = false;
                    // 名称+单位
                    xmlHelper.GetElementValue(xmlItem, "ItemName", out itemName);
                    xmlHelper.GetElementValue(xmlItem, "OtherName", out itemOtherName);
                    xmlHelper.GetElementValue(xmlItem, "Unit", out itemUnit);

                    // 兼容旧版本
                    if (!string.IsNullOrEmpty(itemOtherName))
                    {
                        // When an OtherName element is present, every occurrence of the localized
                        // Hole text in the name is replaced with the localized Hole-Trench text.
                        string strHole = CLanguageHelper.FromResourceDictionary("CReportContents.Hole");
                        string strTH = CLanguageHelper.FromResourceDictionary("CReportContents.Hole-Trench");
                        itemName = itemName.Replace(strHole, strTH);
                    }

                    // 兼容旧版本
                    if (!string.IsNullOrEmpty(itemUnit))
                    {
                        // The unit is put back in parentheses, reversing the split done by
                        // SaveToXml: ItemName "Depth" with Unit "m" loads as "Depth(m)".
                        itemName = itemName + "(" + itemUnit + ")";
                    }

                    xmlHelper.GetElementValue(xmlItem, "ItemValue", out itemValue);
                    xmlHelper.GetElementValue(xmlItem, "IsEnable", out isEnable);
                    GridCellInfo cellinfo = new GridCellInfo()
                    {
                        ItemName = itemName,
                        ItemValue = itemValue,
                        IsEnable = isEnable
                    };


                    // A slot that already holds a cell is updated in place; otherwise the slot
                    // receives a clone. Slots past the last loaded item keep whatever they held
                    // before the call.
                    if (nIndex < MaxTableHeaderCount && _headerInfolst[nIndex] != null)
                    {
                        _headerInfolst[nIndex].Copy(cellinfo);
                    }
                    else
                    {
                        _headerInfolst[nIndex] = cellinfo.CloneTo();
                    }
                    cellinfo = null;
                    
                    nIndex++;
                }
            }
        }

        // 当前报头配置是否为默认配置, 用于检查报表配置xml文件是否启用
        public bool IsTableHeaderDefault()
        {
            // Returns true as soon as any non-null slot has a null or empty ItemName, and false
            // when every slot is either null or named. The list built by DefaultHeaderList returns
            // true, because its slots 2, 5, 8 and 11 have empty names.
            for (int i = 0; i < MaxTableHeaderCount; i++)
            {
                // 如果没有字段名称, 则是默认配置
                if (_headerInfolst[i] != null && string.IsNullOrEmpty(_headerInfolst[i].ItemName))
                {
                    return true;
                }
            }
            return false;
        }

        public void UpdateLanguage()
        {
            // Resets the whole header to defaults in the current language, so values and enable
            // flags are lost as well as names.
            DefaultHeaderList();
        }

        /// <summary>
        /// The header is a row-major grid: MaxTableHeaderCount equals rows times columns (4 * 3 =
        /// 12), and the cell at (row, column) lives at index row * 3 + column.
        /// </summary>
        public static readonly int MaxTableHeaderCount = 12;
        public static readonly int MaxTableHeaderRowsNum = 4;
        public static readonly int MaxTableHeaderColumnsNum = 3;

        public static readonly int LeftRulerWidth = 50;
        public static readonly int TopRulerHeight = 30;
        #region 报表头字段处理
        /// <summary>
        /// Only the three suffixes (m), (cm) and (mm) are recognized; any other name gives an empty
        /// string, which SaveToXml treats as no unit. "(mm)" does not match "(m)", because the
        /// check includes the opening parenthesis.
        /// </summary>
        public static string GetUnit(string name)
        {
            if (name.EndsWith("(m)"))
            {
                return "m";
            }
            else if (name.EndsWith("(cm)"))
            {
                return "cm";
            }
            else if (name.EndsWith("(mm)"))
            {
                return "mm";
            }
            else
            {
                return "";
            }
        }

        // 特殊处理xml节点名
        public static string CheckNodeName(string name)
        {
            // Each pass removes either the first "(" through the first ")" after it, or a lone
            // unmatched bracket. Every pass shortens the string, so the loop ends once no bracket
            // is left. For example, "a(b(c))" loses "(b(c)" to become "a)", then loses the stray
            // ")" to give "a". Likewise ")x(" becomes ")x" and then "x".
            string newString = name;
            while (true)
            {
                // 查找第一个出现的左括号和右括号索引
                int com1 = newString.IndexOf('(');
                int com2 = newString.IndexOf(')');
                if ((com1 != -1) && (com2 > com1))
                {
                    int size = com2 - com1 + 1;
                    // 移除第一个出现的左括号"(" 及以后size个字符
                    newString = newString.Remove(com1, size);
                }
                else if (com1 != -1)
                {
                    // 移除第一个出现的左括号"("
                    newString = newString.Remove(com1, 1);
                }
                else if (com2 != -1)
                {
                    // 移除第一个出现的右括号")"
                    newString = newString.Remove(com2, 1);
                }
                else
                {
                    break;
                }
            }
            return newString;
        }
        /// <summary>
        /// Returns true and sets otherName to the localized Trench text when name contains the
        /// localized Hole-Trench text. Otherwise it returns false and leaves otherName as it was.
        /// </summary>
        public static bool GetOtherName(string name, ref string otherName)
        {
            // Both texts are looked up on every call, so the result follows the current language.
            string strTrench = CLanguageHelper.FromResourceDictionary("CReportContents.Trench");
            string strTH = CLanguageHelper.FromResourceDictionary("CReportContents.Hole-Trench");

            if (name.IndexOf(strTH) != -1)
            {
                otherName = strTrench;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a HeaderItem element with the tags ItemName, ItemOtherName, ItemValue and Enable.
        /// These differ from the TableHeaderItem tags used by SaveToXml, and ParseXmlNodeToCellItem
        /// reads this form back. A null newElem makes it return before building anything, while
        /// cellInfo must be non-null.
        /// </summary>
        public static void AppendNewElem(XmlDocument xmldoc, XmlElement newElem, GridCellInfo cellInfo)
        {
            if (newElem == null)
            {
                return;
            }
            // 添加单个单元格
            XmlElement xnode = xmldoc.CreateElement("HeaderItem");
            // 名称
            xmlHelper.CreateElement(xmldoc, xnode, "ItemName", cellInfo.ItemName);
            // 别名
            xmlHelper.CreateElement(xmldoc, xnode, "ItemOtherName", cellInfo.ItemOtherName);
            // 值
            xmlHelper.CreateElement(xmldoc, xnode, "ItemValue", cellInfo.ItemValue);
            // 是否可见
            xmlHelper.CreateElement(xmldoc, xnode, "Enable", cellInfo.IsEnable);

            // 添加单个单元格节点结束
            newElem.AppendChild(xnode);
        }

        // 解析Xml格式字符到单元格信息 Node -> CellItem
        public static void ParseXmlNodeToCellItem(XmlElement xmlItem, ref GridCellInfo cellInfo)
        {
            // Reads the four tags written by AppendNewElem into the existing cellInfo object,
            // which must be non-null. The ref parameter is never reassigned; only the object's
            // members are set, and strTmp is overwritten by each read.
            string strTmp = "";
            xmlHelper.GetElementValue(xmlItem, "ItemName", out strTmp);
            cellInfo.ItemName = strTmp;
            xmlHelper.GetElementValue(xmlItem, "ItemOtherName", out strTmp);
            cellInfo.ItemOtherName = strTmp;
            xmlHelper.GetElementValue(xmlItem, "ItemValue", out strTmp);
            cellInfo.ItemValue = strTmp;
            bool bTmp = false;
            xmlHelper.GetElementValue(xmlItem, "Enable", out bTmp);
            cellInfo.IsEnable = bTmp;
        }

        #endregion

        #region 变量定义区
        // 打印径向剖面图
        private bool _isPrintCurve = true;

        // 打印左右侧断面图
        private bool _isCurveBottom;

        // 打印平视图径向波形图
        private bool _isPrintWave;

        // 打印灰度图
        private bool _isPrintGray = true;

        // 曲线风格序号
        private int _styleIndex;

        // 曲线宽度
        private int _lineWidth = 2;
      
        // 灰度图清晰度
        private int _grayClarity = 1;

        // 打印甚高波形图
        private bool _isPrintVoiceT;

        // 仪器型号
        private int _yiqiModel;

        // 报表模式
        private int _reportIndex;

        // 剖面图页序号
        private int _profilePerPageIndex = 1;

        // 横轴比例尺
        private int _rulerscaleindex = 6;

        // 打印网格图
        private bool _isPrintGrid;

        // 打印灰度图网格
        private bool _isPrintGrayGrid;

        // 网格图展开组序号
        private int _gridGroupNum = 8;

        // 网格图展开时的区域组数量（展开为几个小组）
        private int _groupRow = 5;

        // 网格图每组中的测点数
        private int _pagePerRow = 40;

        // 打印检测报告头信息
        private bool _isPrintHeader;

        // 编辑页眉页脚
        private bool _isWordableEdit = true;

        // 留白范围
        private int _wordBorder = 10;

        // 表格行间距
        private int _wordGrid = 8;

        // 打印桩身分布图
        private bool _isPrintPilePic = true;

        // 桩截面图形状
        private int _ntestshape;

        // 桩身分布图的角度信息
        private int _printangle;

        // 检测仪顺逆时针标志
        private int _nclockDirectI = 1;
        
        // 打印桩身分布图网格
        private bool _isprintGridLine = true;

        // 打印偏心距
        private bool _isprintEccentrity;

        // 打印桩径
        private bool _isprintDiameter;

        // 固定列宽
        private bool _isfixGridWidth = true;
        /// <summary>
        /// The defaults of 50 here and 1 for the row height below match the smallest bands chosen
        /// by AdjustFixedGridSizeByHole: a diameter up to 1500 and a depth below 50.
        /// </summary>
        private int _fixGridWidth = 50;

        // 固定行高
        private bool _isfixGridHeight = true;
        /// <summary>
        /// AdjustFixedGridSizeByHole sets this to 1, 2 or 5.
        /// </summary>
        private int _fixGridHeight = 1;

        // 检测报告头信息配置
        private GridCellInfo[] _headerInfolst;

        // 界面绘图填充
        private bool _bInsideFill;

        // 是否统计浮浆厚度
        private bool _bPrintSedimentThickness = true;

        // 是否打印波形图
        private bool _bPrintWaveCurveGraph;

        // 打印模式
        private int _printModeIndex;

        // 打印剖面数量
        private int _iprintProfileCount = 4;
        #endregion
    }
}
