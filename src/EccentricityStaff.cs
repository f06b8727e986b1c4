/*
 * Draws the eccentricity-versus-depth curve on a light background with a vertical center axis,
 * taking valid rows of the open file's eccentricity list within the export depth range, and marks
 * the selected row with a horizontal line, its value and its relative depth. OnRender works out
 * the pixel scales pixelRadioX and pixelRadioY and sets _ishaveCurve. OnMouseLeftButtonDown uses
 * those stored scales to turn a click into a depth and picks a nearby row as SelectedIndex. When a
 * row is selected, DrawWriteableBitmap invalidates the visual so OnRender runs again and draws the
 * new marker.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GarroRa
{
    /// <summary>
    ///     偏心度标尺
    /// </summary>
    public class EccentricityStaff : MyBaseStaff
    {
        /// <summary>
        ///     起始深度数据 
        /// </summary>
        public float StartDeepValue
        {
            get { return (float)GetValue(StartDeepValueProperty); }
            set { SetValue(StartDeepValueProperty, value); }
        }

        /// <summary>
        ///     起始深度数据 
        /// </summary>
        public static readonly DependencyProperty StartDeepValueProperty =
                 DependencyProperty.Register("StartDeepValue", typeof(float), typeof(EccentricityStaff),
                 new UIPropertyMetadata(0.0f));

        static EccentricityStaff()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EccentricityStaff), new FrameworkPropertyMetadata(typeof(EccentricityStaff)));
        }
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        /// <summary>
        /// Size at the last render. A click compares the current ActualHeight with _actualHeight so
        /// that clicks made after a resize are rescaled.
        /// </summary>
        private double _actualWidth=300.0;
        private double _actualHeight = 500.0;
        /// <summary>
        /// Data units per pixel from the last drawn curve. pixelRadioX is eccentricity per pixel
        /// away from the center line and pixelRadioY is depth per pixel; both stay 1.0 until a
        /// curve has been drawn.
        /// </summary>
        private double pixelRadioX = 1.0;
        private double pixelRadioY = 1.0;
        //偏心度直线是否存在
        private bool _ishaveCurve = false;
        /// <summary>
        /// Every pass recomputes the scales from the current size and data, so click mapping always
        /// follows the most recent frame that drew a curve.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            try
            {
                _actualWidth = this.ActualWidth;
                _actualHeight = this.ActualHeight;
                Rect myRect = new Rect(0, 0, _actualWidth, _actualHeight);
                SolidColorBrush whiteBrush = new SolidColorBrush(Colors.WhiteSmoke);
                Pen pen = new Pen(new SolidColorBrush(Colors.Black), 2.0);

                drawingContext.DrawRectangle(whiteBrush, null, myRect);
                // Below 3 pixels of width only the background is painted, and the scales keep
                // their previous values.
                if (_actualWidth < 3)
                    return;

                double middleX = _actualWidth / 2.0;
                drawingContext.DrawLine(pen, new Point(middleX, 1), new Point(middleX, _actualHeight - 1));

                // With no open file, or with either list missing, the frame shows only the
                // background and the center axis, and _ishaveCurve keeps whatever an earlier frame
                // set.
                if (!App.myAppFile.IsOpenFile || App.myAppFile.EccentricityLst == null || App.myAppFile.ExperimentData == null)
                {
                    pen = null;
                    whiteBrush = null;
                    return;
                }
                int nPointNum = App.myAppFile.ExperimentData.GetDeepDataCount(true);
                int dataLen = App.myAppFile.EccentricityLst.Count;
                if (nPointNum == 0 || dataLen == 0)
                {
                    pen = null;
                    whiteBrush = null;
                    return;
                }
                Pen curvePen = new Pen(new SolidColorBrush(Colors.PaleVioletRed), 2.0);
                curvePen.Freeze();
                _ishaveCurve = true;
                // Half the width spans MaxRadiu. For example, MaxRadiu 50 and width 300 give
                // 50/150 ≈ 0.333 per pixel, so an eccentricity of 10 lands 30 pixels right of the
                // middle at x = 180.
                pixelRadioX = App.DisplaySetting.MaxRadiu / (_actualWidth / 2.0);
                // Depth per pixel spreads HoleDeep − StartDeepValue over the full height. For
                // example, 0 to 10 over 500 pixels gives 0.02, so a row 3.0 below the export start
                // is drawn at y = 150.
                pixelRadioY = (HoleDeep - StartDeepValue) / _actualHeight;

                EccentricityData eccData;
                Point[] pts = new Point[dataLen];
                int ii = 0;
                double tdX = 0, tdY = 0;

                int nExpStartPos=0,nExpEndPos=0;
                // Both returned positions are used directly as list indexes, so they must lie
                // inside EccentricityLst. The loop below stops before nExpEndPos, so that row is
                // not plotted.
                App.myAppFile.GetExportDepthRange(out nExpStartPos, out nExpEndPos);
                float fExpStarDpValue = App.myAppFile.EccentricityLst[nExpStartPos].DeepValue;
                float fExpEndDpValue = App.myAppFile.EccentricityLst[nExpEndPos].DeepValue;

                for (int curveIndex = nExpStartPos; curveIndex < nExpEndPos && curveIndex < dataLen; curveIndex++)
                {
                    eccData = App.myAppFile.EccentricityLst[curveIndex];
                    // Invalid rows are skipped without leaving a slot in pts, so the valid rows on
                    // either side are joined directly.
                    if (eccData.IsVaild)
                    {
                        tdX = eccData.Eccentricity / pixelRadioX + middleX;
                        tdY = (eccData.DeepValue - fExpStarDpValue) / pixelRadioY;
                        pts[ii] = new Point(tdX, tdY);
                        ii++;
                    }
                }
                // Fills the unused tail with copies of the last valid point, so ii ends at
                // dataLen. For example, with 5 rows of which 3 are valid, pts[3] and pts[4] repeat
                // pts[2]. With no valid row, ii stays 0 and nothing is padded.
                while (ii > 0 && ii < dataLen)
                {
                    pts[ii].X = pts[ii - 1].X;
                    pts[ii].Y = pts[ii - 1].Y;
                    ii++;
                }

                //画线
                DrawPolyLine(pts, ii, drawingContext,curvePen);

                // The selection is matched by the row's Number, not by its list position; Find
                // returns the first match, or null.
                EccentricityData eccData1 = App.myAppFile.EccentricityLst.Find(delegate(EccentricityData item) { return item.Number == SelectedIndex; });
                // The marker appears only when the selected depth lies within the exported depth
                // range.
                if (eccData1 != null && eccData1.DeepValue>=fExpStarDpValue && eccData1.DeepValue <= fExpEndDpValue)
                {
                    Pen pen1 = new Pen(new SolidColorBrush(Colors.Red), 1);
                    tdY = (eccData1.DeepValue - fExpStarDpValue) / pixelRadioY;
                    drawingContext.DrawLine(pen1, new Point(1, tdY), new Point(_actualWidth - 1, tdY));

                    //画文字
                    FormattedText ft = GetFormattedText(eccData1.Eccentricity.ToString("0.00"), FlowDirection.LeftToRight);
                    // The eccentricity goes just above the marker and the relative depth just
                    // below it, both starting 1.5 text widths in from the right edge.
                    double dY = tdY - ft.Height;
                    double dX = _actualWidth - ft.Width * 1.5;
                    drawingContext.DrawText(ft, new Point(dX, dY));

                    ft = null;
                    ft = GetFormattedText((eccData1.DeepValue - fExpStarDpValue).ToString("0.00"), FlowDirection.LeftToRight);
                    dY = tdY;
                    drawingContext.DrawText(ft, new Point(dX, dY));
                    pen1 = null;
                }
               pts = null;

               curvePen = null;
               whiteBrush = null;
               pen = null;
            }
            catch (Exception ex)
            {
                // Any exception ends the frame with whatever was already drawn, and its message is
                // written to the console.
                System.Console.WriteLine(ex.Message);
            }
        }       

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {          
            base.OnPropertyChanged(e);
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Point inPoint = e.GetPosition(this);
            // Clicks are ignored until OnRender has drawn a curve at least once, because the
            // scales are only meaningful after that.
            if (!_ishaveCurve || !App.myAppFile.IsOpenFile || App.myAppFile.EccentricityLst == null || App.myAppFile.EccentricityLst.Count<=0)
                return;
            double scaleY = this.ActualHeight / _actualHeight;
            // A row matches when its depth lies within Distance/1000 of the clicked depth; the
            // first matching row in list order wins.
            float fHalfStep = App.myAppFile.Experimentpara.Distance/ 1000.0f;
            // The clicked Y is multiplied by depth per pixel and divided by the height ratio. For
            // example, pixelRadioY 0.02, Y 250 and an unchanged height give 5.0 below the export
            // start, to which the start row's depth is added.
            int nExpStartPos, nExpEndPos;
            App.myAppFile.GetExportDepthRange(out nExpStartPos, out nExpEndPos);
            float fDeep = Convert.ToSingle(inPoint.Y * (pixelRadioY / scaleY)) + App.myAppFile.EccentricityLst[nExpStartPos].DeepValue;
            EccentricityData tempData = App.myAppFile.EccentricityLst.Find(delegate(EccentricityData eccData) { return Math.Abs(eccData.DeepValue - fDeep) < fHalfStep; });
            if(tempData!=null)
            {
                _isleftpressed = true;
                SelectedIndex = tempData.Number;
            }
        }

        public override void DrawWriteableBitmap(RefreshStaffMetadataOptions option)
        {
            // With no selection (-1) nothing is refreshed.
            if (SelectedIndex == -1)
                return;
            lock (_signalLock)
            {
                base.DrawWriteableBitmap(option);
                this.InvalidateVisual();
            }
        }
    };
}
