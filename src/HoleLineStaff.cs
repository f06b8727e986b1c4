/*
 * Draws two hole-profile curves from two profile data sets held in App.myAppFile, mirrored about
 * the vertical centre line, with an optional right-minus-left difference line, and lets the user
 * pick a depth and mark a depth range on one side. OnRender calls DrawImage, which turns valid
 * HoleLineM samples into points through GetHoleLinePoints or CalcAvgLine and caches the picture in
 * a RenderTargetBitmap. OnRender then overlays the selected-depth ruler, the value labels and the
 * blue range line. Left click and the Up/Down keys set SelectedIndex. A right press and drag set
 * beginIndex and endIndex, and SureGuanXie applies Guanxie to that range and raises
 * HoleLineLstChanged. The curves, ruler and mouse handlers do nothing while either profile index
 * is -1, so InitializedDataContext must supply both indices first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace GarroRa
{
    /// <summary>
    /// 孔型曲线数据
    /// </summary>
    public class HoleLineStaff : MyBaseStaff
    {

        #region 依赖属性
        /// <summary>
        ///开始深度值
        /// </summary>
        public static readonly DependencyProperty StartDeepValueProperty = DependencyProperty.Register("StartDeepValue",
            typeof(float), typeof(HoleLineStaff), new UIPropertyMetadata(0.0f));
        /// <summary>
        /// Depth at the top of the view. DrawImage subtracts it from HoleDeep to get the visible
        /// depth span, and the mouse handlers add it back when turning a Y position into a sample
        /// index. Changing it redraws through OnPropertyChanged.
        /// </summary>
        public float StartDeepValue
        {
            get { return (float)GetValue(StartDeepValueProperty); }

            set { SetValue(StartDeepValueProperty, value); }
        }

        /// <summary>
        ///半径量程
        /// </summary>
        public static readonly DependencyProperty RadiuValueProperty = DependencyProperty.Register("RadiuValue",
            typeof(int), typeof(HoleLineStaff), new UIPropertyMetadata(3200));
        /// <summary>
        /// Half of the horizontal range in HoleLineM units. DrawImage maps 2 × RadiuValue onto
        /// ActualWidth, so with the default 3200 and a 400-wide control one pixel is 16 units.
        /// Points are clamped to this range, and a value of zero falls back to a ratio of 1.
        /// </summary>
        public int RadiuValue
        {
            get { return (int)GetValue(RadiuValueProperty); }

            set { SetValue(RadiuValueProperty, value); }
        }


        /// <summary>
        ///是否平滑
        /// </summary>
        public static readonly DependencyProperty IsSmoothProperty = DependencyProperty.Register("IsSmooth",
            typeof(bool), typeof(HoleLineStaff), new UIPropertyMetadata(false));
        /// <summary>
        /// When true, each plotted point is the mean of the sample and its neighbours, as done in
        /// GetHoleLinePoints and CalcAvgLine.
        /// </summary>
        public bool IsSmooth
        {
            get { return (bool)GetValue(IsSmoothProperty); }

            set { SetValue(IsSmoothProperty, value); }
        }

        /// <summary>
        ///是否显示夹角
        /// </summary>
        public static readonly DependencyProperty IsShowCantProperty = DependencyProperty.Register("IsShowCant",
            typeof(bool), typeof(HoleLineStaff), new UIPropertyMetadata(false));
        /// <summary>
        /// Adds the purple right-minus-left line, which is drawn only while both sides are shown.
        /// </summary>
        public bool IsShowCant
        {
            get { return (bool)GetValue(IsShowCantProperty); }

            set { SetValue(IsShowCantProperty, value); }
        }
        #endregion

        //绘图结果
        private RenderTargetBitmap _bmp = null;
        //剖面点数
        private int _realDeepCount = 0;
        //位图宽
        int bmpwidth = 0;
        //位图高
        int bmpheight = 0;
        /// <summary>
        /// Copies of the control size, taken at each render by CurrentValue.
        /// </summary>
        private double _actualwidth = 100;
        private double _actualheight = 100;

        //真实值与截图的像素比例
        double _bitmapPixelX = 1;
        /// <summary>
        /// Scale from bitmap pixels to control units on each axis. Every coordinate formula
        /// multiplies by it and the mouse code divides by it, and the mouse handlers skip their
        /// work when either value is zero.
        /// </summary>
        double _bitmapPixelY = 1;
        //言度脉冲与像素比例
        double _deeppixelratio = 1;
        //半径脉冲像素比e
        double _radiupixelratio = 1;
        //绘制用变量
        int LProfileI = -1;
        /// <summary>
        /// Indexes of the left and right profile data sets in App.myAppFile. A value of -1 means
        /// none is loaded, which blocks drawing of the curves and all mouse handling.
        /// </summary>
        int RProfileI = -1;

        //是否调宽
        bool isadjustL = false;
        /// <summary>
        /// Marks which side the current right-button range belongs to. At most one flag is set,
        /// chosen by which half of the control was pressed.
        /// </summary>
        bool isadjustR = false;

        //调宽开始位置
        int beginIndex = -1;
        //结束位置
        int endIndex = -1;

        //鼠标右键是否按下
        bool Rbutton = false;
        /// <summary>
        /// 是否重新调宽
        /// </summary>
        bool isReAdjust = true;

        //开始调宽的位置
        int beginDeepIndex = 0;
        //结束位置
        int endDeepIndex = 0;

        /// <summary>
        /// Whether the left and right curves are drawn and can be adjusted. ShowHoleLine sets
        /// these, and InitializedDataContext resets them to true.
        /// </summary>
        bool _isShowLeft = true;
        bool _isShowRight = true;

        /// <summary>
        /// 右键是否弹开界面
        /// </summary>
        bool bShowContextMenu = false;


        /// <summary>
        /// Points the default style key at this type, so a theme style keyed on HoleLineStaff is
        /// applied.
        /// </summary>
        static HoleLineStaff()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(HoleLineStaff), new FrameworkPropertyMetadata(typeof(HoleLineStaff)));
        }
     
        #region
        /// <summary>
        /// Paints the background first. Once both profiles are loaded, it rebuilds the cached
        /// bitmap, stretches it over the control, and overlays the ruler, labels and range line.
        /// The border and centre axis are drawn last so they sit on top, except when a profile
        /// index fails to resolve and the method returns early.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Stores the current size before any drawing uses it.
            CurrentValue();
            //背景
            drawingContext.DrawRectangle(new SolidColorBrush(Colors.WhiteSmoke), null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));

            //已加载数据
            if (LProfileI != -1 && RProfileI != -1)
            {
                //已调数据(左输入)
                ProfileDataCollections NowInDataL = App.myAppFile.GetProfileDataByIndex(LProfileI);
                //右已调数据
                ProfileDataCollections NowInDataR = App.myAppFile.GetProfileDataByIndex(RProfileI);
                // Stops before DrawImage when either index no longer resolves to data.
                if (NowInDataL == null || NowInDataR == null)
                {
                    return;
                }

                //根据缓存刷新
                DrawImage();

                if (_bmp != null)
                {
                    drawingContext.DrawImage(_bmp, new Rect(0, 0, this.ActualWidth, this.ActualHeight));
                    var lft = NowInDataL.HoleLineLst;
                    var rlt = NowInDataR.HoleLineLst;
                    // Depths of the first and last slices, taken as index times ShiftStep. The
                    // ruler and range line are measured from this value; for example, HeadIndex
                    // 200 with a ShiftStep of 0.01 puts the top at 2.0.
                    float beginDeepValue = (float)(NowInDataL.HeadIndex * App.myAppFile.ShiftStep);//这里读深度值 匹配
                    float EndDeepValue = (float)(NowInDataL.TailIndex * App.myAppFile.ShiftStep);//这里读深度值 匹配
                    //画标尺
                    #region 画标尺
                    HoleLineData Ltemp = lft.Find(line => line.Num == this.SelectedIndex);
                    // The ruler is drawn only when the sample whose Num equals SelectedIndex lies
                    // between the first and last depths. H converts its relative depth to pixels:
                    // a sample 5.0 below the top at 0.02 depth per pixel gives H = 250.
                    if (Ltemp != null && Ltemp.DeepValue >= beginDeepValue && Ltemp.DeepValue <= EndDeepValue)
                    {
                        double H = (Ltemp.DeepValue - beginDeepValue) / _deeppixelratio * _bitmapPixelY;
                        drawingContext.DrawLine(new Pen(new SolidColorBrush(Colors.Red), 1), new Point(0, H), new Point(this.ActualWidth, H));

                        FormattedText temp = GetFormattedText((Ltemp.DeepValue - beginDeepValue).ToString("0.00"), FlowDirection.LeftToRight);
                        //左边显示深度值
                        drawingContext.DrawText(temp, new Point(5, H));

                        // Wd is the label's x position. For the left value it starts at the
                        // curve's x position and is clamped between the label width and the centre
                        // minus the label width, which keeps the text inside the left half.
                        double Wd = 0;
                        if (_isShowLeft)
                        {
                            //左边显示 左值
                            temp = GetFormattedText(Ltemp.HoleLineM.ToString("0.00"), FlowDirection.RightToLeft);
                            // Uses the same mapping as GetHoleLinePoints: with a width of 400 and
                            // 16 units per pixel, a HoleLineM of 800 lands at 200 - 50 = 150.
                            Wd = (bmpwidth * 1.0 / 2 - Ltemp.HoleLineM / _radiupixelratio) * _bitmapPixelX;
                            if (Wd < temp.Width)
                            {
                                Wd = temp.Width;
                            }
                            else if (Wd > this.ActualWidth / 2 - temp.Width)
                            {
                                Wd = this.ActualWidth / 2 - temp.Width;
                            }
                            drawingContext.DrawText(temp, new Point(Wd, H - temp.Height));
                        }

                        //右边的
                        HoleLineData Rtemp = rlt.Find(line => line.Num == this.SelectedIndex);
                        // The right value is looked up separately, so it appears only when the
                        // right list also has the selected sample in range. Its label is clamped
                        // to the right half.
                        if (Rtemp != null && Rtemp.DeepValue >= beginDeepValue && Rtemp.DeepValue <= EndDeepValue)
                        {
                            temp = GetFormattedText(Rtemp.HoleLineM.ToString("0.00"), FlowDirection.LeftToRight);
                            Wd = (bmpwidth * 1.0 / 2 + Rtemp.HoleLineM / _radiupixelratio) * _bitmapPixelX;
                            if (Wd < this.ActualWidth / 2 + temp.Width)
                            {
                                Wd = this.ActualWidth / 2 + temp.Width;
                            }
                            else if (Wd > this.ActualWidth - temp.Width)
                            {
                                Wd = this.ActualWidth - temp.Width;
                            }
                            drawingContext.DrawText(temp, new Point(Wd, H - temp.Height));
                        }
                    }
                    #endregion

                    //右键拖拉线
                    if (isadjustL || isadjustR)
                    {
                        // The range line appears only once a drag has set endIndex beyond
                        // beginIndex, and only while beginIndex is not below the first slice
                        // index. Both indexes address HoleLineLst directly.
                        if (beginIndex >= beginDeepIndex && beginIndex < endIndex)
                        {
                            //计算坐标
                            Point LPt = new Point();
                            Point RPt = new Point();
                            // The start point is the sample at beginIndex on the side being
                            // adjusted. It is placed with the same mirror rule as the curves: the
                            // left side subtracts from the centre and the right side adds to it.
                            var temp1 = isadjustL ? lft[beginIndex] : rlt[beginIndex];
                            LPt.Y = (temp1.DeepValue - beginDeepValue) / _deeppixelratio * _bitmapPixelY;
                            if (isadjustL)
                            {
                                LPt.X = (bmpwidth * 1.0 / 2.0 - temp1.HoleLineM / _radiupixelratio) * _bitmapPixelX;
                            }
                            else
                            {
                                LPt.X = (bmpwidth * 1.0 / 2.0 + temp1.HoleLineM / _radiupixelratio) * _bitmapPixelX;
                            }
                            // The end point is the sample at endIndex, so the blue line joins the
                            // two ends of the marked range.
                            temp1 = isadjustL ? lft[endIndex] : rlt[endIndex];
                            RPt.Y = (temp1.DeepValue - beginDeepValue) / _deeppixelratio * _bitmapPixelY;
                            if (isadjustL)
                            {
                                RPt.X = (bmpwidth * 1.0 / 2.0 - temp1.HoleLineM / _radiupixelratio) * _bitmapPixelX;
                            }
                            else
                            {
                                RPt.X = (bmpwidth * 1.0 / 2.0 + temp1.HoleLineM / _radiupixelratio) * _bitmapPixelX;
                            }
                            drawingContext.DrawLine(new Pen(new SolidColorBrush(Colors.Blue), 1), LPt, RPt);
                        }
                    }
                }
            }
            // Draws a 2-pixel border at the right edge and a 1-pixel axis at the centre, which is
            // the line both curves are measured from.
            double widthex = this.ActualWidth;
            drawingContext.DrawLine(new Pen(new SolidColorBrush(Colors.Black), 2), new Point(widthex, 0), new Point(widthex, this.ActualHeight));
            widthex = widthex / 2;
            drawingContext.DrawLine(new Pen(new SolidColorBrush(Colors.Black), 1), new Point(widthex, 0), new Point(widthex, this.ActualHeight));
        }
        #endregion
        /// <summary>
        /// Redraws through DrawWriteableBitmap when a property that affects the plotted points
        /// changes. Other properties get only the base handling.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.OldValue == e.NewValue)
            {
                return;
            }
            // HoleDeep is not declared here; it is matched by name alongside this class's own
            // properties.
            if (e.Property.Name == "IsSmooth" || e.Property.Name == "HoleDeep"
                || e.Property.Name == "StartDeepValue" || e.Property.Name == "RadiuValue" || e.Property.Name == "IsShowCant")
            {
                //刷新下
                DrawWriteableBitmap(RefreshStaffMetadataOptions.OverrideAll);
            }
        }
        #region 鼠标画点 保存文件 绘制游标操作
        /// <summary>
        /// A left click cancels any pending range and selects the sample under the pointer.
        /// </summary>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            //还原初始化
            InilizedPara();

            var pt = e.GetPosition(this);

            if (LProfileI != -1 && RProfileI != -1)
            {
                if (_bitmapPixelY != 0 && _bitmapPixelX != 0)
                {
                    // Turns the Y position into a zero-based sample count below the top. The depth
                    // at the pointer is multiplied by 1000, divided by HoleDeepStep, and rounded
                    // by adding 0.5 before truncation. At 0.02 depth per pixel, StartDeepValue 0
                    // and a HoleDeepStep of 10, Y = 250 gives 5.0 × 1000 / 10 + 0.5 = 500.5, so
                    // the count is 500.
                    int CurNDeepBase0 = (int)(Convert.ToSingle(pt.Y / _bitmapPixelY * _deeppixelratio + this.StartDeepValue) * 1000 / HoleDeepStep + 0.5);

                    _isleftpressed = true;

                    // Only counts inside the sample range select anything. The count is offset by
                    // the left profile's HeadIndex, so SelectedIndex holds an absolute index.
                    if (CurNDeepBase0 >= 0 && CurNDeepBase0 < _realDeepCount)
                    {
                        ProfileDataCollections NowInDataL = App.myAppFile.GetProfileDataByIndex(LProfileI);

                        this.SelectedIndex = CurNDeepBase0 + NowInDataL.HeadIndex;
                    }
                }
            }
        }
        /// <summary>
        /// Starts a range on the side under the pointer, unless an already dragged range is still
        /// waiting to be applied.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            var pt = e.GetPosition(this);


            //已加载数据
            if (LProfileI != -1 && RProfileI != -1)
            {
                if (_bitmapPixelY != 0 && _bitmapPixelX != 0)
                {
                    // isReAdjust is cleared once a drag has set an end. Further right presses then
                    // keep that range until SureGuanXie or a left click resets the flag.
                    if (isReAdjust == false)
                    {
                        return;
                    }
                    else
                    {
                        // Clears the previous side and both ends, so a new press starts from
                        // scratch.
                        isadjustL = false;
                        isadjustR = false;
                        beginIndex = -1;
                        endIndex = -1;
                        this.InvalidateVisual();
                    }

                    Rbutton = true;
                    //孔深
                    int CurNDeepBase0 = (int)(Convert.ToSingle(pt.Y / _bitmapPixelY * _deeppixelratio + this.StartDeepValue) * 1000 / HoleDeepStep + 0.5) + beginDeepIndex;
                    //判断左右

                    if (pt.X > this.ActualWidth / 2)
                    {
                        // Presses right of the centre pick the right side and all other presses
                        // pick the left. If the chosen side is hidden, both flags stay false and
                        // no range is started.
                        isadjustR = _isShowRight ? true : false;
                    }
                    else
                    {
                        isadjustL = _isShowLeft ? true : false;
                    }
                    if (isadjustL || isadjustR)
                    {
                        // The start is never set below the first slice index.
                        beginIndex = Math.Max(beginDeepIndex, CurNDeepBase0);
                    }
                }
            }
        }

        /// <summary>
        /// 鼠标右键调孔宽
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            //右键调整
            if (LProfileI != -1 && RProfileI != -1 && Rbutton)
            {
                // While the right button is held, the end follows the pointer. It only moves below
                // the start and is capped at the right profile's TailIndex.
                var pt = e.GetPosition(this);
                if (beginIndex >= beginDeepIndex)
                {
                    int CurNDeepBase0 = (int)(Convert.ToSingle(pt.Y / _bitmapPixelY * _deeppixelratio + this.StartDeepValue) * 1000 / HoleDeepStep + 0.5) + beginDeepIndex;

                    // Moving above or onto the start changes nothing. Once an end is set, further
                    // right presses are ignored and the flag in App.WaveHandleHelper is enabled.
                    // bShowContextMenu is also cleared, so the following button-up suppresses the
                    // context menu.
                    if (CurNDeepBase0 > beginIndex)
                    {
                        endIndex = Math.Min(CurNDeepBase0, endDeepIndex);
                        this.InvalidateVisual();
                        isReAdjust = false;
                        //冠谐标记可用
                        App.WaveHandleHelper.IsGuanXieOKEnable = true;
                        bShowContextMenu = false;
                    }
                }
            }
        }
        /// <summary>
        /// 鼠标右键调整 左右孔轮廓线
        /// </summary>
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            // Ending a drag marks the event handled, so the context menu does not open; a right
            // click without a drag leaves the event unhandled. bShowContextMenu is then set back
            // to true for the next click.
            base.OnMouseRightButtonUp(e);

            Rbutton = false;
            e.Handled = !bShowContextMenu;
            bShowContextMenu = true;
            return;
        }

        /// <summary>
        ///在不同文件的HoleLine可以按上下键切换程序设置深度
        /// </summary>
      
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Up and Down move SelectedIndex by one sample, staying within beginDeepIndex to
            // beginDeepIndex + _realDeepCount - 1. Any other key leaves n unchanged, so the
            // selection stays as it is.
            int n = this.SelectedIndex;
            if (e.Key == Key.Down) //下一个断面
            {
                n += 1;
            }
            else if (e.Key == Key.Up)
            {
                n -= 1;
            }
            if (n != this.SelectedIndex && n >= beginDeepIndex && n < beginDeepIndex + this._realDeepCount)
            {
                _isleftpressed = true;
                this.SelectedIndex = n;
            }
            e.Handled = true; //不执行默认按键
        }


       
       
        #endregion
        #region 核心函数
        /// <summary>
        /// 画图
        /// </summary>
        void DrawImage()
        {
            // Rebuilds _bmp from scratch. It sets the scale ratios and slice bounds that OnRender
            // and the mouse handlers use, draws the enabled lines into a DrawingVisual, and
            // renders that into a new bitmap. Each early return leaves the previous bitmap and
            // ratios in place.
            if (LProfileI == -1 || RProfileI == -1)
            {
                return;
            }
            ProfileDataCollections NowInDataL = App.myAppFile.GetProfileDataByIndex(LProfileI);
            ProfileDataCollections NowInDataR = App.myAppFile.GetProfileDataByIndex(RProfileI);
            if (NowInDataL == null || NowInDataR == null)
            {
                return;
            }

            //实际点数
            _realDeepCount = (int)((this.HoleDeep - this.StartDeepValue) * 1000 / HoleDeepStep + 0.5) + 1;
            // _realDeepCount counts the samples from StartDeepValue to HoleDeep, inclusive. With
            // HoleDeep 10, StartDeepValue 0 and a HoleDeepStep of 10, 10000 / 10 + 0.5 truncates
            // to 1000, and adding 1 gives 1001.
            if (_realDeepCount <= 0)
            {
                return;
            }

            //截图
            DrawingVisual MyDrawingVisual = new DrawingVisual();
            DrawingContext dc = MyDrawingVisual.RenderOpen();
            // The bitmap takes the control's size in whole pixels. At 96 DPI one pixel equals one
            // device-independent unit, so the bitmap lines up with the control when drawn over it.
            bmpwidth = Convert.ToInt32(this.ActualWidth);
            bmpheight = Convert.ToInt32(this.ActualHeight);
            if (bmpheight == 0 || bmpwidth == 0)
            {
                return;
            }


            // GetCutDeepCount of the left profile sets the size of the shared point array; when it
            // is zero, nothing is drawn.
            int CutDeepCount = NowInDataL.GetCutDeepCount();

            if (CutDeepCount == 0)
            {
                return;
            }

            // Units per pixel: the depth span divided by the height, and twice RadiuValue divided
            // by the width. This puts radius zero at the centre line and RadiuValue at each edge.
            _deeppixelratio = (this.HoleDeep - this.StartDeepValue) / this.ActualHeight;
            _radiupixelratio = this.RadiuValue * 2.0 / this.ActualWidth;
            if (this.RadiuValue == 0)
            {
                _radiupixelratio = 1;
            }
            // The slice range takes its start from the left profile and its end from the right
            // one. The mouse and key handlers use these bounds.
            beginDeepIndex = NowInDataL.HeadIndex;//切片开始下标
            endDeepIndex = NowInDataR.TailIndex;//切片结束下标

            Pen p = new Pen(new SolidColorBrush(Colors.Black), 2);
            p.Freeze();
            // One array is reused for every line, which is why the point builders pad unused slots
            // with their last point.
            Point[] Pts = new Point[CutDeepCount];
            if (_isShowLeft == true)
            {
                int validsize = GetHoleLinePoints(ref Pts, CutDeepCount, true);
                DrawPolyLine(Pts, validsize, dc, p);
            }
            if (_isShowRight == true)
            {
                int validsize = GetHoleLinePoints(ref Pts, CutDeepCount, false);
                DrawPolyLine(Pts, validsize, dc, p);
            }
            // The difference line is drawn only when both sides are present.
            if(IsShowCant == true && _isShowLeft == true && _isShowRight == true)
            {
                Pen p1 = new Pen(new SolidColorBrush(Colors.Purple), 1);
                int validsize = CalcAvgLine(ref Pts, CutDeepCount);
                DrawPolyLine(Pts, validsize, dc, p1);
                p1 = null;
            }
            _bmp = null;
            _bmp = new RenderTargetBitmap(bmpwidth, bmpheight, 96, 96, PixelFormats.Pbgra32);
            // The drawing context must be closed before Render, because a DrawingVisual's content
            // is committed only on Close.
            dc.Close();
            _bmp.Render(MyDrawingVisual);
            dc = null;
            MyDrawingVisual = null;
            p = null;
            Pts = null;
        }

        /// <summary>
        /// 得到孔型线集合
        /// </summary>
        /// <param name="pts">实例化后的Points</param>
        /// <param name="ptslen">深度段数（ndeepscutcount）</param>
        /// <param name="bleft">是否是左孔形的判断</param>
        int GetHoleLinePoints(ref Point[] pts, int ptslen, bool bleft)
        {
            //已调数据
            if (pts == null)
            {
                return -1;
            }
            //已调数据
            ProfileDataCollections NowInDataData = App.myAppFile.GetProfileDataByIndex(bleft ? LProfileI : RProfileI);
            if (NowInDataData == null)
            {
                return -1;
            }
            // Walks this side's samples from HeadIndex to TailIndex, skipping invalid ones and
            // stopping once ptslen points are filled. It returns the number of points written, or
            // -1 when there is no array or no data.
            var ls = NowInDataData.HoleLineLst;
            int ptsi = 0;
            //相对深度
            float beginDeepValue = ls[NowInDataData.HeadIndex].DeepValue;//这里读深度值 匹配
            for (int i = NowInDataData.HeadIndex; i <= NowInDataData.TailIndex; i++)
            {
                if (i < ls.Count && ptsi < ptslen && ls[i].IsVaild)
                {
                    float value = ls[i].HoleLineM;
                    //需要判断平滑？
                    if (IsSmooth && i > 0)
                    {
                        // Smoothing averages the sample with whichever of its neighbours are
                        // valid: 100, 130 and 160 give 130, and if 160 were invalid the result
                        // would be 115. The i > 0 check keeps j from going below zero, and at the
                        // end of the list only the neighbours that exist are counted.
                        value = 0;
                        int nCount = 0;
                        for (int j = i - 1; j <= i + 1 && j<ls.Count; j++)
                        {
                            if(ls[j].IsVaild == true)
                            {
                                value += ls[j].HoleLineM;
                                nCount++;
                            }
                        }
                        if(nCount>0)
                        {
                            value = value / nCount;
                        }
                        else
                        {
                            value = ls[i].HoleLineM;
                        }
                    }
                    // Values are kept between 0 and RadiuValue, and values above it become
                    // RadiuValue - 1. This stops a point from crossing the centre line or leaving
                    // its own half.
                    if (value < 0)
                    {
                        //平滑数值小于0的做法
                        value = 0;
                    }
                    if (value > this.RadiuValue)
                    {
                        //平滑数值超过变化量程的做法
                        value = RadiuValue - 1;
                    }
                    // The radius becomes a pixel distance from the centre: left points are
                    // mirrored to its left and right points to its right. bmpwidth / 2 is integer
                    // division, so a 401-wide bitmap has its centre at 200.
                    pts[ptsi].X = value / _radiupixelratio;
                    pts[ptsi].Y = (ls[i].DeepValue - beginDeepValue) / _deeppixelratio;//相对深度之间进行计算 人感受到了距离
                    if (bleft)
                    {
                        pts[ptsi].X = bmpwidth / 2 - pts[ptsi].X;
                    }
                    else
                    {
                        pts[ptsi].X = bmpwidth / 2 + pts[ptsi].X;
                    }
                    // A final clamp keeps X inside the bitmap width.
                    if (pts[ptsi].X < 0)
                    {
                        pts[ptsi].X = 0;
                    }
                    else if (pts[ptsi].X > bmpwidth)
                    {
                        pts[ptsi].X = bmpwidth - 1;
                    }
                    ptsi++;
                }
            }
            //填充剩余的线
            for (int j = ptsi; ptsi > 0 && j < ptslen; j++)
            {
                // Slots after the last valid point repeat that point, overwriting whatever an
                // earlier call left in the shared array. When there are no valid points, nothing
                // is copied.
                pts[j].X = pts[ptsi - 1].X;
                pts[j].Y = pts[ptsi - 1].Y;
            }
            // The return value tells DrawPolyLine how many of the points are real.
            return ptsi;
        }

        /// <summary>
        /// 夹角线判断
        /// </summary>
        int CalcAvgLine(ref Point[] pts, int ptslen)
        {
            //已调数据
            if (pts == null)
            {
                return -1;
            }
            //已调数据
            ProfileDataCollections NowInDataData = App.myAppFile.GetProfileDataByIndex(LProfileI);
            ProfileDataCollections NowInDataDataR = App.myAppFile.GetProfileDataByIndex(RProfileI);
            if (NowInDataData == null || NowInDataDataR == null)
            {
                return -1;
            }
            // Plots right minus left HoleLineM for each index where both samples are valid,
            // measured from the centre. Equal radii sit on the axis and a wider right side leans
            // right. With right 900, left 700 and 16 units per pixel, the point lands 12.5 pixels
            // right of the centre.
            var lstl = NowInDataData.HoleLineLst;
            var lstr = NowInDataDataR.HoleLineLst;
            int lsz = lstl.Count, rsz = lstr.Count;
            // Indexes beyond the end of either list are skipped.
            int minSz = Math.Min(lsz, rsz);
            int ptsi = 0;
            //相对深度
            float beginDeepValue = (float)(NowInDataData.HeadIndex * App.myAppFile.ShiftStep);//这里读深度值 匹配
            for (int i = NowInDataData.HeadIndex; i <= NowInDataData.TailIndex; i++)
            {
                if (ptsi < ptslen && i < minSz && lstr[i].IsVaild && lstl[i].IsVaild)
                {
                    float value = lstr[i].HoleLineM - lstl[i].HoleLineM;
                    //需要判断平滑？
                    if (IsSmooth && i > 0)
                    {
                        // Smoothing averages the differences at i - 1, i and i + 1 without
                        // checking whether those samples are valid, stopping at the end of the
                        // shorter list.
                        int nCount = 0;
                        value = 0;
                        for (int j = i - 1; j <= i + 1 && j<minSz; j++)
                        {
                            value += lstr[j].HoleLineM - lstl[j].HoleLineM;
                            nCount++;
                        }
                        if (nCount > 0)
                        {
                            value = value / nCount;
                        }
                        else
                        {
                            value = lstr[i].HoleLineM - lstl[i].HoleLineM;
                        }
                       
                    }
                    // Differences below -RadiuValue become -RadiuValue + 1. Differences above
                    // RadiuValue become App.DisplaySetting.MaxRadiu - 1.
                    if (value < -1 * this.RadiuValue)
                    {
                        //平滑数值小于0的做法
                        value = -1 * this.RadiuValue + 1;
                    }
                    else if (value > this.RadiuValue)
                    {
                        //平滑数值超过变化量程的做法
                        value = App.DisplaySetting.MaxRadiu - 1;
                    }
                    pts[ptsi].X = value / _radiupixelratio;
                    pts[ptsi].X = bmpwidth / 2 + pts[ptsi].X;

                    if (pts[ptsi].X < 0)
                    {
                        pts[ptsi].X = 0;
                    }
                    else if (pts[ptsi].X > bmpwidth)
                    {
                        pts[ptsi].X = bmpwidth - 1;
                    }
                    // Y comes from the left sample's depth.
                    pts[ptsi].Y = (lstl[i].DeepValue - beginDeepValue) / _deeppixelratio;//相对深度之间进行计算 人感受到了距离
                    ptsi++;
                }
            }
            //填充剩余的线
            for (int j = ptsi; ptsi > 0 && j < ptslen; j++)
            {
                pts[j].X = pts[ptsi - 1].X;
                pts[j].Y = pts[ptsi - 1].Y;
            }
            return ptsi;
        }
        #endregion

        /// <summary>
        /// 当前屏幕中的宽高
        /// </summary>
        void CurrentValue()
        {
            this._actualwidth = this.ActualWidth;
            this._actualheight = this.ActualHeight;
        }
        /// <summary>
        /// 缓存全局变量的左右索引
        /// </summary>
        public void InitializedDataContext(int leftIndex,int RightIndex)
        {

            // Binds the control to two profile entries, then resets visibility, the selection and
            // any pending range before repainting.
            LProfileI = leftIndex;
            RProfileI = RightIndex;

            _isShowLeft = true;
            _isShowRight = true;
            this.SelectedIndex = 0;
            InilizedPara();
            //强制刷新下
            this.InvalidateVisual();
        }
        /// <summary>
        /// 冠谐
        /// </summary>
        public void SureGuanXie()
        {
            // Does nothing unless a right press picked a side. Guanxie receives the absolute start
            // and end indexes of the marked range on that side's profile. The changed list is then
            // raised as HoleLineLstChanged, with a null old value.
            if (isadjustL || isadjustR)
            {
                //保存Left还是Right取决于右键所在的范围
                int index = isadjustL ? LProfileI : RProfileI;
                App.myAppFile.GetProfileDataByIndex(index).Guanxie(beginIndex, endIndex);
                OnHoleLineLstChanged(null, App.myAppFile.GetProfileDataByIndex(index).HoleLineLst);
                // Resetting isReAdjust lets the next right press start a new range.
                isadjustL = false;
                isadjustR = false;
                beginIndex = 0;
                endIndex = 0;
                Rbutton = false;
                isReAdjust = true;
                //强制刷新下
                this.InvalidateVisual();
            }
        }
        /// <summary>
        /// 初始化变量
        /// </summary>
        public void InilizedPara()
        {
            // Clears any pending range: both side flags, both ends and the button state, and
            // allows a new range to be started. bShowContextMenu is set so that a plain right
            // click shows the menu.
            isadjustL = false;
            isadjustR = false;
            beginIndex = 0;
            endIndex = 0;
            Rbutton = false;
            isReAdjust = true;
            bShowContextMenu = true;
        }

        public void ShowHoleLine(bool bShowLeft, bool bShowRight)
        {
            // Changing visibility only invalidates the control; OnRender's call to DrawImage picks
            // up the new flags.
            _isShowLeft = bShowLeft;
            _isShowRight = bShowRight;
            this.InvalidateVisual();//绘图的最终方法
        }

        /// <summary>
        /// 剖面线改变的时候
        /// </summary>
        public static readonly RoutedEvent HoleLineLstChangedEvent =
            EventManager.RegisterRoutedEvent("HoleLineLstChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<object>), typeof(HoleLineStaff));

        /// <summary>
        /// Handlers attach through the routed event, which bubbles up to ancestor elements.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<object> HoleLineLstChanged { add { AddHandler(HoleLineLstChangedEvent, value); } remove { RemoveHandler(HoleLineLstChangedEvent, value); } }

        public void OnHoleLineLstChanged(object oldValue, object newValue)
        {
            // RaiseEvent delivers the event synchronously to handlers on this control and then its
            // ancestors.
            RoutedPropertyChangedEventArgs<object> args = new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, HoleLineLstChangedEvent);
            this.RaiseEvent(args);
        }

        private static void OnUpdateHoleLineLst(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HoleLineStaff staff = d as HoleLineStaff;
            // The change is forwarded as HoleLineLstChanged only when the old and new values
            // differ.
            if (e.NewValue != e.OldValue)
            {
                staff.OnHoleLineLstChanged(e.OldValue, e.NewValue);
            }
        }


        /// <summary>  
        /// 重新计算多线程共享资源 
        /// </summary>  
        public override void DrawWriteableBitmap(RefreshStaffMetadataOptions option)
        {
            // Nothing is redrawn while no sample is selected. The base refresh and the invalidate
            // run under _signalLock, so they do not interleave with other code holding that lock.
            if (SelectedIndex == -1)
            {
                return;
            }

            lock (_signalLock)
            {
                //立即刷新孔形图
                base.DrawWriteableBitmap(option);

                this.InvalidateVisual();//绘图的最终方法
            }
        }

    }
}
