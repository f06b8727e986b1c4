/*
 * Renders one sampled waveform for the currently selected depth as a WPF control, and lets the
 * user read and move a time marker on it with the mouse. DrawWriteableBitmap, under the shared
 * lock, calls DrawWave. DrawWave refreshes sizes and scale in CalcCurrentValue, then uses GDI+ to
 * paint the axis, the chosen trace (raw, FFT or envelope) and two gate lines into a
 * WriteableBitmap. OnRender stretches that bitmap over the control and overlays the depth text,
 * the cursor line and the edge axis. Mouse movement maps the pointer back to a sample index in
 * CurMouseX, which only repaints the overlay; a left click in raw mode records undo entries, moves
 * the depth's gain time and raises the bubbling VoiceTChanged event. The pixel ratios and
 * _delaycount that DrawWave writes are reused by the render and mouse code, so they hold their
 * initial values until a draw has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using System.Drawing;
using System.Windows.Input;
using System.Drawing.Drawing2D;
namespace GarroRa
{
   public class SingeWaveStaff:MyBaseStaff
    {
        const short _datamax = 4096;
        /// <summary>
        /// Zero level of the raw samples. Every drawing and baseline routine subtracts it, so a
        /// stored 2148 is plotted as +100 and a stored 2048 sits on the centre line.
        /// </summary>
        const short _basevalue = 2048;
        /// <summary>
        /// Rebuilt by every DrawWave call that has a non-zero size, and stretched over the whole
        /// control in OnRender; while it is null, OnRender skips the image.
        /// </summary>
        private WriteableBitmap _waveBitmap = null;
         private double _actualwidth =100 ;
        private double _actualheight = 100;
        /// <summary>
        /// Horizontal span in time units, SampleInterval * (SampleLen + _delaycount), set by
        /// CalcCurrentValue. For example, 2 * (512 + 88) = 1200, so a 600-pixel control gets
        /// _pixelradioX = 0.5.
        /// </summary>
        private double _totaltime = 1000;
        /// <summary>
        /// Pixels per time unit, width / _totaltime, written in DrawWave and read by OnRender and
        /// both mouse handlers, which bail out while it is zero.
        /// </summary>
        private double _pixelradioX = 1;
        /// <summary>
        /// Pixels per amplitude unit, chosen in DrawWave so the largest value of the active trace
        /// spans half the height before any GainAmplitude factor.
        /// </summary>
        private double _pixelradioY = 1;
        /// <summary>
        /// Raised by OnMouseMove after it assigns CurMouseX and lowered in OnPropertyChanged;
        /// OnUpdateCurMouseX forwards a cursor change to OnMyMousePointChanged only while it is
        /// true.
        /// </summary>
        private bool _ismousemove = false;
        /// <summary>
        /// Number of sample slots from GetMaxDelayTimeLength. It is added to every trace, gate and
        /// cursor x position and subtracted again when the mouse is mapped back to a sample index.
        /// </summary>
        private int _delaycount = 0;


        #region MyregionDependencyProperty
        /// <summary>
        /// 采样间隔，单位是微秒
        /// </summary>
        public static readonly DependencyProperty SampleIntervalProperty =
             DependencyProperty.Register("SampleInterval", typeof(float), typeof(SingeWaveStaff), new UIPropertyMetadata(2.0f));
        /// <summary>
        /// 采样的长度
        /// </summary>
        public static readonly DependencyProperty SampleLenProperty =
               DependencyProperty.Register("SampleLen", typeof(int), typeof(SingeWaveStaff), new UIPropertyMetadata(512));
        /// <summary>
        /// 波形方向属性
        /// </summary>
        public static readonly DependencyProperty RadialDirectionProperty =
              DependencyProperty.Register("RadialDirection", typeof(RadialDirection), typeof(SingeWaveStaff),new PropertyMetadata(RadialDirection.leftToRight));
        /// <summary>
        /// 当前鼠标的点用来绘制游标线
        /// </summary>
        public static readonly DependencyProperty CurMouseXProperty =
           DependencyProperty.Register("CurMouseX", typeof(int), typeof(SingeWaveStaff), new UIPropertyMetadata(-1, OnUpdateCurMouseX));


        /// <summary>
        /// 增益值
        /// </summary>
        public static readonly DependencyProperty GainAmplitudeProperty =
          DependencyProperty.Register("GainAmplitude", typeof(double), typeof(SingeWaveStaff), new CRefreshStaffMetadata(10.0, RefreshStaffMetadataOptions.OverrideAll));
        /// <summary>
        /// 显示模式
        /// </summary>
        public static readonly DependencyProperty WaveDisplyStyleProperty =
          DependencyProperty.Register("WaveDisplyStyle", typeof(int), typeof(SingeWaveStaff), new CRefreshStaffMetadata(0,RefreshStaffMetadataOptions.OverrideAll));
        #endregion
        #region mybaseregion
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }
        static SingeWaveStaff()
        {
           
            // Points the default style lookup at this type, so a theme style keyed on
            // SingeWaveStaff is applied instead of the base class one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SingeWaveStaff), new FrameworkPropertyMetadata(typeof(SingeWaveStaff)));
        }
        #endregion



        /// <summary>
        ///  采样间隔
        /// </summary>
        public float SampleInterval
        {
            get { return (float)GetValue(SampleIntervalProperty); }
            set { SetValue(SampleIntervalProperty, value); }
        }
        /// <summary>
        ///  采样的长度
        /// </summary>
        public int SampleLen
        {
            get { return (int)GetValue(SampleLenProperty); }
            set { SetValue(SampleLenProperty, value); }
        }
        /// <summary>
        /// 波形是从左到右还是相反,用来标识触发的位置
        /// </summary>
        public RadialDirection RadialDirection
        {
            get { return (RadialDirection)GetValue(RadialDirectionProperty); }
            set { SetValue(RadialDirectionProperty, value); }
        }
        /// <summary>
        /// Sample index under the cursor, or -1 when no cursor is shown. OnRender adds _delaycount
        /// back to place the dashed line, and a change only invalidates the overlay instead of
        /// rebuilding the bitmap.
        /// </summary>
        public int CurMouseX
        {
            get { return (int)GetValue(CurMouseXProperty); }
            set { SetValue(CurMouseXProperty, value); }
        }
        /// <summary>
        /// 增益值
        /// </summary>
        public double GainAmplitude
        {
            get { return (double)GetValue(GainAmplitudeProperty); }
            set
            {
                SetValue(GainAmplitudeProperty, value);
            }
        }
        /// <summary>
        /// 显示模式
        /// </summary>
        public int WaveDisplyStyle
        {
            // Selects the trace DrawWave plots: 1 for FFT, 2 for envelope, any other value for the
            // raw samples. It also decides which sample length CalcCurrentValue uses, and clicks
            // move the gate only while it is 0.
            get { return (int)GetValue(WaveDisplyStyleProperty); }
            set
            {
                SetValue(WaveDisplyStyleProperty, value);
            }
        }

        /// <summary>
        /// Paints the background, the cached wave bitmap and a text line, then the cursor and the
        /// edge axis. Everything sits in a try block whose catch only writes the message to the
        /// console, so a throw partway through leaves whatever was already drawn.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            try
            {
                base.OnRender(drawingContext);
                drawingContext.DrawRectangle(new SolidColorBrush(Colors.WhiteSmoke), null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));
                if (CurrentSelDeep != null && CurrentSelDeep.pDatas != null)
                {
                    if (_waveBitmap != null)
                    {
                        drawingContext.DrawImage(_waveBitmap, new Rect(0, 0, this.ActualWidth, this.ActualHeight));
                    }

                    // Depth limits of this staff's profile. With no profile both are 0, so the
                    // range test below can never pass and the text stays "Deep:-".
                    var pData = App.myAppFile.GetProfileDataByIndex(StaffNumber);

                    float MinDepth =pData ==null? 0:pData.MinDepth;
                    float MaxDepth = pData == null ? 0 : pData.MaxDepth;

                    string strdepth ="Deep:-";
                
                    // Depth is shown relative to the profile start and only inside (MinDepth,
                    // MaxDepth]. For example, MinDepth 10, MaxDepth 50 and DeepValue 12.5 give
                    // "Deep:2.5", while DeepValue 10 keeps "Deep:-".
                    if (CurrentSelDeep.DeepValue > MinDepth && CurrentSelDeep.DeepValue <= MaxDepth)
                    {
                        strdepth = string.Format("Deep:{0}", CurrentSelDeep.DeepValue - MinDepth);
                    }
                    if (CurMouseX != -1)
                    {
                        // Turns the stored index back into a screen x. With SampleInterval 2,
                        // _pixelradioX 0.5 and _delaycount 88, index 312 lands at (312+88)*2*0.5 =
                        // 400, which is mirrored to 600-400 = 200 on a 600-pixel right-to-left
                        // trace.
                        int mouseX = CurMouseX + _delaycount;
                        Double posX = mouseX * SampleInterval * _pixelradioX; ;
                        if (RadialDirection == RadialDirection.RightToLeft)
                        {
                            posX = _actualwidth - posX;
                        }
                        System.Windows.Media.Pen _mousePen = new System.Windows.Media.Pen(new SolidColorBrush(Colors.Green), 1);
                       
                        _mousePen.DashStyle = new System.Windows.Media.DashStyle(new List<double>() { 3,6 }, 2);
                        drawingContext.DrawLine(_mousePen, new System.Windows.Point(posX, 0), new System.Windows.Point(posX, _actualheight));
                        _mousePen = null;
                        // The readout time adds the depth's DelayTime to the sample time, and the
                        // amplitude comes from GetAbyDeepIndex at the unshifted index.
                        float t = mouseX * SampleInterval+CurrentSelDeep.DelayTime;
                        float fA = CurrentSelDeep.GetAbyDeepIndex(mouseX);
                        string strTa = string.Format("T:{0} A:{1}", t, fA);
                        strdepth += " " + strTa;

                    }
                    // Text flow follows RadialDirection, with the value 0 giving right-to-left
                    // flow. The origin is 5 pixels from the left edge for left-to-right flow, or 5
                    // pixels from the right edge otherwise.
                    FlowDirection drawFlowdirection = RadialDirection ==  0 ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
                    FormattedText fxt = GetFormattedText(strdepth, drawFlowdirection);
                    float posxx = (float)(drawFlowdirection == FlowDirection.LeftToRight ? 5 : _actualwidth - 5);
                    float posxy = 5;
                    drawingContext.DrawText(fxt, new System.Windows.Point(posxx, posxy));


                }
                //绘制轴网
                
                double linex = RadialDirection == RadialDirection.RightToLeft ? this.ActualWidth : 0;
                // The axis sits on the left edge, or on the right edge for RightToLeft, and is
                // drawn even when no depth data is present.
                drawingContext.DrawLine(new System.Windows.Media.Pen(new SolidColorBrush(Colors.Black), 2), new System.Windows.Point(linex, 0), new System.Windows.Point(linex, this.ActualHeight));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Routes property changes: cursor moves only repaint the overlay, and other changes hand
        /// their metadata to RefreshStaff.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.OldValue == e.NewValue)
                return;
            // An UpdateView change to false stops here, so switching updates off never triggers a
            // refresh; any other property falls through.
            if (e.Property.Name == "UpdateView")
            {
                if (!this.UpdateView)
                    return;
            }
            // The CurMouseX callback has already run inside base.OnPropertyChanged, so it saw the
            // flag before it is cleared here. The cursor needs only an OnRender pass, not a new
            // bitmap.
            if (e.Property.Name == "CurMouseX")
            {//处理鼠标移动而导致的游标线改变问题，移动设置的时候不应该刷新波形，只改变游标线
                _ismousemove = false;
                this.InvalidateVisual();
                return;
            }
          

            // Properties registered with CRefreshStaffMetadata, such as GainAmplitude and
            // WaveDisplyStyle, pass their refresh options to RefreshStaff through this metadata
            // lookup.
            this.RefreshStaff(e.Property.GetMetadata(typeof(SingeWaveStaff)));
        }



        /// <summary>
        /// Maps the pointer x to a sample index. x / _pixelradioX / SampleInterval gives a slot
        /// count, which is mirrored from SampleLen + _delaycount in right-to-left mode and then
        /// shifted by _delaycount. With ratio 0.5, interval 2, delay 88 and SampleLen 512, x = 200
        /// gives index 112 left-to-right, or 512+88-200-88 = 312 right-to-left. Indices outside
        /// 0..SampleLen-1 leave CurMouseX unchanged.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (CurrentSelDeep == null || SampleInterval == 0 || _pixelradioX == 0)
                return;
            var p = e.GetPosition(this);
            // Convert.ToInt32 rounds to the nearest integer and sends halves to the even
            // neighbour, unlike the +0.5 truncation in the click handler.
            int j = Convert.ToInt32(((p.X ) / _pixelradioX) / SampleInterval); ;
            if (RadialDirection == RadialDirection.RightToLeft)
            {
                j = SampleLen +_delaycount- j;
            }
            j = j  - _delaycount;//取得波形位置，目前的增益是取峰值，所以要换算为真正的绝对位置
            if (j >= 0 && j < SampleLen)
                CurMouseX = j;
            // Set after the assignment, so the callback for this move sees the value left over
            // from the previous move.
            _ismousemove = true;
        }
       /// <summary>
       /// Moves the gain time of the selected depth to the clicked sample. It acts only in raw
       /// display mode and only when the scale factors are non-zero.
       /// </summary>
       protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        { //这里需要改变相应的触发位置。
            base.OnMouseLeftButtonDown(e);
            if (WaveDisplyStyle != 0)
                return;
           if (CurrentSelDeep == null || SampleInterval == 0 || _pixelradioX == 0)
                return;
            var p = e.GetPosition(this);
            // Adding 0.5 before truncating rounds non-negative positions to the nearest slot; the
            // mirroring and delay shift then match OnMouseMove.
            int j = (int)((p.X) / _pixelradioX / SampleInterval + 0.5); ;
            if (RadialDirection == RadialDirection.RightToLeft)
            {
                j = SampleLen+_delaycount - j;
            }
            j = j - _delaycount;//取得波形位置，目前的增益是取峰值，所以要换算为真正的绝对位置
            if (j >= 0 && j < SampleLen)
            {
                
                // The selected depth and the profile's current hole line are pushed between a
                // begin marker and an end marker before either is modified.
                App.UndoOrRedo.UndoBeginOrEndPush(true);
                App.UndoOrRedo.UndoPushType( 1, CurrentSelDeep);
                App.UndoOrRedo.UndoPushType(1, App.myAppFile.GetProfileDataByIndex(StaffNumber).HoleLineLst[App.myAppFile.SelectedIndex]);
                App.UndoOrRedo.UndoBeginOrEndPush(false);
                float fSpeed = App.myAppFile.getSpeedRadiobyDeep(CurrentSelDeep.DeepValue);
                // Gain time is the sample time divided by the depth's speed ratio. For example,
                // index 100, SampleInterval 2 and ratio 1.25 give 160.
                CurrentSelDeep.GainVoiceTime = (float)(j * SampleInterval)/fSpeed;//获得的时间最好是基于声速的不同的距离，这个距离最终还是换到时间上
                int gainA =   CurrentSelDeep.AdjustVoiceT(j, fSpeed);//这个调整受导入的影响是需要改变的
                // Raises VoiceTChanged with the clicked index as the old value and AdjustVoiceT's
                // result as the new one, then rebuilds the bitmap so the moved gate shows.
                OnVoiceTChanged(j, gainA);
                DrawWave();
                this.InvalidateVisual();
            }
        }


        /// <summary>
        /// Rebuilds _waveBitmap from the current depth. It refreshes sizes and scale, then draws
        /// the centre line, the trace chosen by WaveDisplyStyle and two vertical gate lines. A zero
        /// width or height returns before anything is replaced, leaving the previous bitmap.
        /// </summary>
        public void DrawWave()
        {
            // Must run first, because it sets the sizes, SampleLen, _delaycount and _totaltime
            // that every coordinate below depends on.
            CalcCurrentValue();
            int width = System.Convert.ToInt32(Math.Ceiling(_actualwidth));
            int height = System.Convert.ToInt32(Math.Ceiling(_actualheight));
            if (height == 0 || width == 0)
                return;
            _waveBitmap = null;
                _waveBitmap = DrawImage.CreateWriteableBitmap(width, height, 96, 96);
                _waveBitmap.Lock();
                // GDI+ draws straight into the WriteableBitmap back buffer using its stride, while
                // the bitmap is locked. The 24-bit format given here has to match how that buffer
                // was created.
                using (System.Drawing.Bitmap bm = new System.Drawing.Bitmap(width, height, _waveBitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, _waveBitmap.BackBuffer))
                using (Graphics graphics = Graphics.FromImage(bm))
                {
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                System.Drawing.Pen _pen = Pens.Black;
                // The centre line at half height marks the zero level and is drawn even when there
                // is no data.
                graphics.DrawLine(_pen, new PointF(1, (float)_actualheight / 2), new PointF((float)_actualwidth - 1, (float)_actualheight / 2));
                if (CurrentSelDeep != null && CurrentSelDeep.pDatas != null)
                {
                    short pPinv = 0;
                    float pPinvMax = 0;
                    double pHilbthValue= 0;
                    double[] pHilbths = null;
                    float fradio = App.myAppFile.getSpeedRadiobyDeep(CurrentSelDeep.DeepValue);//去色散矫正的步长
                    // Finds the peak of the trace about to be drawn so the vertical scale fits it:
                    // FFT data, the Hilbert envelope from GetIdealHilbthArray, or the raw samples.
                    switch (WaveDisplyStyle )
                    {
                        case 1://FFT信号
                            ShareElement.GetMaxValue(CurrentSelDeep.pFFTData, SampleLen, ref pPinvMax);
                            break;
                        case 2://包络线信号
                            {
                                int outSamplelen = SampleLen;
                                CurrentSelDeep.GetIdealHilbthArray(out pHilbths, out outSamplelen,true);

                                ShareElement.GetMaxValue(pHilbths, SampleLen, ref pHilbthValue);
                                pPinvMax = (float)pHilbthValue;
                                break;
                            }
                        default://原始信号
                            ShareElement.GetMaxValue(CurrentSelDeep.pDatas, SampleLen, ref pPinv);
                            pPinvMax = pPinv;
                            break;
                    }
                    

                    // The horizontal scale covers the delay plus all samples. For example, width
                    // 600 over _totaltime 1200 gives 0.5 pixels per time unit.
                    _pixelradioX = _actualwidth / (_totaltime);
    
                    // The peak maps to half the height. With height 120 and a peak of 2000, each
                    // amplitude unit is 0.03 pixels.
                    _pixelradioY = _actualheight * 0.5 / pPinvMax;
                  
                    switch (WaveDisplyStyle)
                    {
                        case 1://FFT信号
                            DrawFFTWave(graphics, _pen);
                            break;
                        case 2://包络线信号
                            DrawEnvelopeWave(graphics, _pen, pHilbths, SampleLen,fradio);
                            break;
                        default://原始信号
                            DrawTWave(graphics, _pen,fradio);
                            break;
                    }
                   
                    _pen = null;
                    pHilbths = null;
                    #region 绘制波门位置
                    PointF currentPoint = new PointF(0, 0);//需要定义一个触发和波门位置
                    PointF top = new PointF(0, 0);
                    System.Drawing.Pen _gatepen = new System.Drawing.Pen(ShareElement.ConvertClr(ClrVoiceT), 2);
                    currentPoint.Y = 0;
                    top.Y = (float)_actualheight;
                    // Gate x positions use the same delay offset and mirroring as the trace, with
                    // VoiceTime (and below, VoiceA) scaled by the speed ratio. Each gate is a
                    // full-height vertical line in its own colour.
                    top.X = (float)((CurrentSelDeep.VoiceTime * fradio + _delaycount) * _pixelradioX);
                    if (RadialDirection == RadialDirection.RightToLeft)
                    {
                        top.X = (float)_actualwidth - top.X;
                    }
                    currentPoint.X = top.X;


                    graphics.DrawLine(_gatepen, currentPoint, top);
                    _gatepen.Dispose();
                    _gatepen = null;
                    //绘制增益波门
                    System.Drawing.Pen _Aautopen = new System.Drawing.Pen(ShareElement.ConvertClr(ClrVoiceA), 2);
                    top.X =(float)( (CurrentSelDeep.VoiceA * fradio + _delaycount) * _pixelradioX);
                    if (RadialDirection == RadialDirection.RightToLeft)
                    {
                        top.X = (float)_actualwidth - top.X;
                    }
                    currentPoint.X = top.X;
                    graphics.DrawLine(_Aautopen, currentPoint, top);
                    _Aautopen.Dispose();
                    _Aautopen = null;
                    #endregion

                }
              
                graphics.Flush();
                graphics.Dispose();
                }
                // Marking the full area dirty before Unlock makes WPF pick up the new pixels on
                // the next render.
                _waveBitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
                _waveBitmap.Unlock();
                
        }
        /// <summary>
        /// FFT的变换
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="_pen"></param>
        void DrawFFTWave(Graphics graphics, System.Drawing.Pen _pen)
        {
            if (CurrentSelDeep.pFFTData == null)
                return;
            PointF ptv = new PointF(0, 0);
            PointF ptv2 = new PointF((float)_actualwidth, 0);
            int i = 0;
            // Buffer.ByteLength / 4 is the element count for 4-byte elements. Only the first half
            // of the spectrum is plotted, spaced two slots apart, so it spans the same width as
            // the raw trace.
            int bytelen = System.Buffer.ByteLength(CurrentSelDeep.pFFTData) / 4;

            if (bytelen == 0)
                return;
            float deepInterval = App.myAppFile.Machinepara.Interval;
            int j = (int)(CurrentSelDeep.DelayTime / deepInterval);
            for (; i < bytelen / 2; i++)
            {
                float pinv =  CurrentSelDeep.pFFTData[i];
                ptv.X = ptv2.X;
                ptv.Y = ptv2.Y;
                            
                ptv2.X =(float) ( (i*2+_delaycount) * SampleInterval * _pixelradioX);

                if (RadialDirection == RadialDirection.RightToLeft)
                {
                    ptv2.X = (float)_actualwidth - ptv2.X;
                }
                // FFT values get no GainAmplitude factor and no clamping; _pixelradioY alone
                // scales them.
                ptv2.Y = (float)(_actualheight / 2 - pinv * _pixelradioY );

                // The first point only seeds ptv; lines start from the second point.
                if ( i > 0)
                    graphics.DrawLine(_pen, ptv, ptv2);
            }
        }
        /// <summary>
        /// 原信号的波型
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="_pen"></param>
        void DrawTWave(Graphics graphics, System.Drawing.Pen _pen,float fRadioSpeed)
        {

            int m_StartPos = 1;
            bool isEnable = false;
            // With IsEnableManigy, m_StartPos is the gain time minus the depth delay, in samples,
            // rounded and floored at 0. For example, GainVoiceTime 300, DelayTime 100 and
            // SampleInterval 2 give 100.
            if (App.WaveHandleHelper.IsEnableManigy)
            {
                m_StartPos = (int)((CurrentSelDeep.GainVoiceTime - CurrentSelDeep.DelayTime) / SampleInterval + 0.5); //是否使用过 （>=m_StartPos）
                m_StartPos = m_StartPos < 0 ? 0 : m_StartPos;
                isEnable = true;
            }

            float deepInterval = App.myAppFile.Machinepara.Interval;
            int j = (int)(CurrentSelDeep.DelayTime / deepInterval);
            
            PointF ptv = new PointF(0, 0);
            PointF ptv2 = new PointF((float)_actualwidth, 0);
            int valuecount = 0;
            int bytelen = System.Buffer.ByteLength(CurrentSelDeep.pDatas) / 2;
            for (int i = 0; i < SampleLen ;i++ )
            {
                if (i + _delaycount >= 0)
                {                    
                    short p_nl = CurrentSelDeep.pDatas[i]; 
                    ptv.X = ptv2.X;
                    ptv.Y = ptv2.Y;
                    // x = (i * speed ratio + delay) * SampleInterval * _pixelradioX. It is
                    // mirrored for right-to-left and then clamped to 1..width-1, so points past
                    // either edge pile up on the border.
                    ptv2.X =(float) ( (i*fRadioSpeed + _delaycount) * SampleInterval * _pixelradioX);
                    if (RadialDirection == RadialDirection.RightToLeft)
                    {
                        ptv2.X = (float)_actualwidth - ptv2.X;
                    }
                    if (ptv2.X <= 0) 
                        ptv2.X = 1; 
                    if (ptv2.X >= _actualwidth)
                        ptv2.X = (float)(_actualwidth - 1);

                    short p_ns = (short)(p_nl - _basevalue); 
                    // y is half the height minus the offset from 2048 times _pixelradioY and
                    // GainAmplitude. For example, height 120, ratio 0.03, gain 10 and sample 2148
                    // give 60 - 100*0.03*10 = 30.
                    ptv2.Y = (float)(_actualheight / 2 - p_ns * _pixelradioY * GainAmplitude);
                    // Points from m_StartPos on have their distance from the centre tripled, and
                    // earlier ones have it divided by 3. The position compared is valuecount, the
                    // number of points plotted so far, so the 30 above becomes 60 - 30*3 = -30 for
                    // a later point.
                    if (isEnable)
                    {
                        if (valuecount >= m_StartPos)
                            ptv2.Y = (float)(_actualheight / 2 - (_actualheight / 2 - ptv2.Y) * 3);
                        else
                            ptv2.Y = (float)(_actualheight / 2 - (_actualheight / 2 - ptv2.Y) / 3);
                    }
                    // The clamp keeps y inside the bitmap: the -30 above becomes 1, and anything
                    // below the bottom becomes height - 1.
                    if (ptv2.Y < 1)
                    {
                        ptv2.Y = 1;
                    }
                    else if (ptv2.Y > _actualheight)
                    {
                        ptv2.Y = (float)_actualheight - 1 ;
                    }
                    if (valuecount > 0)
                        graphics.DrawLine(_pen, ptv, ptv2);


                    valuecount++;
                }
            }

        }


        /// <summary>
        /// Marks peak-envelope points and nearby baseline ranges of the raw samples as dots on a
        /// WPF drawing context, working from block maxima to refined peaks to crossing ranges. Each
        /// dot is scaled like the raw trace. It returns early when the depth is not valid or has no
        /// envelope.
        /// </summary>
        void DrawEnvelope(System.Windows.Media.DrawingContext drawingContext)
        {
            if (!CurrentSelDeep.IsVaild || CurrentSelDeep.pEnvelope == null)
            {
                return;
            }
            int len = System.Buffer.ByteLength(CurrentSelDeep.pDatas) / 2;
            int m_StartPos = 1;
            bool isEnable = false;
            if (App.WaveHandleHelper.IsEnableManigy)
            {
                m_StartPos = (int)((CurrentSelDeep.GainVoiceTime - CurrentSelDeep.DelayTime) / SampleInterval + 0.5); //是否使用过 （>=m_StartPos）
                m_StartPos = m_StartPos < 0 ? 0 : m_StartPos;
                isEnable = true;
            }
            List<EnvelopePoint> lstEP_OrigD = new List<EnvelopePoint>();
            List<EnvelopePoint> lstEP_M = new List<EnvelopePoint>();  //Middle 
            // N is the block size in samples. With Interval 2, fMainFq is 500000, and a main
            // frequency of 50000 gives ceil(500000/100000) = 5; N never drops below 2.
            float fMainFq = 1000000 / App.myAppFile.Machinepara.Interval;                   
            float fF = CurrentSelDeep.CalulateMainFq(fMainFq);
            int N = (int)Math.Ceiling(fMainFq / (fF * 2));
            if (N < 2)
            {
                N = 2;
            }

            // Each block of N samples contributes its largest distance from 2048 and the index
            // where that distance occurred.
            for (int i = 0; i < len; i += N)
            {
                int nmax = i;
                float fmax = Math.Abs(CurrentSelDeep.pDatas[i] - _basevalue);
                for (int j = i; j < len && j < (i + N); ++j)
                {
                    if (fmax < Math.Abs(CurrentSelDeep.pDataOrg[j] - _basevalue))
                    {
                        fmax = Math.Abs(CurrentSelDeep.pDataOrg[j] - _basevalue);
                        nmax = j;
                    }
                }
                lstEP_M.Add(new EnvelopePoint(nmax, fmax));
            }
            const int nExtremumN = 5;

            int cnt = 0;

            cnt = lstEP_M.Count;
            // Up to five passes each keep only the local peaks of the previous pass. When a pass
            // yields two or fewer peaks, or had two or fewer inputs, the previous pass's points
            // are restored and the loop stops.
            int i1 = nExtremumN;
            while (i1-- > 0)
            {
                lstEP_OrigD.Clear();
                for (int i = 0; i < cnt; ++i)
                {
                    lstEP_OrigD.Add(new EnvelopePoint(lstEP_M[i].X, lstEP_M[i].Y));
                }

                lstEP_M.Clear();
                cnt = GetExtremum(lstEP_OrigD, ref lstEP_M, true, len);
                int n_origD = lstEP_OrigD.Count;
                if (cnt <= 2 || n_origD <= 2)
                {
                    lstEP_M.Clear();
                    cnt = n_origD;
                    for (int i = 0; i < cnt; ++i)
                    {
                        lstEP_M.Add(new EnvelopePoint(lstEP_OrigD[i].X, lstEP_OrigD[i].Y));
                    }
                    break;
                }
            }
            lstEP_OrigD.Clear();
            // With one point or none there is no envelope to mark.
            if (cnt <= 1)
            {
                lstEP_M.Clear();
                lstEP_M = null;
                lstEP_OrigD = null;

                return;
            }

            List<ExtremumRange> lstEP = new List<ExtremumRange>();
            // Gets the baseline ranges around each peak; n_zero is how many ranges there are.
            int n_zero = GetNearestZero(CurrentSelDeep.pDataOrg, len, N, lstEP_M, ref lstEP);

            System.Windows.Media.Pen pen1 = new System.Windows.Media.Pen(new SolidColorBrush(Colors.Red), 1);
            System.Windows.Media.Pen pen3 = new System.Windows.Media.Pen(new SolidColorBrush(Colors.Blue), 1);
            System.Windows.Media.Brush blackBrush = new SolidColorBrush(Colors.Black);

            System.Windows.Point stP = new System.Windows.Point(0, 0);
            System.Windows.Point endP = new System.Windows.Point(_actualwidth, 0);
            bool bExtremum = false;
            bool bExtremumRange = false;
            // Walks the samples once. A sample gets a blue-outlined dot when it is the current
            // peak's index and a red-outlined dot when it is an edge of the current range; j
            // advances when a range's right edge is reached.
            for (int i = 0, j = 0; i < len && j < cnt; ++i)
            {
                bExtremum = false;
                bExtremumRange = false;
                if (j < cnt && i == lstEP_M[j].X)
                {
                    bExtremum = true;
                }
                if (j < n_zero)
                {
                    if (i == lstEP[j].X1 || i == lstEP[j].X2)
                    {
                        bExtremumRange = true;
                        if (i == lstEP[j].X2)
                        {
                            j++;
                        }
                    }

                }

                if (bExtremum || bExtremumRange)
                {
                    endP.X = i * SampleInterval * _pixelradioX;
                    if (RadialDirection == RadialDirection.RightToLeft)
                    {
                        endP.X = _actualwidth - endP.X;
                    }
                    float fY = Math.Abs(CurrentSelDeep.pDataOrg[i] - _basevalue);
                    // Dot height is the absolute offset from 2048, scaled like the raw trace, with
                    // the same tripling or division by 3 around m_StartPos (compared here with the
                    // sample index). It is then clamped to plus or minus half the height.
                    endP.Y = fY * _pixelradioY * GainAmplitude;
                    if (isEnable)
                    {
                        if (i >= m_StartPos)
                        {
                            endP.Y *= 3;
                        }
                        else
                        {
                            endP.Y /= 3;
                        }
                    }
                    if (endP.Y < _actualheight * (-1) / 2)
                    {
                        endP.Y = _actualheight * (-1) / 2;
                    }
                    else if (endP.Y > _actualheight / 2)
                    {
                        endP.Y = _actualheight / 2;
                    }
                    if (bExtremum)
                    {
                        drawingContext.DrawEllipse(blackBrush, pen3, endP, 2f, 2f);
                    }
                    if (bExtremumRange)
                    {
                        drawingContext.DrawEllipse(blackBrush, pen1, endP, 2f, 2f);
                    }

                    stP.X = endP.X;
                    stP.Y = endP.Y;
                }


            }
            pen1 = null;
            pen3 = null;
            blackBrush = null;
            lstEP_M.Clear();
            lstEP_M = null;
            lstEP_OrigD = null;
        }

        /// <summary>
        /// Copies into lst_d the points of lst_s that are local maxima (bUp) or minima, and returns
        /// how many. Two or fewer points return 0 without clearing lst_d, and the scan stops at the
        /// first point whose X is past nSamplelen - 100. An interior point needs a strict rise then
        /// fall, the first point a fall to its neighbour, and the last a rise over both
        /// predecessors. For example, Y values 1, 3, 2, 5, 4 give peaks at 3 and 5.
        /// </summary>
        int GetExtremum(List<EnvelopePoint> lst_s, ref List<EnvelopePoint> lst_d, bool bUp, int nSamplelen = 512)
        {
            int nMaxmin = lst_s.Count;
            if (nMaxmin <= 2)
            {
                return 0;
            }
            int nCount = 0;
            lst_d.Clear();
            float S = 0;
            float S1 = 0;
            for (int i = 0; i < nMaxmin; ++i)
            {
                //去掉后加点影响
                if (lst_s[i].X > (nSamplelen - 100))
                {
                    break;
                }

                if (i == 0)
                {
                    S = lst_s[i + 1].Y - lst_s[i].Y;
                    if (bUp && S < 0)
                    {
                        lst_d.Add(new EnvelopePoint(lst_s[i].X, lst_s[i].Y));
                        nCount++;
                    }
                    else if (!bUp && S > 0)
                    {
                        lst_d.Add(new EnvelopePoint(lst_s[i].X, lst_s[i].Y));
                        nCount++;
                    }
                }
                else if (i == nMaxmin - 1)
                {
                    S = lst_s[i].Y - lst_s[i - 2].Y;
                    S1 = lst_s[i].Y - lst_s[i - 1].Y;
                    if (bUp && S > 0 && S1 > 0)
                    {
                        lst_d.Add(new EnvelopePoint(lst_s[i].X, lst_s[i].Y));
                        nCount++;
                    }
                    else if (!bUp && S < 0 && S1 < 0)
                    {
                        lst_d.Add(new EnvelopePoint(lst_s[i].X, lst_s[i].Y));
                        nCount++;
                    }
                }
                else
                {
                    S = lst_s[i].Y - lst_s[i - 1].Y;
                    S1 = lst_s[i + 1].Y - lst_s[i].Y;
                    if (bUp && S > 0 && S1 < 0)
                    {
                        lst_d.Add(new EnvelopePoint(lst_s[i].X, lst_s[i].Y));
                        nCount++;
                    }
                    else if (!bUp && S < 0 && S1 > 0)
                    {
                        lst_d.Add(new EnvelopePoint(lst_s[i].X, lst_s[i].Y));
                        nCount++;
                    }
                }
            }
            return nCount;
        }
        /// <summary>
        /// Builds one ExtremumRange per usable peak: a left and a right sample index near the
        /// baseline on either side. Peaks at X below 1 or at len-1 and above are skipped, and null
        /// data, zero length or two or fewer peaks return 0. The starting window is N either side,
        /// floored at 0 and kept at the peak when peak+N exceeds len, before CalculateNearestZero
        /// refines it. Ranges are appended without clearing lst_d.
        /// </summary>
        int GetNearestZero(short[] pdatas, int len, int N, List<EnvelopePoint> lst_e, ref List<ExtremumRange> lst_d)
        {
            if (pdatas == null || len == 0)
            {
                return 0;
            }
            if (lst_e == null || lst_e.Count <= 2)
            {
                return 0;
            }
            int cnt = lst_e.Count;

            int nLI = 0, nRI = 0;
            int curIndex;
            int lastIndex;
            int nextIndex;
            for (int i = 0; i < cnt; ++i)
            {
                if (lst_e[i].X < 1 || lst_e[i].X >= len - 1)
                {
                    continue;
                }
                curIndex = lst_e[i].X;
                if (i == 0)
                {
                    lastIndex = 0;

                }
                else
                {
                    lastIndex = lst_e[i - 1].X;
                }
                if (i < cnt - 1)
                {
                    nextIndex = lst_e[i + 1].X;
                }
                else
                {
                    nextIndex = len;
                }

                nLI = curIndex < N ? 0 : curIndex - N;
                nRI = curIndex + N > len ? curIndex : curIndex + N;

                CalculateNearestZero(pdatas, len, N, curIndex, lastIndex, nextIndex, ref nLI, ref nRI);
                // The first peak's range always opens at sample 0.
                if (i == 0)
                {
                    nLI = 0;
                }
                lst_d.Add(new ExtremumRange(nLI, nRI));
            }
            return lst_d.Count;
        }

        /// <summary>
        /// 把最近的零点确定
        /// </summary>
        /// <param name="pData"></param>
        /// <param name="len"></param>
        /// <param name="N"></param>
        /// <param name="curI"></param>
        /// <param name="lastI"></param>
        /// <param name="nextI"></param>
        /// <param name="LI"></param>
        /// <param name="RI"></param>
        void CalculateNearestZero(short[] pData, int len, int N, int curI, int lastI, int nextI, ref int LI, ref int RI)
        {
            // Best distances start at 2048, so a sample must sit closer than that to the baseline
            // to replace the caller's initial LI or RI.
            int absLI = 2048;
            int absRI = 2048;
            // Starts at the sample closest to baseline within N before the peak, or just before
            // the peak when none is found. It then steps left N at a time while staying more than
            // N past the previous peak, keeping the sample nearest 2048. For example, N 5, peak
            // 100, previous peak 60 and a start of 97 test 97, 92 and so on down to 67, then stop
            // before 62.
            int nTemp = FindCycleZero(pData, len, curI, N, true);
            nTemp = nTemp == -1 ? curI - 1 : nTemp;
            for (int i = nTemp; i >= 0 && i > (lastI + N); i -= N)
            {
                i = i < 0 ? 0 : i;
                if (nTemp - i > 10 * N)
                {
                    LI = i;
                    break;
                }
                int fAbs = Math.Abs(pData[i] - _basevalue);
                if (fAbs < absLI)
                {
                    LI = i;
                    absLI = fAbs;
                }
                if (LI - i > 10 * N)
                {
                    break;
                }
            }
            // Mirror search to the right, bounded by len and by N short of the next peak. It
            // returns with the current sample as RI once it has moved more than 10*N from its
            // start, or once the best match is more than 10*N past the peak.
            nTemp = FindCycleZero(pData, len, curI, N, false);
            nTemp = nTemp == -1 ? curI + 1 : nTemp;
            for (int i = nTemp; i < len && i < nextI - N; i += N)
            {
                i = i >= len ? len - 1 : i;
                if (i - nTemp > 10 * N)
                {
                    RI = i;
                    return;
                }
                int fAbs = Math.Abs(pData[i] - _basevalue);
                if (fAbs < absRI)
                {
                    RI = i;
                    absRI = fAbs;
                }
                if (RI - curI > 10 * N)
                {
                    RI = i;
                    return;
                }
            }
        }
        // 找到最近的由正至负或者由负至正点
        int FindCycleZero(short[] pData, int len, int maxI, int N, bool bReserve)
        {
            // Returns -1 for an index outside the data, empty data, N larger than len, or N of 1
            // or less.
            if (((maxI < 0) || (maxI >= len)) || (N > len) || (len == 0) || (N <= 1))
            {
                return -1;
            }
            // At an end there is nothing to scan in the outward direction, so the end index itself
            // is returned.
            if (maxI == 0)
            {
                if (bReserve)
                {
                    return 0;
                }
            }
            if ((maxI == len - 1) && !bReserve)
            {
                return len - 1;
            }


            float minAbs = 0;
            int loc = 0;
            // Scans up to N samples backwards (bReserve) or forwards, starting from the neighbour
            // of maxI, and returns the one closest to 2048. The strict comparison keeps the
            // nearest on ties, so offsets 40, 12, 12, 30 give the first 12.
            if (bReserve)
            {
                loc = maxI - 1;
                minAbs = Math.Abs(pData[loc] - _basevalue);
                for (int i = maxI - 1; i >= 0 && i >= (maxI - N); --i)
                {
                    float f = Math.Abs(pData[i] - _basevalue);
                    if (minAbs > f)
                    {
                        loc = i;
                        minAbs = f;
                    }
                }
            }
            else
            {
                loc = maxI + 1;
                minAbs = Math.Abs(pData[loc] - _basevalue);
                for (int i = maxI + 1; i < len && i <= (maxI + N); ++i)
                {
                    float f = Math.Abs(pData[i] - _basevalue);
                    if (minAbs > f)
                    {
                        loc = i;
                        minAbs = f;
                    }
                }
            }
            return loc;
        }


        ScaleTransform SizeAdjust(double x, double y)
        {
            // Scales about the top-left corner, so the origin stays fixed.
            return new ScaleTransform() { CenterX = 0, CenterY = 0, ScaleX = x, ScaleY = y };
        }

        void Initialzed()
        {
            // Fixes the control height at 120; CalcCurrentValue calls this on every draw, so a
            // height set elsewhere is overwritten.
            this.Height = 120;
        }
        /// <summary>
        /// Caches the current size and derives the sample length, delay slots and total time span
        /// for DrawWave. Raw and envelope modes use the file's valid sample length, other modes the
        /// machine's full length. Without a selected depth, _delaycount and _totaltime keep their
        /// previous values.
        /// </summary>
        void CalcCurrentValue()
        {
            Initialzed();
            _actualwidth = this.ActualWidth;
            _actualheight = this.ActualHeight;

            if (App.myAppFile != null && App.myAppFile.Machinepara != null)
            {
                SampleLen = (WaveDisplyStyle == 0 || WaveDisplyStyle == 2) ? App.myAppFile.VaildSampleLen : App.myAppFile.Machinepara.SampleLen;
            }

            if (CurrentSelDeep != null)
            {
                _delaycount = App.myAppFile.GetMaxDelayTimeLength(StaffNumber);
                _totaltime = SampleInterval * (SampleLen + _delaycount);//这个地方应该根据鼠标下面取出的延时来计算总长度，也就是我们常说的距离波幅
            }
        }

        /// <summary>
        /// 每次刷新的时候必须重新绘制波心图，不然会出现波型不同步
        /// </summary>
        /// <param name="option"></param>
        public override void DrawWriteableBitmap(RefreshStaffMetadataOptions option)
        {
            // Nothing is drawn while no index is selected.
            if (SelectedIndex == -1)
                return;
            // The bitmap rebuild runs under _signalLock; OnlyInvalidate skips DrawWave and just
            // repaints with the existing bitmap.
            lock (_signalLock)
            {
                base.DrawWriteableBitmap(option);
                if (option != RefreshStaffMetadataOptions.OnlyInvalidate)
                    DrawWave();
                this.InvalidateVisual();
            }
        }
        void DrawEnvelopeWave(Graphics graphics, System.Drawing.Pen _pen, double[] pHilbths,int hilbthlen,float fRadioSpeed)
        {
            // Plots the Hilbert envelope with the same x mapping and clamping as DrawTWave, but
            // without GainAmplitude or m_StartPos scaling. pHilbths is read for every index below
            // SampleLen, so it needs at least that many entries.
            if (pHilbths == null)
                return;
            PointF ptv = new PointF(0, 0);
            PointF ptv2 = new PointF((float)_actualwidth, 0);
            int valuecount = 0;
             int bytelen = System.Buffer.ByteLength(CurrentSelDeep.pDatas) / 2;
            for (int i = 0; i < SampleLen; i++)
            {
                if (i + _delaycount >= 0)
                {
                    short p_nl = CurrentSelDeep.pDatas[i];
                    ptv.X = ptv2.X;
                    ptv.Y = ptv2.Y;
                    ptv2.X = (float)( (i*fRadioSpeed + _delaycount) * SampleInterval * _pixelradioX);//可以把其写再一行，这样做是为了调试方便
                    if (RadialDirection == RadialDirection.RightToLeft)
                    {
                        ptv2.X = (float)_actualwidth - ptv2.X;
                    }
                    if (ptv2.X <= 0) 
                        ptv2.X = 1; 
                    if (ptv2.X >= _actualwidth)
                        ptv2.X = (float)(_actualwidth - 1);
                  
                    ptv2.Y = (float)(_actualheight / 2 - pHilbths[i] * _pixelradioY);
                    if (ptv2.Y < 1)
                    {
                        ptv2.Y = 1;
                    }
                    else if (ptv2.Y > _actualheight)
                    {
                        ptv2.Y = (float)_actualheight - 1;
                    }
                    if (valuecount > 0)
                        graphics.DrawLine(_pen, ptv, ptv2);

                    valuecount++;
                }
            }
        }

        static void OnUpdateCurMouseX(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingeWaveStaff _staff = d as SingeWaveStaff;
            // Forwards the old and new index to OnMyMousePointChanged only while _ismousemove is
            // still up from an earlier move. OnMouseMove raises the flag after its own assignment,
            // and OnPropertyChanged lowers it after this callback runs.
            if (e.NewValue != e.OldValue && _staff._ismousemove)
            {
                _staff.OnMyMousePointChanged(e.OldValue, e.NewValue);
            }
        }

        #region MyRegion VoiceTChanged
        /// <summary>
        /// Bubbling routed event that carries the clicked sample index and the adjusted gain value
        /// from a left click.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<object> VoiceTChanged
        {
            add { this.AddHandler(VoiceTChangedEvent, value); }
            remove { this.RemoveHandler(VoiceTChangedEvent, value); }
        }

       public static readonly RoutedEvent VoiceTChangedEvent =
          EventManager.RegisterRoutedEvent(
         "VoiceTChanged", RoutingStrategy.Bubble,
         typeof(RoutedPropertyChangedEventHandler<object>), typeof(DeepDisplayStaff));

        public void OnVoiceTChanged(object oldValue, object newValue)
        {
            // Wraps both values in RoutedPropertyChangedEventArgs and raises them from this
            // control, so handlers on ancestors receive them.
            RoutedPropertyChangedEventArgs<object> args = new RoutedPropertyChangedEventArgs<object>(oldValue, newValue, VoiceTChangedEvent);
            this.RaiseEvent(args);
        }
        #endregion

    }
}
