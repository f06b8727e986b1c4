/*
 * Models an A4 page setup in millimetres and derives from it the layout measurements a report
 * printer needs. Margins and header and footer settings are notifying properties, so a bound
 * dialog can edit them. Header and footer heights are measured from their text through
 * ShareElement and compete with the top and bottom margins in MainViewPageHeight. That height in
 * turn drives the line count, line height, table height and graph size. Unit helpers convert
 * between millimetres, centimetres, points and 96-DPI pixels, and several of them round, so
 * derived sizes change in steps. Copy and the copy constructor let a caller snapshot and restore
 * the settings.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing;

namespace GarroRa
{
    public class PrintPageInfo : INotifyPropertyChanged
    {
        #region Constants

        /// <summary>
        /// Millimetres subtracted from both the printable width and the printable height in
        /// CaculateGraphSize and CaculateGraphSizePoints.
        /// </summary>
        public const double CellLeftPadding = 2;

        public const double CellPixelLeftPadding = 2.65;

        public const double CellTopPadding = 0;

        #endregion

        #region Fields

        private bool _isPrintNumber;
        private int _numberPosIndex;
        private int _startPageNum;
        private int _pageNumType;
        private int _pageTotal = 1;
        private int _pageNumHeight = 12;

        private bool _isCheckHead;
        private int _headPosIndex;
        private int _headHeight = 12;
        private int _headFontIndex;
        private string _headContent = "";

        private bool _isCheckFoot;
        private int _footPosIndex;
        private int _footHeight = 12;
        private int _footFontIndex;
        private string _footContent = "";

        private int _gutter;
        private int _gutterpos;
        private int _leftMargin = 24;
        private int _topMargin = 25;
        private int _rightMargin = 24;
        private int _bottomMargin = 25;

        /// <summary>
        /// Holds three entries once SetDefault has run; GetFontName indexes into it.
        /// </summary>
        private string[] _fontFamilyNames;
        /// <summary>
        /// When set, both graph-size methods count one extra table row before subtracting the table
        /// height.
        /// </summary>
        private bool _bShouldReservedOneLine;
        /// <summary>
        /// Millimetres added to the measured header text height in CalculateHeaderHeight; the
        /// footer value below plays the same role for footer and page-number heights.
        /// </summary>
        private float _fHeaderDistance = 15.0F;
        private float _fFooterDistance = 17.5F;

        /// <summary>
        /// Size in points; TableFontSizePixel and TableFont convert it to pixels.
        /// </summary>
        private float _fTableFontSize = 9;
        private string _strTableFontName = "SimSun";
        #endregion

        #region Constructors

        /// <summary>
        /// Starts from the field initializer defaults and only loads the font names.
        /// </summary>
        public PrintPageInfo()
        {
            SetDefault();
        }

        /// <summary>
        /// Copies the settings fields but not the header and footer distances, PageNumHeight or the
        /// table font.
        /// </summary>
        public PrintPageInfo(PrintPageInfo others)
        {
            this._isPrintNumber = others.IsPrintNumber;
            this._numberPosIndex = others.NumberPosIndex;
            this._startPageNum = others.StartPageNum;
            this._pageNumType = others.PageNumType;
            this._pageTotal = others.PageTotal;

            this._isCheckHead = others.IsCheckHead;
            this._headHeight = others.HeadHeight;
            this._headPosIndex = others.HeadPosIndex;
            this._headFontIndex = others.HeadFontIndex;
            this._headContent = others.HeadContent;

            this._isCheckFoot = others.IsCheckFoot;
            this._footHeight = others.FootHeight;
            this._footPosIndex = others.FootPosIndex;
            this._footFontIndex = others.FootFontIndex;
            this._footContent = others.FootContent;

            this._topMargin = others.TopMargin;
            this._leftMargin = others.LeftMargin;
            this._bottomMargin = others.BottomMargin;
            this._rightMargin = others.RightMargin;
            this._gutter = others.Gutter;
            this._gutterpos = others.GutterPos;
            this._bShouldReservedOneLine = others.ShouldReservedOneLine;

            // Builds a fresh font name array; without this call _fontFamilyNames stays null and
            // GetFontName would throw on its Length check.
            SetDefault();
        }

        /// <summary>
        /// Overwrites the same fields as the copy constructor but keeps this instance's font list;
        /// it writes backing fields directly, so no PropertyChanged events are raised for the
        /// restored values.
        /// </summary>
        public void Copy(PrintPageInfo others)
        {
            this._isPrintNumber = others.IsPrintNumber;
            this._numberPosIndex = others.NumberPosIndex;
            this._startPageNum = others.StartPageNum;
            this._pageNumType = others.PageNumType;
            this._pageTotal = others.PageTotal;

            this._isCheckHead = others.IsCheckHead;
            this._headHeight = others.HeadHeight;
            this._headPosIndex = others.HeadPosIndex;
            this._headFontIndex = others.HeadFontIndex;
            this._headContent = others.HeadContent;

            this._isCheckFoot = others._isCheckFoot;
            this._footHeight = others.FootHeight;
            this._footPosIndex = others.FootPosIndex;
            this._footFontIndex = others.FootFontIndex;
            this._footContent = others.FootContent;

            this._topMargin = others.TopMargin;
            this._leftMargin = others.LeftMargin;
            this._bottomMargin = others.BottomMargin;
            this._rightMargin = others.RightMargin;
            this._gutter = others.Gutter;
            this._gutterpos = others.GutterPos;
            this._bShouldReservedOneLine = others.ShouldReservedOneLine;
        }

        /// <summary>
        /// Allocates the array only once and refills all three names from resource keys on every
        /// call.
        /// </summary>
        public void SetDefault()
        {
            if (this._fontFamilyNames == null)
            {
                this._fontFamilyNames = new string[3];
            }
            this._fontFamilyNames[0] = CLanguageHelper.FromResourceDictionary("PrintPageSetting.HeaderFooter.FontFamily.One");
            this._fontFamilyNames[1] = CLanguageHelper.FromResourceDictionary("PrintPageSetting.HeaderFooter.FontFamily.Two");
            this._fontFamilyNames[2] = CLanguageHelper.FromResourceDictionary("PrintPageSetting.HeaderFooter.FontFamily.Three");
        }

        /// <summary>
        /// Truncates the printable size minus CellLeftPadding, in pixels, then subtracts the
        /// parameter table height. With the default margins and no header, footer or page number,
        /// the width is 160 mm = 604.7 px, giving 604, and the height is 245 mm = 925.98 px, giving
        /// 925; with 3 rows the table takes 73 px, leaving 852.
        /// </summary>
        public void CaculateGraphSize(int nTableRowsNum, out int nGraphWidth, out int nGraphHeight)
        {
            nGraphWidth = (int)Math.Truncate(MillimetersToPixels(this.MainViewPageWidth - CellLeftPadding));
            nGraphHeight = (int)Math.Truncate(MillimetersToPixels(this.MainViewPageHeight - CellLeftPadding));
            if (this._bShouldReservedOneLine)
            {
                // nTableRowsNum is a value parameter, so the extra row only affects this
                // calculation.
                nTableRowsNum++;
            }
            nGraphHeight = nGraphHeight - GetParaTableHeight(nTableRowsNum);
        }

        /// <summary>
        /// Same steps in points, rounding up instead of truncating. With the defaults the width is
        /// 16.0 cm × 28.35 = 453.6, giving 454, and the height is 24.5 cm = 694.575, giving 695; 3
        /// rows of 16.82 then leave 644.54.
        /// </summary>
        public void CaculateGraphSizePoints(int nTableRowsNum, out float fGraphWidth, out float fGraphHeight)
        {
            fGraphWidth = (float)Math.Ceiling(CentimetersToPoints((this.MainViewPageWidth - CellLeftPadding) / 10));

            fGraphHeight = (float)Math.Ceiling(CentimetersToPoints((this.MainViewPageHeight - CellLeftPadding) / 10));
            if (this._bShouldReservedOneLine)
            {
                nTableRowsNum++;
            }
            fGraphHeight = fGraphHeight - GetParaTableHeightPoints(nTableRowsNum);
        }

        /// <summary>
        /// Each row is LineHeight plus 1.4 points, converted to pixels and rounded up: 3 × (16.82 +
        /// 1.4) = 54.66 pt = 72.88 px, giving 73.
        /// </summary>
        public int GetParaTableHeight(int nTableRowsNum)
        {
            return (int)Math.Ceiling(PointsToPixels(nTableRowsNum * (LineHeight + 1.4)));
        }

        /// <summary>
        /// Counts rows at LineHeight alone, without the 1.4-point addition the pixel version makes.
        /// </summary>
        public float GetParaTableHeightPoints(int nTableRowsNum)
        {
            return (float)(nTableRowsNum * LineHeight);
        }

        /// <summary>
        /// Measures the header text wrapped to the printable width, at the header size converted to
        /// pixels. The result is converted back to millimetres, rounded to 0.1, and HeaderDistance
        /// is added; MainViewPageHeight uses the larger of this and TopMargin.
        /// </summary>
        public float CalculateHeaderHeight()
        {
            if (!ShouldPrintHeader)
            {
                return 0;
            }

            double pageWidth = MillimetersToPixels(this.MainViewPageWidth);
            return (float)(PixeslToMillimeters(ShareElement.MeasureStringHeight(this._headContent, (float)PointsToPixels(this._headHeight), GetFontName(this.HeadFontIndex), pageWidth))
                + _fHeaderDistance);
        }

        public float CalculateFooterHeight()
        {
            // With no footer text to print only the page number occupies the bottom, and in that
            // case its height already includes FooterDistance.
            if (!ShouldPrintFooter)
            {
                return CalculatePageNumbersHeight();
            }

            string content = this._footContent;
            // When the number shares the footer's position, it is measured as a second line under
            // the footer text, using the text for page 10 of 10 offset by StartPageNum.
            if (this._isPrintNumber && this._numberPosIndex == this._footPosIndex)
            {
                content = content + "\r\n" + GetPageNumberText(10, 10);
            }

            double pageWidth = MillimetersToPixels(this.MainViewPageWidth);
            double dHeight = ShareElement.MeasureStringHeight(content, (float)PointsToPixels(this._footHeight), GetFontName(this.FootFontIndex), pageWidth);
            // With a shared position the two-line text already covers the number. Otherwise the
            // number sits beside the footer and the taller of the two decides, and
            // CalculatePageNumbersHeight adds no distance because the footer is printed.
            if (this._isPrintNumber && this._numberPosIndex == this._footPosIndex)
            {
                return (float)(PixeslToMillimeters(dHeight)
                    + _fFooterDistance);
            }
            else
            {
                return Math.Max((float)(PixeslToMillimeters(dHeight) + _fFooterDistance), CalculatePageNumbersHeight());
            }
        }

        /// <summary>
        /// Always measures the fixed page-1-of-1 text in the type-4 pattern, whatever PageNumType
        /// is, at the footer size and font. FooterDistance is added only when no footer text is
        /// printed, because otherwise CalculateFooterHeight adds it.
        /// </summary>
        public float CalculatePageNumbersHeight()
        {
            if (!this.IsPrintNumber)
            {
                return 0;
            }

            double pageWidth = MillimetersToPixels(this.MainViewPageWidth);
            double nHeight = ShareElement.MeasureStringHeight("第1页，共1页", (float)(PointsToPixels(this._footHeight)), GetFontName(this.FootFontIndex), pageWidth);
            if (ShouldPrintFooter)
            {
                return (float)PixeslToMillimeters(nHeight);
            }
            else
            {
                return (float)(PixeslToMillimeters(nHeight) + _fFooterDistance);
            }
        }

        /// <summary>
        /// Builds space strings so footer text and page number at different positions share one
        /// line. It returns false with empty strings when the footer is not printed, numbers are
        /// off, or both share a position, a case in which CalculateFooterHeight stacks them.
        /// </summary>
        public bool GetBlankString(out string strLeftBlank, out string strMiddleBlank)
        {
            strLeftBlank = "";
            strMiddleBlank = "";
            if (!ShouldPrintFooter || !this._isPrintNumber || this._footPosIndex == this._numberPosIndex)
            {
                return false;
            }

            int nLeftPosIndex = this._footPosIndex;
            int nRightPosIndex = this._numberPosIndex;
            string footContent = this._footContent;
            string strNumber = GetPageNumberText(10, 10);
            double dLeftWidth = ShareElement.MeasureStringWidth(footContent, (float)PointsToPixels(this._footHeight), GetFontName(this.FootFontIndex));
            double dRightWidth = ShareElement.MeasureStringWidth(strNumber, (float)PointsToPixels(this._footHeight), GetFontName(this.FootFontIndex));
            // After the swap, the item with the lower position index is laid out on the left,
            // whether it is the footer or the number.
            if (nLeftPosIndex > nRightPosIndex)
            {
                MyMath.swap<int>(ref nLeftPosIndex, ref nRightPosIndex);
                MyMath.swap<double>(ref dLeftWidth, ref dRightWidth);
                MyMath.swap<string>(ref footContent, ref strNumber);
            }

            double pageWidth = MillimetersToPixels(this.MainViewPageWidth);
            double dMidddleWidth;
            // Index 0 puts the left item at the margin, and the gap centres the right item: with a
            // page of 612.28 px, left 100 and right 60, the gap is (612.28-60)/2-100 = 176.14.
            // Otherwise a leading blank centres the left item ((612.28-100)/2 = 256.14), and the
            // gap ends the right item at the edge (612.28-60-356.14 = 196.14). Max clamps an
            // overlap to 0.
            if (nLeftPosIndex == 0)
            {
                double dMiddleToBorder = (pageWidth - dRightWidth) / 2.0;
                dMidddleWidth = Math.Max(0, dMiddleToBorder - dLeftWidth);
            }
            else
            {
                double dMiddleToBorder = (pageWidth - dLeftWidth) / 2.0;
                strLeftBlank = ShareElement.GenerateBlankString((float)PointsToPixels(this._footHeight), GetFontName(this.FootFontIndex), dMiddleToBorder);
                dMidddleWidth = Math.Max(0, pageWidth - dRightWidth - (dMiddleToBorder + dLeftWidth));
            }

            strMiddleBlank = ShareElement.GenerateBlankString((float)PointsToPixels(this._footHeight), GetFontName(this.FootFontIndex), dMidddleWidth);
            return true;
        }

        /// <summary>
        /// Any index outside the loaded names, including negatives, falls back to NormalFontName.
        /// </summary>
        public string GetFontName(int nFontIndex)
        {
            if (0 > nFontIndex || _fontFamilyNames.Length <= nFontIndex)
            {
                return NormalFontName;
            }

            return this._fontFamilyNames[nFontIndex];
        }

        /// <summary>
        /// The shown number is StartPageNum plus pagenumber. With start 0, page 3 and count 10,
        /// type 1 gives ".3.", type 2 gives "-3-" and type 4 the pattern with 3 and 10; types other
        /// than 1 to 4 give "3". The type-4 total also adds StartPageNum.
        /// </summary>
        public string GetPageNumberText(int pagenumber, int nPageCount)
        {
            int nPageNum = this._startPageNum + pagenumber;

            if (this._pageNumType == 1)
            {
                return ".".ToString() + nPageNum + ".";
            }
            else if (this._pageNumType == 2)
            {
                return "-".ToString() + nPageNum + "-";
            }
            else if (this._pageNumType == 3)
            {
                return String.Format("第{0}页", nPageNum);
            }
            else if (this._pageNumType == 4)
            {
                return String.Format("第{0}页，共{1}页", nPageNum, nPageCount + this._startPageNum);
            }
            else
            {
                return nPageNum.ToString();
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Setters compare before assigning, so PropertyChanged is raised only when the value
        /// actually changes.
        /// </summary>
        public bool IsPrintNumber
        {
            get { return _isPrintNumber; }
            set
            {
                if (this._isPrintNumber != value)
                {
                    this._isPrintNumber = value;
                    OnPropertyChanged("IsPrintNumber");
                }
            }
        }

        public int NumberPosIndex
        {
            get { return _numberPosIndex; }
            set
            {
                if (this._numberPosIndex != value)
                {
                    this._numberPosIndex = value;
                    OnPropertyChanged("NumberPosIndex");
                }
            }
        }

        public int StartPageNum
        {
            get { return _startPageNum; }
            set
            {
                if (this._startPageNum != value)
                {
                    this._startPageNum = value;
                    OnPropertyChanged("StartPageNum");
                }
            }
        }

        public int PageNumType
        {
            get { return _pageNumType; }
            set
            {
                if (this._pageNumType != value)
                {
                    this._pageNumType = value;
                    OnPropertyChanged("PageNumType");
                }
            }
        }

        public int PageTotal
        {
            get { return _pageTotal; }
            set
            {
                if (this._pageTotal != value)
                {
                    this._pageTotal = value;
                    OnPropertyChanged("PageTotal");
                }
            }
        }

        public int PageNumHeight
        {
            get { return _pageNumHeight; }
            set
            {
                if (this._pageNumHeight != value)
                {
                    this._pageNumHeight = value;
                    OnPropertyChanged("PageNumHeight");
                }
            }
        }

        public bool IsCheckHead
        {
            get { return _isCheckHead; }
            set
            {
                if (this._isCheckHead != value)
                {
                    this._isCheckHead = value;
                    OnPropertyChanged("IsCheckHead");
                }
            }
        }

        public int HeadHeight
        {
            get { return _headHeight; }
            set
            {
                if (this._headHeight != value)
                {
                    this._headHeight = value;
                    OnPropertyChanged("HeadHeight");
                }
            }
        }

        public int HeadPosIndex
        {
            get { return _headPosIndex; }
            set
            {
                if (this._headPosIndex != value)
                {
                    this._headPosIndex = value;
                    OnPropertyChanged("HeadPosIndex");
                }
            }
        }

        /// <summary>
        /// Values of 2 or more are stored and read as 1, so this property never selects the third
        /// font name. The comparison runs before the clamp, so setting 2 while 1 is stored still
        /// raises PropertyChanged.
        /// </summary>
        public int HeadFontIndex
        {
            get
            {
                if (_headFontIndex >= 2)
                {
                    return 1;//Bold no use
                }
                return this._headFontIndex;
            }
            set
            {
                if (this._headFontIndex != value)
                {
                    this._headFontIndex = value;
                    if (this._headFontIndex >= 2)
                    {
                        this._headFontIndex = 1;//Bold no use
                    }
                    OnPropertyChanged("HeadFontIndex");
                }
            }
        }

        public string HeadContent
        {
            get { return _headContent; }
            set
            {
                if (this._headContent != value)
                {
                    this._headContent = value;
                    OnPropertyChanged("HeadContent");
                }
            }
        }

        public bool IsCheckFoot
        {
            get { return _isCheckFoot; }
            set
            {
                if (this._isCheckFoot != value)
                {
                    this._isCheckFoot = value;
                    OnPropertyChanged("IsCheckFoot");
                }
            }
        }

        public int FootHeight
        {
            get { return _footHeight; }
            set
            {
                if (this._footHeight != value)
                {
                    this._footHeight = value;
                    OnPropertyChanged("FootHeight");
                }
            }
        }

        public int FootPosIndex
        {
            get { return _footPosIndex; }
            set
            {
                if (this._footPosIndex != value)
                {
                    this._footPosIndex = value;
                    OnPropertyChanged("FootPosIndex");
                }
            }
        }

        /// <summary>
        /// Same clamp to 1 as HeadFontIndex.
        /// </summary>
        public int FootFontIndex
        {
            get
            {
                if (_footFontIndex >= 2)
                {
                    return 1; //Bold no use
                }
                return this._footFontIndex;
            }
            set
            {
                if (this._footFontIndex != value)
                {
                    this._footFontIndex = value;
                    if (this._footFontIndex >= 2)
                    {
                        this._footFontIndex = 1; //Bold no use
                    }
                    OnPropertyChanged("FootFontIndex");
                }
            }
        }

        public string FootContent
        {
            get { return _footContent; }
            set
            {
                if (this._footContent != value)
                {
                    this._footContent = value;
                    OnPropertyChanged("FootContent");
                }
            }
        }

        public int LeftMargin
        {
            get { return _leftMargin; }
            set
            {
                if (this._leftMargin != value)
                {
                    this._leftMargin = value;
                    OnPropertyChanged("LeftMargin");
                }
            }
        }

        public int TopMargin
        {
            get { return _topMargin; }
            set
            {
                if (this._topMargin != value)
                {
                    this._topMargin = value;
                    OnPropertyChanged("TopMargin");
                }
            }
        }

        public int RightMargin
        {
            get { return _rightMargin; }
            set
            {
                if (this._rightMargin != value)
                {
                    this._rightMargin = value;
                    OnPropertyChanged("RightMargin");
                }
            }
        }

        public int BottomMargin
        {
            get { return _bottomMargin; }
            set
            {
                if (this._bottomMargin != value)
                {
                    this._bottomMargin = value;
                    OnPropertyChanged("BottomMargin");
                }
            }
        }

        public int Gutter
        {
            get { return _gutter; }
            set
            {
                if (this._gutter != value)
                {
                    this._gutter = value;
                    OnPropertyChanged("Gutter");
                }
            }
        }

        public int GutterPos
        {
            get { return _gutterpos; }
            set
            {
                if (this._gutterpos != value)
                {
                    this._gutterpos = value;
                    OnPropertyChanged("GutterPos");
                }
            }
        }

        /// <summary>
        /// Returns the live array, so a caller's edits change the names GetFontName returns.
        /// </summary>
        public string[] FontFamilyNames
        {
            get { return _fontFamilyNames; }
        }

        /// <summary>
        /// HeaderDistance and FooterDistance raise no PropertyChanged and are not carried by Copy
        /// or the copy constructor.
        /// </summary>
        public float HeaderDistance
        {
            get { return this._fHeaderDistance; }
            set { this._fHeaderDistance = value; }
        }

        public float FooterDistance
        {
            get { return this._fFooterDistance; }
            set { this._fFooterDistance = value; }
        }

        /// <summary>
        /// A header counts only when enabled and non-empty; every height and spacing calculation
        /// goes through this and ShouldPrintFooter.
        /// </summary>
        public bool ShouldPrintHeader
        {
            get { return _isCheckHead && !String.IsNullOrEmpty(_headContent); }
        }

        public bool ShouldPrintFooter
        {
            get { return _isCheckFoot && !String.IsNullOrEmpty(_footContent); }
        }

        /// <summary>
        /// Copied by Copy but raises no PropertyChanged.
        /// </summary>
        public bool ShouldReservedOneLine
        {
            get { return _bShouldReservedOneLine; }
            set { _bShouldReservedOneLine = value; }
        }
        #endregion

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate first, so a handler removed between the null check and the call
        /// cannot cause a NullReferenceException.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler temp = PropertyChanged;
            if (temp != null)
            {
                temp(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region MyRegion


        public string sPageSize
        {
            get { return "A4"; }
        }
        /// <summary>
        /// Page size is fixed at A4 portrait, in millimetres.
        /// </summary>
        public int PageWidth
        {
            get { return 210; }
        }

        public int PageHeight
        {
            get { return 297; }
        }

        /// <summary>
        /// Page height minus, at top and bottom, the larger of the margin and the header or footer
        /// height; with defaults and nothing printed, 297 - 25 - 25 = 247. Every read measures the
        /// header and footer text again, and the line and row properties below read this
        /// repeatedly.
        /// </summary>
        public double MainViewPageHeight  //纵向 毫米
        {
            get
            {
                float fHeaderHeight = this.CalculateHeaderHeight();
                float fFooterHeight = this.CalculateFooterHeight();
                return (this.PageHeight - Math.Max(this.TopMargin * 1.0f, fHeaderHeight) - Math.Max(this.BottomMargin * 1.0f, fFooterHeight));
            }
        }

        /// <summary>
        /// 210 - 24 - 24 = 162 with the default margins.
        /// </summary>
        public double MainViewPageWidth  //横向 毫米
        {
            get { return (this.PageWidth - this.LeftMargin - this.RightMargin); }
        }

        /// <summary>
        /// Converts the printable height to points, divides by the 12-point font size and then by
        /// 1.36, and truncates: 247 mm is 700.245 pt, then 58.35, then 42.9, giving 42.
        /// </summary>
        public int LineNumberPerPage
        {
            get { return (int)Math.Truncate(CentimetersToPoints(MainViewPageHeight / 10) / NormalFontSize / 1.36); }
        }

        /// <summary>
        /// 12 × 13.6 = 163.2, rounded to 163 and divided by 10 gives 16.3 pt, which
        /// PointsToMillimeters turns into 5.7 mm.
        /// </summary>
        public double DefaultLineHeightMM
        {
            get { return PointsToMillimeters(Math.Truncate(NormalFontSize * 13.6 + 0.5) / 10); }
        }

        /// <summary>
        /// Spreads the printable height evenly over the lines, rounded to 0.1 mm: 247 / 42 = 5.88,
        /// giving 5.9. The default applies only when no whole line fits, which also avoids dividing
        /// by zero.
        /// </summary>
        public double LineHeightMM
        {
            get
            {
                int lineNumberPerPage = LineNumberPerPage;
                if (0 == lineNumberPerPage)
                {
                    return DefaultLineHeightMM;
                }
                else
                {
                    return Math.Truncate(this.MainViewPageHeight / lineNumberPerPage * 10 + 0.5) / 10;
                }
            }
        }

        /// <summary>
        /// Rounded to 0.01 pt: 5.9 mm × 2.85 = 16.815, giving 16.82.
        /// </summary>
        public double LineHeight
        {
            get { return Math.Truncate(MillimetersToPoints(LineHeightMM) * 100 + 0.5) / 100; }
        }

        /// <summary>
        /// Rounded to whole pixels: 5.9 mm is 22.30 px, giving 22.
        /// </summary>
        public double LineHeightPixel
        {
            get { return Math.Truncate(MillimetersToPixels(LineHeightMM) + 0.5); }
        }

        public double NormalFontSize
        {
            get { return 12; }
        }

        public float TableFontSize
        {
            get { return this._fTableFontSize; }
        }

        /// <summary>
        /// 9 pt × 96 / 72 = 12 px.
        /// </summary>
        public float TableFontSizePixel
        {
            get { return this._fTableFontSize * 96 / 72; }
        }

        public string TableFontName
        {
            get { return this._strTableFontName; }
        }

        /// <summary>
        /// Each read creates a new Font sized in pixels; Font is IDisposable, so the caller owns
        /// the instance and must dispose it.
        /// </summary>
        public Font TableFont
        {
            get { return new Font(this._strTableFontName, this._fTableFontSize * 96 / 72, GraphicsUnit.Pixel); }
        }

        public string NormalFontName
        {
            get { return "SimSun"; }
        }

        /// <summary>
        /// Whole lines that fit in the printable height, minus one: 247 / 5.9 = 41.86, giving 41
        /// and then 40.
        /// </summary>
        public int MaxTableRowsNum
        {
            get { return (int)Math.Truncate(this.MainViewPageHeight / this.LineHeightMM) - 1; }
        }

        /// <summary>
        /// Rounds half up to whole 96-DPI pixels: 162 mm is 612.28 px, giving 612.
        /// </summary>
        public int UsedPageWidth
        {
            get { return (int)(((this.PageWidth - this.LeftMargin - this.RightMargin) / 25.4 * 96) + 0.5); }
        }

        /// <summary>
        /// Uses the margins only, ignoring header and footer text: 247 mm = 933.54 px, giving 934,
        /// or 910 after subtracting 24 when page numbers are on.
        /// </summary>
        public int UsedPageHeight
        {
            get
            {
                int nHeight = this.PageHeight - this.TopMargin - this.BottomMargin;
                if (this._isPrintNumber)
                {
                    nHeight = (int)(nHeight / 25.4 * 96 - 24 + 0.5);
                }
                else
                {
                    nHeight = (int)(nHeight / 25.4 * 96 + 0.5);
                }

                return nHeight;
            }
        }

        public int HeaderToTop
        {
            get { return 57; }
        }

        public int FooterToBottom
        {
            get { return 66; }
        }

        public int MaxCharCountPerLine
        {
            get
            {
                return 30;
            }
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Uses 28.35 points per centimetre and 2.85 per millimetre; the reverse conversions round
        /// to 0.01 cm and 0.1 mm, so a round trip may not return the input.
        /// </summary>
        public static double CentimetersToPoints(double dCentimeters)
        {
            return (dCentimeters * 28.35);
        }

        public static double PointsToCentimeters(double dPoints)
        {
            return Math.Truncate(dPoints / 28.35 * 100 + 0.5) / 100;
        }

        public static double MillimetersToPoints(double dMillimeters)
        {
            return (dMillimeters * 2.85);
        }

        public static double PointsToMillimeters(double dPoints)
        {
            return Math.Truncate(dPoints / 2.85 * 10 + 0.5) / 10;
        }

        public static double PixelsToPoints(double dPixels)
        {
            return (dPixels / 96 * 72);
        }

        /// <summary>
        /// Pixel conversions assume 96 pixels and 72 points per inch.
        /// </summary>
        public static double PointsToPixels(double dPoints)
        {
            return (dPoints / 72 * 96);
        }

        public static double MillimetersToPixels(double dMillimeters)
        {
            return (double)(dMillimeters / 25.4 * 96);
        }

        /// <summary>
        /// Rounds to 0.1 mm.
        /// </summary>
        public static double PixeslToMillimeters(double dPixels)
        {
            return Math.Truncate(dPixels / 96 * 25.4 * 10 + 0.5) / 10;
        }
        #endregion
    }
}
