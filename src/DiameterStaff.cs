/*
 * A staff control that draws a hole's diameter against depth. The horizontal position is the
 * diameter scaled so twice the maximum radius fills the width; the vertical position is depth
 * measured from the start of the export range. Each render recomputes pixel ratios from the
 * current size, paints the background and left border, plots the valid eccentricity entries in the
 * export range as a polyline, and marks the selected entry with a red line and its values. A left
 * click turns the Y position back into a depth and selects the entry within a step tolerance of
 * it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GarroRa
{
    public class DiameterStaff : MyBaseStaff  //直径刻度尺
    {
        /// <summary>
        /// Set once a curve has been drawn, and never cleared in this class. Clicks are ignored
        /// until it is set.
        /// </summary>
        private bool _ishaveCurve;

        /// <summary>
        /// Depth at the top of the staff. Together with HoleDeep it sets the vertical scale; it
        /// defaults to 0.
        /// </summary>
        public static readonly DependencyProperty StartDeepValueProperty;
        public float StartDeepValue
        {
            get
            {
                return (float)GetValue(StartDeepValueProperty);
            }
            set
            {
                SetValue(StartDeepValueProperty, value);
            }

        }

        static DiameterStaff()
        {
            StartDeepValueProperty = DependencyProperty.Register("StartDeepValue",
                                                               typeof(float),
                                                               typeof(DiameterStaff),
                                                               new UIPropertyMetadata(0f));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DiameterStaff),
                                                    new FrameworkPropertyMetadata(typeof(DiameterStaff)));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        #region override method

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Any exception raised while drawing is written to the console, and the frame is left
            // as far as it got.
            try
            {
                // Ratios are refreshed first so the drawing follows the control's current size.
                CalculatePixelRadio();

               
                    Color backgroudColor = Colors.WhiteSmoke;

                    drawingContext.DrawRectangle(new SolidColorBrush(backgroudColor), null, new Rect(0, 0, _actualWidth, _actualHeight));

                    //draw left boder line
                    Pen leftBorderLinePen = new Pen(new SolidColorBrush(Colors.Black), 1);
                    drawingContext.DrawLine(leftBorderLinePen, new Point(0, 0), new Point(0, _actualHeight));

                    //draw curve
                    if (_actualWidth > 3 && IsDiameterLstVaild())
                    {
                        int nDeepStepCount = App.myAppFile.ExperimentData.GetDeepDataCount(true);
                        int nEccCount = App.myAppFile.EccentricityLst.Count;
                        // The depth data count and the eccentricity list must both be non-empty
                        // before any curve is drawn.
                        if (nDeepStepCount > 0 && nEccCount > 0)
                        {
                            _ishaveCurve = true;

                            Pen curvePen = new Pen(new SolidColorBrush(Colors.DodgerBlue), 1);
                            // Sized to the whole list. Slots left by skipped invalid entries and
                            // by entries outside the range are filled by the padding loop below.
                            System.Windows.Point[] temparr = new Point[nEccCount];
                            int nPointCount = 0;
                            double ndisX = 0, ndisY = 0;

                            int nStart, nEnd;
                            // Only entries from the export range's start index up to, but not
                            // including, its end index are plotted. Their depths are measured from
                            // the start entry's depth.
                            App.myAppFile.GetExportDepthRange(out nStart, out nEnd);
                            float nStartDp = App.myAppFile.EccentricityLst[nStart].DeepValue;
                            float nEndDp = App.myAppFile.EccentricityLst[nEnd].DeepValue;
                            for (int di = nStart; di < nEnd && di < nEccCount; di++)
                            {
                                EccentricityData ecc = App.myAppFile.EccentricityLst[di];
                                if (!ecc.IsVaild)
                                    continue;
                                // Example: width 300 and MaxRadiu 50 give _pixelRadioX 3, so
                                // diameter 40 lands at x 120. Height 300 over a depth span of 10
                                // gives _pixelRadioY 30, so depth 2.5 past the start lands at y
                                // 75.
                                ndisX = ecc.Diameter * _pixelRadioX;
                                ndisY = (ecc.DeepValue - nStartDp) * _pixelRadioY;

                                temparr[nPointCount] = new Point(ndisX, ndisY);
                                nPointCount++;
                            }

                            // Unused slots repeat the last plotted point, so the polyline gets the
                            // full point count without stray points at the origin. If no entry was
                            // plotted, the count stays 0.
                            while (nPointCount > 0 && nPointCount < nEccCount)
                            {
                                temparr[nPointCount].X = temparr[nPointCount - 1].X;
                                temparr[nPointCount].Y = temparr[nPointCount - 1].Y;
                                nPointCount++;
                            }
                            DrawPolyLine(temparr, nPointCount, drawingContext, curvePen);
                            curvePen = null;
                            temparr = null;
                            //绘制选择项
                            EccentricityData eccDat = App.myAppFile.EccentricityLst.Find(eccData => eccData.Number == base.SelectedIndex);
                            // The selection is drawn only when the entry whose Number equals
                            // SelectedIndex has a depth within the plotted range, inclusive at
                            // both ends.
                            if (eccDat != null && eccDat.DeepValue >= nStartDp && eccDat.DeepValue <= nEndDp)
                            {
                                Pen selIndexPen = new Pen(new SolidColorBrush(Colors.Red), 1);

                                ndisY = (eccDat.DeepValue - nStartDp) * _pixelRadioY;

                                drawingContext.DrawLine(selIndexPen, new Point(1d, ndisY), new Point(_actualWidth - 1, ndisY));

                                FormattedText formattedText;
                                formattedText = GetFormattedText(eccDat.Diameter.ToString("0.00"), FlowDirection.LeftToRight);

                                // The diameter text sits just above the red line and the depth
                                // text just below it. Both are inset from the right edge by one
                                // and a half times the diameter text's width.
                                ndisY = ndisY - formattedText.Height;
                                ndisX = _actualWidth - formattedText.Width * 1.5;
                                drawingContext.DrawText(formattedText, new Point(ndisX, ndisY));
                                formattedText = null;

                                // The depth is shown relative to the range start, matching the
                                // vertical axis.
                                formattedText = GetFormattedText((eccDat.DeepValue - nStartDp).ToString("0.00"), FlowDirection.LeftToRight);

                                ndisY = (eccDat.DeepValue - nStartDp) * _pixelRadioY;
                                drawingContext.DrawText(formattedText, new Point(ndisX, ndisY));

                                selIndexPen = null;

                            }
                        }
                    }
                    leftBorderLinePen = null;
            }
            catch(Exception ex)
            { Console.WriteLine(ex.Message); }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            Point mousePoint = e.GetPosition(this);
    
            // Clicks do nothing before a curve has been drawn or when there is no data.
            if (!_ishaveCurve || !IsDiameterLstVaild())
                return;

            double ndisX, ndisY;
            // The current height divided by the height cached at the last render rescales the
            // click if the control has been resized since then.
            ndisY = this.ActualHeight / _actualHeight;
            // Distance divided by 1000 is the tolerance, and an entry matches when its depth lies
            // within it of the clicked depth. For example, a click at Y 75 with _pixelRadioY 30
            // and no resize gives 2.5 below the export start; the start entry's depth is added.
            float halfStep = App.myAppFile.Experimentpara.Distance / 1000f;

            //calulate deep
            int nStart, nEnd;
            App.myAppFile.GetExportDepthRange(out nStart, out nEnd);
            float deep = Convert.ToSingle(mousePoint.Y / (_pixelRadioY / ndisY)) + App.myAppFile.EccentricityLst[nStart].DeepValue;

            //gain eccData
            EccentricityData selEccdata = App.myAppFile.EccentricityLst.Find(delegate(EccentricityData eccData) { return Math.Abs(eccData.DeepValue - deep) < halfStep; });

            // The first matching entry in list order is taken and its Number becomes the
            // selection. Nothing changes when no entry matches.
            if (selEccdata != null)
            {
                _isleftpressed = true;
                SelectedIndex = selEccdata.Number;
            }
        }

        public override void DrawWriteableBitmap(RefreshStaffMetadataOptions option)
        {
            // Without a selection there is nothing to redraw.
            if (SelectedIndex == -1)
                return;

            // Holding _signalLock serializes the base bitmap update with other holders of the lock
            // before a new render is queued.
            lock (_signalLock)
            {
                base.DrawWriteableBitmap(option);

                this.InvalidateVisual();
            }
        }
        #endregion override method

        private void CalculatePixelRadio()
        {
            _actualWidth = this.ActualWidth;
            _actualHeight = this.ActualHeight;

            // The sizes are cached even when IsDrawVaild fails; in that case the previous ratios
            // stay in place.
            if (!IsDrawVaild())
                return;

            // A zero maximum radius would divide by zero, so the scale falls back to 1 pixel per
            // unit. A zero depth span below is handled the same way.
            if (MyMath.Equal(App.DisplaySetting.MaxRadiu, 0))
                _pixelRadioX = 1;
            else
                _pixelRadioX = _actualWidth / (App.DisplaySetting.MaxRadiu * 2);

            if (MyMath.Equal(this.HoleDeep, this.StartDeepValue))
                _pixelRadioY = 1;
            else
                _pixelRadioY = _actualHeight / (this.HoleDeep - this.StartDeepValue);
        }
        #region isvaild

        /// <summary>
        /// True only when drawing is possible and the eccentricity list exists and holds at least
        /// one entry.
        /// </summary>
        private bool IsDiameterLstVaild()
        {
            if (!IsDrawVaild())
            { return false; }

            return (App.myAppFile.EccentricityLst != null) && (App.myAppFile.EccentricityLst.Count > 0);
        }
        #endregion 

        /// <summary>
        /// Defaults used until the first render measures the control.
        /// </summary>
        private double _actualWidth = 300;
        private double _actualHeight = 300;
        private double _pixelRadioX = 1;
        private double _pixelRadioY = 1;
    }
}
