/*
 * Implements a WPF ruler control that paints its own scale in OnRender instead of using child
 * elements. Each render copies the control's actual size into cached fields, recomputes how many
 * big and small cells to draw from GraduationBeg, GraduationEnd and GraduationStep, paints a
 * WhiteSmoke background and an axis line, then hands off to one of three tick-and-label painters.
 * StaffOrientation picks the painter: Vertocal uses DrawRulerH or DrawBiDirectional, and
 * transverse uses DrawRulerV. All of them share the cached size and cell-count fields and call
 * DrawSmallRuler for the minor ticks. Redraws are triggered from OnPropertyChanged for a fixed set
 * of properties, with IsReDraw acting as a manual trigger that resets itself.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Globalization;

namespace GarroRa
{
    public enum SmallCellFormat
    {
        smallCell_1 = 0,//小格为5个
        smallCell_2 = 1 //小格为10个
    };
    /// <summary>
    /// 标尺是纵向标尺(Vertocal)还是横向标尺(transverse)
    /// </summary>
    public enum StaffOrientation
    {
        /// <summary>
        /// 横向
        /// </summary>
        Vertocal = 0,
        /// <summary>
        /// 纵向
        /// </summary>
        transverse = 1,
    };
    /// <summary>
    /// 标尺位于数值轴的左边(left)、右边(right)、上边(top)还是下边(bottom)
    /// </summary>
    public enum StaffLoaction
    {
        /// <summary>
        /// 左
        /// </summary>
        left = 0,
        /// <summary>
        /// 右
        /// </summary>
        right = 1,
        /// <summary>
        /// 上
        /// </summary>
        top = 2,
        /// <summary>
        /// 下
        /// </summary>
        bottom = 3,
    };
    /// <summary>
    /// 标尺刻度值是正序(Asc)还是倒序(Des)
    /// </summary>
    public enum RulerValueOrientation
    {
        /// <summary>
        /// 正序
        /// </summary>
        Asc = 0,
        /// <summary>
        /// 倒序
        /// </summary>
        Des = 1,
    }

    /// <summary>
    /// Custom-drawn ruler control; its layout state lives in the private fields below and is
    /// refreshed at the start of every OnRender.
    /// </summary>
    public class SelreliaStaff : System.Windows.Controls.Control
    {
        #region 构造函数
        /// <summary>
        /// Registers all twelve dependency properties before any instance exists. Only
        /// StaffLoaction, StaffOrientation, RulerValueOrientation, StaffUnit and BiDirectional get
        /// explicit defaults; the others start at their type defaults (0, null or false).
        /// </summary>
        static SelreliaStaff()
        {
            GraduationBegProperty = DependencyProperty.Register("GraduationBeg", typeof(float), typeof(SelreliaStaff));
            GraduationEndProperty = DependencyProperty.Register("GraduationEnd", typeof(float), typeof(SelreliaStaff));
            GraduationStepProperty = DependencyProperty.Register("GraduationStep", typeof(float), typeof(SelreliaStaff));
            GraduationUnitProperty = DependencyProperty.Register("GraduationUnit", typeof(string), typeof(SelreliaStaff));
            SmallCellFmtProperty = DependencyProperty.Register("SmallCellFmt", typeof(SmallCellFormat), typeof(SelreliaStaff));
            IsReDrawProperty = DependencyProperty.Register("IsReDraw", typeof(bool), typeof(SelreliaStaff));
            StaffLoactionProperty = DependencyProperty.Register("StaffLoaction", typeof(StaffLoaction), typeof(SelreliaStaff), new PropertyMetadata(StaffLoaction.left));
            StaffOrientationProperty = DependencyProperty.Register("StaffOrientation", typeof(StaffOrientation), typeof(SelreliaStaff), new PropertyMetadata(StaffOrientation.Vertocal));
            RulerValueOrientationProperty = DependencyProperty.Register("RulerValueOrientation", typeof(RulerValueOrientation), typeof(SelreliaStaff), new PropertyMetadata(RulerValueOrientation.Asc));
            StaffNameProperty = DependencyProperty.Register("StaffName", typeof(string), typeof(SelreliaStaff));
            StaffUnitProperty = DependencyProperty.Register("StaffUnit", typeof(string), typeof(SelreliaStaff), new UIPropertyMetadata(""));
            BiDirectionalProperty = DependencyProperty.Register("BiDirectional", typeof(bool), typeof(SelreliaStaff), new UIPropertyMetadata(false));
            // Makes WPF look for a default style keyed on this control type, so a theme style can
            // supply the control template and appearance.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SelreliaStaff), new FrameworkPropertyMetadata(typeof(SelreliaStaff)));
        }
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        #endregion

        #region  依赖属性

        /// <summary>
        /// Assigned once in the static constructor, which is why these readonly fields have no
        /// initializers.
        /// </summary>
        public static readonly DependencyProperty GraduationBegProperty;
        public static readonly DependencyProperty GraduationEndProperty;
        public static readonly DependencyProperty GraduationStepProperty;
        public static readonly DependencyProperty GraduationUnitProperty;
        public static readonly DependencyProperty SmallCellFmtProperty;
        public static readonly DependencyProperty IsReDrawProperty;
        public static readonly DependencyProperty StaffLoactionProperty;
        public static readonly DependencyProperty StaffOrientationProperty;
        public static readonly DependencyProperty RulerValueOrientationProperty;
        public static readonly DependencyProperty StaffNameProperty;
        public static readonly DependencyProperty StaffUnitProperty;
        public static readonly DependencyProperty BiDirectionalProperty;

        #region CLR属性,包装器

        /// <summary>
        /// 标尺起始值
        /// </summary>
        public float GraduationBeg
        {
            get { return (float)GetValue(GraduationBegProperty); }
            set
            {
                SetValue(GraduationBegProperty, value);
                // Repaints at once when set through this wrapper; XAML or bindings that bypass the
                // wrapper rely on OnPropertyChanged instead.
                this.InvalidateVisual();
            }
        }
        /// <summary>
        /// 标尺终点值
        /// </summary>
        public float GraduationEnd
        {
            get { return (float)GetValue(GraduationEndProperty); }
            set { SetValue(GraduationEndProperty, value); }
        }
        /// <summary>
        /// 标尺大格间分度值
        /// </summary>
        public float GraduationStep
        {
            get { return (float)GetValue(GraduationStepProperty); }
            set { SetValue(GraduationStepProperty, value); }
        }
        /// <summary>
        /// 标尺单位
        /// </summary>
        public string GraduationUnit
        {
            get { return (string)GetValue(GraduationUnitProperty); }
            set { SetValue(GraduationUnitProperty, value); }
        }
        /// <summary>
        /// 标尺小格等分数
        /// </summary>
        public SmallCellFormat SmallCellFmt
        {
            get
            {
                return (SmallCellFormat)GetValue(SmallCellFmtProperty);
            }

            set
            {
                SetValue(SmallCellFmtProperty, value);
            }
        }
        /// <summary>
        /// 标志控件是否需要重绘
        /// </summary>
        public bool IsReDraw
        {
            // Works as a one-shot trigger: setting it to true forces a repaint in
            // OnPropertyChanged, which then puts it back to false.
            get
            {
                return (bool)GetValue(IsReDrawProperty);
            }

            set
            {
                SetValue(IsReDrawProperty, value);
            }
        }
        /// <summary>
        /// 标尺相对数值轴的位置
        /// </summary>
        public StaffLoaction StaffLoaction
        {
            get { return (StaffLoaction)GetValue(StaffLoactionProperty); }
            set
            {
                SetValue(StaffLoactionProperty, value);
            }
        }
        /// <summary>
        /// 标尺是纵向标尺(Vertocal)还是横向标尺(transverse)
        /// </summary>
        public StaffOrientation StaffOrientation
        {
            get { return (StaffOrientation)GetValue(StaffOrientationProperty); }
            set { SetValue(StaffOrientationProperty, value); }
        }
        /// <summary>
        /// 标尺刻度值是正序(Asc)还是倒序(Des)
        /// </summary>
        public RulerValueOrientation RulerValueOrientation
        {
            get { return (RulerValueOrientation)GetValue(RulerValueOrientationProperty); }
            set { SetValue(RulerValueOrientationProperty, value); }
        }
        /// <summary>
        /// 标尺名称
        /// </summary>
        public string StaffName
        {
            get { return (string)GetValue(StaffNameProperty); }
            set { SetValue(StaffNameProperty, value); }
        }
        /// <summary>
        /// 标尺单位
        /// </summary>
        public string StaffUnit
        {
            get { return (string)GetValue(StaffUnitProperty); }
            set { SetValue(StaffUnitProperty, value); }
        }
        /// <summary>
        /// 双向标尺
        /// </summary>
        public bool BiDirectional
        {
            get { return (bool)GetValue(BiDirectionalProperty); }
            set { SetValue(BiDirectionalProperty, value); }
        }
        #endregion
        #endregion

        #region 绘制标尺
        public const double _inchCm = 2.54;
        /// <summary>
        /// Length in pixels of a big tick mark; it is also used as the gap between ticks and
        /// labels.
        /// </summary>
        private double _pixelbigcell = 5;
        /// <summary>
        /// Length in pixels of a small tick mark drawn by DrawSmallRuler.
        /// </summary>
        private double _pixelsmallcell = 3;
        /// <summary>
        /// Number of big cells along the ruler, recomputed by CalcCellParameters on each render;
        /// DrawRulerV may shrink it further during a pass.
        /// </summary>
        private int _bigcellcount = 10;
        /// <summary>
        /// Number of small subdivisions per big cell; only the transverse branch of
        /// CalcCellParameters changes it, so Vertocal rulers keep the last value set.
        /// </summary>
        private int _smallcellcount = 5;
        /// <summary>
        /// Cached size used by every painter; set from ActualWidth/ActualHeight in Initalzed,
        /// falling back to 30 when that dimension is zero.
        /// </summary>
        private double _actualwidth = 30;
        private double _actualheight = 300;

        /// <summary>
        /// 绘制标尺
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            try
            {
                Pen axisPen = new Pen(new SolidColorBrush(Colors.Black), 0.5);
                // Freezing the pen makes it read-only, so WPF can reuse it across the many
                // DrawLine calls below.
                axisPen.Freeze();
                base.OnRender(drawingContext);
                // Must run before any drawing, because the painters read the cached size and cell
                // counts it sets.
                Initalzed();
                drawingContext.DrawRectangle(new SolidColorBrush(Colors.WhiteSmoke), null, new Rect(0, 0, ActualWidth, ActualHeight));
                // Below 3 pixels there is no room for ticks, so only the background is painted.
                if (ActualWidth < 3 || _actualheight < 3)
                {//如果控件无需绘制则直接返回
                    return;
                }
                Point startPoint = new Point();
                Point endPoint = new Point();
                // Vertocal places the axis as a vertical line at the right edge (location left) or
                // at x = 1; transverse places a horizontal line at the bottom edge (location top)
                // or at y = 0.
                if (this.StaffOrientation == StaffOrientation.Vertocal)//如果是横向标尺需要绘制主轴线
                {
                    startPoint.Y = 0;
                    endPoint.Y = _actualheight;
                    if (this.StaffLoaction == StaffLoaction.left)
                    {
                        startPoint.X = endPoint.X = _actualwidth;
                    }
                    else
                    {
                        startPoint.X = endPoint.X = 1;
                    }
                }
                else
                {
                    startPoint.X = 0;
                    endPoint.X = _actualwidth;
                    if (this.StaffLoaction == StaffLoaction.top)
                    {
                        startPoint.Y = endPoint.Y = _actualheight;
                    }
                    else
                    {
                        startPoint.Y = endPoint.Y = 0;
                    }
                }
                drawingContext.DrawLine(axisPen, startPoint, endPoint);
                // BiDirectional only has an effect on Vertocal rulers; transverse rulers always
                // use DrawRulerV.
                if (this.StaffOrientation == StaffOrientation.Vertocal)
                {//绘制标尺
                    if (BiDirectional)
                        DrawBiDirectional(drawingContext, axisPen);
                    else
                        DrawRulerH(drawingContext, axisPen);
                }
                else
                {
                    DrawRulerV(drawingContext, axisPen);
                }
            }
            catch (Exception er)
            {
                // Any drawing exception ends the paint pass with only a console message, leaving
                // whatever was already drawn.
                Console.WriteLine(er.Message);
            }
        }
        /// <summary>
        /// 当依赖属性改变时调用，依赖属性,比较新旧属性，触发强制刷新
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            // Only range, step, the IsReDraw trigger and size changes cause a repaint here; other
            // properties such as StaffName or StaffLoaction are not in this list.
            if (e.Property.Name == "GraduationBeg" || e.Property.Name == "GraduationEnd" || e.Property.Name == "GraduationStep" || e.Property.Name == "IsReDraw" || e.Property.Name == "ActualWidth" || e.Property.Name == "ActualHeight")
            {
                // Skips the change caused by the reset below, so clearing IsReDraw does not
                // repaint a second time.
                if (e.Property.Name == "IsReDraw" && !this.IsReDraw)
                {
                    return;
                }
                this.InvalidateVisual();
                // SetCurrentValue clears the trigger without replacing a binding or local value on
                // IsReDraw, so the same property can trigger again later.
                SetCurrentValue(IsReDrawProperty, false);
            }
        }
        /// <summary>
        /// 计算大小格绘制参数及最小是否足够显示刻度值
        /// </summary>
        private void Initalzed()
        {
            _actualwidth = ActualWidth;
            _actualheight = ActualHeight;
            if (this.StaffOrientation == StaffOrientation.Vertocal)
            {
                // A zero ActualWidth (Vertocal) or ActualHeight (transverse) falls back to 30 and
                // also writes Width or Height, which makes layout give the control a real size
                // later.
                if (this.ActualWidth == 0)
                {
                    _actualwidth = 30;
                    this.Width = 30;
                }
            }
            else
            {
                if (this.ActualHeight == 0)
                {
                    _actualheight = 30;
                    this.Height = 30;
                }
            }
            // Cell counts depend on the orientation and the range, so they are recomputed on every
            // render rather than cached.
            CalcCellParameters();
        }

        /// <summary>
        /// 计算大小格绘制参数
        /// </summary>
        private void CalcCellParameters()
        {
            // A step of 0 would divide by zero below, so the counts from the previous render are
            // kept.
            if (GraduationStep == 0)
            {
                return;
            }
            double count = GraduationStep;
            // This rounded step is overwritten in both branches below.
            this._bigcellcount = System.Convert.ToInt32(count + 0.5);
            if (this.StaffOrientation == StaffOrientation.Vertocal)
            {
                // Vertocal rulers always use four big cells, whatever the range or step.
                _bigcellcount = 4;
            }
            else
            {
                // Rounds range/step to the nearest whole number of steps, e.g. Beg 0, End 1000,
                // Step 10 gives stepCount 100.
                int stepCount = (int)((GraduationEnd - GraduationBeg) / count + 0.5);//取整步数
                // Rounds stepCount/10, with a minimum of 1; for stepCount 100 this gives 10, and
                // for stepCount 30 it gives (int)3.5 = 3.
                int _unitvalue = (int)((stepCount * 100.0) / 1000 + 0.5); //每打印1000个测点,需要折算的单位数
                if (_unitvalue == 0)
                {
                    _unitvalue = 1;
                }
                // Steps per big cell is _unitvalue, so 100 steps at unit 10 give 10 big cells, and
                // 30 steps at unit 3 give 10 big cells.
                this._bigcellcount = (int)(stepCount * 1.0 / _unitvalue + 0.5);//大格数 
                // Splits each big cell by a divisor of its unit count, e.g. unit 10 gives 5 small
                // cells and unit 3 gives 3.
                _smallcellcount = GetMaxDivisor(_unitvalue);//小格数  
            }
            // Keeps at least one big cell so that width/_bigcellcount in the painters never
            // divides by zero.
            if (this._bigcellcount == 0)
            {
                this._bigcellcount = 1;
            }
        }
        /// <summary>
        /// 小于5取stepCount,大于5获取能整除的最大整数
        /// </summary>
        /// <param name="stepCount"></param>
        /// <returns></returns>
        private int GetMaxDivisor(int stepCount)
        {
            // Values up to 5 are returned unchanged, so unit 1 gives one small cell and no minor
            // ticks are drawn.
            if (stepCount <= 5)
                return stepCount;
            // Searches from 5 down to 2 for the largest divisor, e.g. 12 returns 4 and 9 returns
            // 3.
            for (int i = 5; i >= 2; i--)
                if (stepCount % i == 0)
                    return i;
            // Reached only when no number from 2 to 5 divides the count, e.g. 7; then five small
            // cells are used anyway.
            return 5;
        }

        /// <summary>
        /// 绘制一行横向的大格图
        /// </summary>
        /// <param name="drawingcontext"></param>
        private void DrawRulerH(DrawingContext drawingcontext, Pen pen)
        {
            // Value covered by one big cell, e.g. range 0 to 100 over 4 cells gives 25.
            double delta = (GraduationEnd - GraduationBeg) / (_bigcellcount);
            double X1 = 0, Y1 = 0;
            double CellWidth = 0;//大格宽度         
            double X2 = 2, Y2 = 2;
            // The widest expected label is measured from GraduationEnd, and that size sets the
            // label spacing and offsets for every cell.
            string label = GraduationEnd.ToString("0");
            FormattedText bigCellTextFormat = GetFormattedText(label, FlowDirection.LeftToRight);
            CellWidth = _actualwidth / this._bigcellcount;
            // Labels are drawn only every _gridcount cells so they do not overlap; with a label
            // width plus extent of 80 and cells 50 wide, (int)(1.6 + 0.5) = 2, so every second
            // cell gets a label.
            int _gridcount = (int)((bigCellTextFormat.Width + bigCellTextFormat.Extent) / CellWidth + 0.5);
            if (_gridcount == 0) _gridcount = 1;
            // Ticks hang up from the bottom edge when the ruler is on top, and down from y = 0
            // otherwise; labels sit just beyond the tick length on the same side.
            Y1 = this.StaffLoaction == StaffLoaction.top ? (_actualheight - this._pixelbigcell) : 0;
            if (this.StaffLoaction == StaffLoaction.top)
            {
                Y2 = _actualheight - bigCellTextFormat.Height - this._pixelbigcell;
            }
            else
            {
                Y2 = this._pixelbigcell;
            }

            // The loop stops before i == _bigcellcount, so no tick is drawn at the far end (x =
            // width).
            for (int i = 0; i < this._bigcellcount; i++)
            {
                X1 = i * CellWidth;
                X2 = X1;
                drawingcontext.DrawLine(pen, new Point(X1, Y1), new Point(X1, Y1 + this._pixelbigcell));
                DrawSmallRuler(drawingcontext, pen, this.StaffOrientation == GarroRa.StaffOrientation.Vertocal ? X1 : Y1, CellWidth);
                // The ruler name takes the first cell, which is also why labels start at i != 0;
                // for Des it is placed about two name-widths from the right edge.
                if (i == 0 && !string.IsNullOrEmpty(StaffName))
                {
                    FormattedText StaffNameTextFormat = GetFormattedText(StaffName, FlowDirection.LeftToRight);
                    double _rtlStaffX = (this.RulerValueOrientation == GarroRa.RulerValueOrientation.Des) ? _actualwidth : 0;
                    _rtlStaffX = this.RulerValueOrientation == GarroRa.RulerValueOrientation.Des ? (int)(_rtlStaffX - StaffNameTextFormat.Width * 2) : 5;
                    double _rtlStaffY = Y2;
                    if (this.StaffLoaction == StaffLoaction.top)
                        _rtlStaffY -= StaffNameTextFormat.Height * 0.3;
                    else
                        _rtlStaffY += StaffNameTextFormat.Height * 0.3;
                    drawingcontext.DrawText(StaffNameTextFormat, new Point(_rtlStaffX, _rtlStaffY));
                }
                // Cell 0 never gets a label; after that, only multiples of _gridcount do.
                if (i != 0 && i % _gridcount == 0)
                {
                    double _rtlCellValue = 0;
                    FlowDirection flowDirection = this.RulerValueOrientation == GarroRa.RulerValueOrientation.Des ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
                    if (this.RulerValueOrientation == GarroRa.RulerValueOrientation.Des)
                    {
                        // Des counts down from the right: with Beg 0, delta 25 and 4 cells, i = 1
                        // is labelled 75 and i = 3 is labelled 25.
                        _rtlCellValue = GraduationBeg + (this._bigcellcount - i) * delta;
                        X2 += bigCellTextFormat.Width / 2;
                    }
                    else if (this.RulerValueOrientation == GarroRa.RulerValueOrientation.Asc)
                    {
                        // Asc labels are shifted left by half the measured end-label width so they
                        // sit roughly centered on the tick.
                        _rtlCellValue = GraduationBeg + i * delta;
                        X2 -= bigCellTextFormat.Width / 2;
                    }
                    if (this.StaffOrientation == GarroRa.StaffOrientation.Vertocal)
                        label = _rtlCellValue.ToString("0");
                    else
                        label = _rtlCellValue.ToString("0.0");
                    FormattedText _rtltextformat = GetFormattedText(label, flowDirection);
                    drawingcontext.DrawText(_rtltextformat, new Point(X2, Y2));

                }
            }
            // The unit is drawn at the left edge, offset from the label row; the sign of the
            // offset depends on whether the ruler is at the bottom.
            if (!string.IsNullOrEmpty(StaffUnit))
            {
                X2 = 2;
                FormattedText StaffUnitTextFormat = GetFormattedText(StaffUnit, FlowDirection.LeftToRight);
                if (this.StaffLoaction == StaffLoaction.bottom)
                    Y2 += StaffUnitTextFormat.Height / 2;
                else
                    Y2 -= StaffUnitTextFormat.Height * 2 / 3;
                drawingcontext.DrawText(StaffUnitTextFormat, new Point(X2, Y2));
            }
        }

        /// <summary>
        /// 绘制一行纵向的大格图
        /// </summary>
        /// <param name="drawingcontext"></param>
        private void DrawRulerV(DrawingContext drawingcontext, Pen pen)
        {
            // Transverse rulers lay cells along the height, so CellWidth here is the cell height.
            double delta = (GraduationEnd - GraduationBeg) / (_bigcellcount);
            double X1 = 0, Y1 = 0;
            double CellWidth = 0;//大格宽度         
            double X2 = 2, Y2 = 2;
            string label = GraduationEnd.ToString("0");
            FormattedText bigCellTextFormat = GetFormattedText(label, FlowDirection.LeftToRight);
            CellWidth = _actualheight / this._bigcellcount;
            // Ticks sit at the right edge (width − 5) for location left and at x = 5 otherwise;
            // labels are right-aligned against the ticks for location right and start at x = 2
            // otherwise.
            X1 = this.StaffLoaction == StaffLoaction.left ? (_actualwidth - this._pixelbigcell) : this._pixelbigcell;
            if (this.StaffLoaction == StaffLoaction.right)
            {
                X2 = _actualwidth - this._pixelbigcell - bigCellTextFormat.Width;
            }
            else
            {
                X2 = 2;
            }
            // Each cell needs 1.5 text heights, or neighbouring labels would overlap.
            double minLbHeight = bigCellTextFormat.Height * 1.5d;
            if (this.StaffOrientation == StaffOrientation.transverse && CellWidth < minLbHeight)
            {
                // Merges cells by the smallest power of two that reaches the minimum height; with
                // a 24-pixel minimum and 5-pixel cells, log2(4.8) ≈ 2.26 rounds up to 3, so 8
                // cells become one.
                int _times = (int)Math.Ceiling(Math.Log(minLbHeight / CellWidth, 2));
                _times = (int)Math.Pow(2, _times * 1d);
                // Integer division changes the shared field for the rest of this pass, e.g. 40
                // cells become 5 cells of 40 pixels each; the next CalcCellParameters call resets
                // it unless GraduationStep is 0.
                _bigcellcount = _bigcellcount / _times;
                CellWidth = CellWidth * _times;
                delta = delta * _times;
            }
            double wan = 0;
            // Runs through i == _bigcellcount inclusive, so both ends of the range get a tick and
            // a label.
            for (int i = 0; i <= this._bigcellcount; i++)
            {
                Y1 = i * CellWidth;
                Y2 = Y1;
                drawingcontext.DrawLine(pen, new Point(X1, Y1), new Point(X1 + this._pixelbigcell, Y1));
                DrawSmallRuler(drawingcontext, pen, this.StaffOrientation == GarroRa.StaffOrientation.Vertocal ? X1 : Y1, CellWidth);
                double _rtlCellValue = 0;
                FlowDirection flowDirection = FlowDirection.LeftToRight;
                _rtlCellValue = GraduationBeg + i * delta;
                if (this.StaffOrientation == GarroRa.StaffOrientation.Vertocal)
                    label = _rtlCellValue.ToString("0");
                else
                    label = _rtlCellValue.ToString("0.0");
                FormattedText _rtltextformat = GetFormattedText(label, flowDirection);
                // Labels are normally centered on their tick; the first is pushed fully below the
                // top edge, and the last fully above the bottom edge.
                double offsetY = _rtltextformat.Height / 2;
                if (Y2 == 0) offsetY = 0;
                if (i == this._bigcellcount)
                {
                    offsetY = _rtltextformat.Height;
                    // The last label's width is kept so that the unit can be placed just to its
                    // right after the loop.
                    wan = _rtltextformat.Width;
                }
                drawingcontext.DrawText(_rtltextformat, new Point(X2, Y2 - offsetY));

                // The name is drawn near the middle cell, rotated 90 degrees about its own origin,
                // so it reads down the ruler.
                if (i == _bigcellcount / 2 && !string.IsNullOrEmpty(StaffName))
                {
                    FormattedText StaffNameTextFormat = GetFormattedText(StaffName, FlowDirection.LeftToRight);
                    Y2 = Y2 + StaffNameTextFormat.Height;
                    // The rotation centre is moved one text height down first, so the rotated text
                    // starts below the middle label.
                    RotateTransform tra = new RotateTransform(90, X2, Y2);
                    drawingcontext.PushTransform(tra);
                    drawingcontext.DrawText(StaffNameTextFormat, new Point(X2, Y2));
                    drawingcontext.Pop();
                }
            }

            // Y2 still holds the last cell's position, so the unit ends up one text height above
            // the bottom label.
            if (!string.IsNullOrEmpty(StaffUnit))
            {
                FormattedText StaffUnitTextFormat = GetFormattedText(StaffUnit, FlowDirection.LeftToRight);
                Y2 = Y2 - StaffUnitTextFormat.Height;
                X2 = X2 + wan;
                drawingcontext.DrawText(StaffUnitTextFormat, new Point(X2, Y2));
            }
        }

        /// <summary>
        /// 绘制小格刻度线
        /// </summary>
        /// <param name="drawingcontext"></param>
        /// <param name="_Y1"></param>
        private void DrawSmallRuler(DrawingContext drawingcontext, Pen pen, double _Y1, double cellheight)
        {
            // Spacing between minor ticks, e.g. a 50-pixel cell split into 5 gives ticks 10 pixels
            // apart.
            double X1 = 0, Y1 = 0, cellwidth = cellheight / this._smallcellcount;
            // Transverse rulers draw short horizontal ticks against the right edge (location left)
            // or the left edge; Vertocal rulers draw short vertical ticks from the bottom
            // (location top) or the top.
            if (this.StaffOrientation == GarroRa.StaffOrientation.transverse)
            {
                X1 = this.StaffLoaction == StaffLoaction.left ? (_actualwidth - this._pixelsmallcell) : 0;
            }
            else
            {
                Y1 = this.StaffLoaction == StaffLoaction.top ? (_actualheight - this._pixelsmallcell) : 0;
            }
            // Starts at 1 and stops before _smallcellcount because both cell boundaries already
            // carry big ticks, so a 5-cell split draws 4 ticks.
            for (int i = 1; i < this._smallcellcount; i++)
            {
                if (this.StaffOrientation == GarroRa.StaffOrientation.transverse)
                {
                    Y1 = _Y1 + i * cellwidth;
                    drawingcontext.DrawLine(pen, new Point(X1, Y1), new Point(X1 + this._pixelsmallcell, Y1));
                }
                else
                {
                    X1 = _Y1 + i * cellwidth;
                    drawingcontext.DrawLine(pen, new Point(X1, Y1), new Point(X1, Y1 + this._pixelsmallcell));
                }
            }
        }

        /// <summary>
        /// 设置文本格式
        /// </summary>
        /// <param name="text"></param>
        /// <param name="flowd"></param>
        /// <returns></returns>
        private FormattedText GetFormattedText(string text, FlowDirection flowd = FlowDirection.LeftToRight)
        {
            // Every label uses the same fixed zh-cn culture, Microsoft YaHei font, 12-unit size
            // and black brush, so measured sizes are consistent between calls.
            return new FormattedText(text, CultureInfo.GetCultureInfo("zh-cn"), flowd, new Typeface("Microsoft YaHei"), 12, Brushes.Black);
        }

        #region 绘制双向标尺

        /// <summary>
        /// 绘制双向横标尺
        /// </summary>
        /// <param name="drawingcontext"></param>
        private void DrawBiDirectional(DrawingContext drawingcontext, Pen pen)
        {
            // Half the big cells cover the full range; with the fixed count of 4 in Vertocal mode,
            // range 0 to 100 gives a delta of 50.
            double delta = (GraduationEnd - GraduationBeg) / (_bigcellcount / 2);
            double X1 = 0, Y1 = 0;
            double CellWidth = 0;//大格宽度         
            double X2 = 2, Y2 = 2;
            string label = GraduationEnd.ToString("0");
            FormattedText bigCellTextFormat = GetFormattedText(label, FlowDirection.LeftToRight);
            // The cells span the full width, like DrawRulerH, but there is no _gridcount spacing:
            // cells 1 to 3 are all labelled.
            CellWidth = _actualwidth / this._bigcellcount;
            Y1 = this.StaffLoaction == StaffLoaction.top ? (_actualheight - this._pixelbigcell) : 0;
            if (this.StaffLoaction == StaffLoaction.top)
            {
                Y2 = _actualheight - bigCellTextFormat.Height - this._pixelbigcell;
            }
            else
            {
                Y2 = this._pixelbigcell;
            }

            // Like DrawRulerH, no tick is drawn at the far end, and cell 0 gets no label.
            for (int i = 0; i < this._bigcellcount; i++)
            {
                X1 = i * CellWidth;
                X2 = X1;
                drawingcontext.DrawLine(pen, new Point(X1, Y1), new Point(X1, Y1 + this._pixelbigcell));
                DrawSmallRuler(drawingcontext, pen, this.StaffOrientation == GarroRa.StaffOrientation.Vertocal ? X1 : Y1, CellWidth);

                if (i != 0)
                {
                    double _rtlCellValue = 0;
                    FlowDirection flowDirection = this.RulerValueOrientation == GarroRa.RulerValueOrientation.Des ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
                    // For Beg 0, End 100 and 4 cells, cell 1 shows End − delta = 50, cell 2 shows
                    // Beg = 0, and cell 3 shows (3 − 2) × 50 = 50.
                    if (i == 1)
                    {
                        _rtlCellValue = GraduationEnd - i * delta;
                    }
                    else if (i == 3)
                    {
                        // Unlike the other cells, this value does not add GraduationBeg; it is
                        // measured from zero.
                        _rtlCellValue = (i - this._bigcellcount / 2) * delta;
                    }
                    else
                        _rtlCellValue = GraduationBeg;
                    if (this.StaffOrientation == GarroRa.StaffOrientation.Vertocal)
                        label = _rtlCellValue.ToString("0");
                    else
                        label = _rtlCellValue.ToString("0.0");
                    FormattedText _rtltextformat = GetFormattedText(label, flowDirection);
                    // Each label is centered on its own measured width, not on the width of the
                    // end label as in DrawRulerH.
                    X2 -= _rtltextformat.Width / 2;
                    drawingcontext.DrawText(_rtltextformat, new Point(X2, Y2));
                }
            }
            // The unit is placed exactly as in DrawRulerH, relative to the label row.
            if (!string.IsNullOrEmpty(StaffUnit))
            {
                X2 = 2;
                FormattedText StaffUnitTextFormat = GetFormattedText(StaffUnit, FlowDirection.LeftToRight);
                if (this.StaffLoaction == StaffLoaction.bottom)
                    Y2 += StaffUnitTextFormat.Height / 2;
                else
                    Y2 -= StaffUnitTextFormat.Height * 2 / 3;
                drawingcontext.DrawText(StaffUnitTextFormat, new Point(X2, Y2));
            }
        }

        #endregion
        #endregion

    }
}
