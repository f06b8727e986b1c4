/*
 * Turns one opened profile file into WPF bitmaps. It draws the per-depth waveform curves, gray or
 * colour wave images, hole-line and voice-time traces, eccentricity and diameter traces, and the
 * left depth and top value rulers. It also has helpers that paste, save and load images. Most
 * drawing methods get a white bitmap from CreateWriteableBitmap, then Lock it and wrap its
 * BackBuffer in a 24bpp System.Drawing.Bitmap, so GDI+ draws straight into the WPF pixels. They
 * then call AddDirtyRect and Unlock. A method that locks again, such as DrawVoiceT, must only run
 * after that Unlock. Channel parity sets the direction: odd channel numbers grow left to right and
 * even ones are mirrored from the right edge. Scales and switches come from the shared static
 * App.DisplaySetting, App.PrintContentInfo and App.WaveHandleHelper objects, read on every call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;

namespace GarroRa
{
    /// <summary>
    /// All members are static and all fields are constants, so the only state these methods share
    /// is the App settings objects. Two calls with the same arguments can give different images if
    /// those settings change in between.
    /// </summary>
    public class DrawImage
    {
        /// <summary>
        /// Default DPI for every bitmap created here. CalcUnitCount also divides pixel sizes by it
        /// and multiplies by 25.4 to get millimetres, so 96 px is 25.4 mm.
        /// </summary>
        const int Resolution = 96;

        /// <summary>
        /// Sample value treated as the zero line. GetCurveLine and DrawGray measure each sample as
        /// its distance from 2048, so 2148 is a deflection of +100 and 1948 one of -100.
        /// </summary>
        const int _basevalue = 2048;
        const int _datamax = 4096;
        /// <summary>
        /// Number of colour levels passed to ColorMap and DigitalInterpolation. DrawGray's level
        /// formula also multiplies by a literal 15, the same value.
        /// </summary>
        const int RangeCount = 15; // 数值大，色彩鲜艳

        /// <summary>
        /// 绘制波形图
        /// </summary>
        public static WriteableBitmap DrawCurvePic(myAppFile objFile, int ChnnNum, int startDeepIndex, int Realdeepcount, 
            int ImgWidth, float picDrawWidth, int ImgHeigth, bool bAllwaysFirst = false, int DPIX = Resolution,int DPIY = Resolution)
        {
            // Draws each depth row's waveform as a polyline in its own horizontal band of the
            // image. Returns null instead of a blank bitmap when no file is open or the channel
            // has no data elements, so callers must be ready for null.
            if (objFile == null || !objFile.IsOpenFile)
            {
                return null;
            }
            // The channel number selects the profile. Its parity also sets the curve direction
            // later, in GetCurveLine.
            ProfileDataCollections profilesingle = objFile.GetProfileDataByIndex(ChnnNum);
            if (profilesingle == null || profilesingle.DataElementLst == null || profilesingle.DataElementLst.Count == 0)
            {
                return null;
            }

            // Largest delay, in samples, among this channel's traces. It is added to the sample
            // length so the horizontal scale leaves room for the most delayed trace.
            int celllen = objFile.GetMaxDelayTimeLength(ChnnNum);
            // 绘制比例
            double dYRatio = ImgHeigth * 1.0 / Realdeepcount;

            // Width in samples: the ideal length at the current adjust speed if that exceeds the
            // machine's SampleLen, otherwise the file's VaildSampleLen. Ideal 600 against
            // SampleLen 512 gives 600; ideal 400 falls back to VaildSampleLen. GetCurveLine and
            // DrawVoiceT repeat this rule, so all three stay aligned.
            int nVaildSampleLen = objFile.IdealSampleLen(App.WaveHandleHelper.AdjustSpeed);
            nVaildSampleLen = nVaildSampleLen > objFile.Machinepara.SampleLen ? nVaildSampleLen : objFile.VaildSampleLen;
            float Interval = objFile.Machinepara.Interval;
            // Pixels per sample across the full delayed width. For example, picDrawWidth 300 over
            // 500 samples plus a 100-sample delay gives 0.5 px per sample.
            float dXRatio = picDrawWidth * 1.0f / (nVaildSampleLen + celllen);

            // Set only when the range test below passes. It also decides whether the voice-time
            // trace is overlaid after the bitmap is unlocked.
            bool bnegative = false;

            // The bitmap arrives already white. The Lock must stay in force until Unlock, because
            // the GDI+ Bitmap below writes through the raw BackBuffer pointer.
            WriteableBitmap writerBitmap = CreateWriteableBitmap(ImgWidth, ImgHeigth, DPIX, DPIY);
            writerBitmap.Lock();
            // The GDI+ bitmap shares the WPF back buffer and its stride, so nothing is copied.
            // Both sides use three bytes per pixel, which is why the format must stay 24bpp.
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(ImgWidth, ImgHeigth,
                    writerBitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, writerBitmap.BackBuffer))
            {
                using (System.Drawing.Graphics backBufferGraphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    // 黑色直线提升质量
                    backBufferGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    // High-quality smoothing is used here, unlike the HighSpeed settings elsewhere
                    // in this class, so the thin black curve lines are antialiased.
                    backBufferGraphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    backBufferGraphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                    // 背景白色
                    backBufferGraphics.Clear(System.Drawing.Color.White);
                    // 边框边框
                    System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Black, 1);
                    // The rectangle is ImgWidth by ImgHeigth starting at 0, so its right and
                    // bottom sides lie on the last column and row or just past them.
                    backBufferGraphics.DrawRectangle(pen, new System.Drawing.Rectangle(0, 0, ImgWidth, ImgHeigth));

                    // 在此处可以直接判定在范围内是否有数据，没有数据就不绘制此波形
                    List<DataElement> dataElelst = profilesingle.DataElementLst;
                    // Index of the first valid element at or after startDeepIndex, or 0 when none
                    // is found.
                    int numvaild = CalcVaildNumber(dataElelst, startDeepIndex);
                    // The rows are drawn when the first valid element lies inside the window, or
                    // when numvaild is not above the start, which includes the 0 returned when
                    // nothing is valid. For example, start 10 and count 50 with the first valid
                    // element at 70 fails both tests and leaves only the border.
                    if ((startDeepIndex < numvaild) && startDeepIndex + Realdeepcount > numvaild || (startDeepIndex >= numvaild))
                    {
                        bnegative = true;

                        // 从DataElement获得数据进行绘制
                        int index = 0;
                        PointF[] ptlst;
                        DataElement dataele;
                        // Walks the requested window of rows and stops early at the end of the
                        // list, so a window past the data simply draws fewer curves.
                        for (int i = startDeepIndex; i < startDeepIndex + Realdeepcount; i++)
                        {
                            if (i >= dataElelst.Count)
                                break;

                            dataele = dataElelst[i];
                            // Delay converted to whole samples by truncation. A DelayTime of 7.9
                            // with Interval 2 gives 3 samples of horizontal shift.
                            int DelayCount = (int)(dataele.DelayTime / Interval);
                            if (dataele.pDatas != null && dataele.IsVaild)
                            {
                                // Number of two-byte samples in the trace. It sizes the point
                                // array that GetCurveLine fills one entry per sample.
                                int count = Buffer.ByteLength(dataele.pDatas) / 2;
                                ptlst = new PointF[count];
                                // The row comes from the element's own Number, not the loop
                                // counter, so an element sits at its recorded depth even if the
                                // list has gaps. The test allows index up to Realdeepcount, one
                                // band past the last row.
                                index = dataele.Number - startDeepIndex;
                                if (index <= Realdeepcount && index >= 0)
                                {
                                    // Fills ptlst in place. If the trace's maximum is zero,
                                    // GetCurveLine returns early and every point stays at (0,0).
                                    GetCurveLine(objFile, dataele, index, dYRatio, dXRatio, ChnnNum, DelayCount, ref ptlst);
                                    
                                    // Joins consecutive samples with separate segments instead of
                                    // one DrawLines call, so count points give count-1 segments.
                                    for (int j = 0; j < count - 1; j++)
                                    {
                                        backBufferGraphics.DrawLine(pen, ptlst[j], ptlst[j + 1]);
                                    }
                                    ptlst = null;
                                }
                            }
                        }
                    }
                    pen.Dispose();
                    backBufferGraphics.Flush();
                    backBufferGraphics.Dispose();
                }
            }
            // The whole bitmap is marked dirty so WPF re-reads every pixel written through the
            // GDI+ wrapper. Unlock has to come before DrawVoiceT, which takes its own lock.
            writerBitmap.AddDirtyRect(new Int32Rect(0, 0, ImgWidth, ImgHeigth));
            writerBitmap.Unlock();

            // 绘制声时轨迹于波形图
            if (App.PrintContentInfo.IsPrintVoiceT && bnegative)
            {
                // Overlays the voice-time trace in ClrVoiceT only when printing asks for it and
                // the rows were drawn. It uses the same celllen, so the trace lines up with the
                // curves.
                DrawVoiceT(writerBitmap, objFile, ChnnNum, startDeepIndex, Realdeepcount, ImgWidth, ImgHeigth, celllen);
            }

            return writerBitmap;
        }

        /// <summary>
        /// 创建全白位图
        /// </summary>
        public static WriteableBitmap CreateWriteableBitmap(int ImgWidth, int ImgHeigth, int DPIX = Resolution, int DPIY = Resolution)
        {
            // Rgb24 is three bytes per pixel, like the GDI+ Format24bppRgb used to wrap its
            // BackBuffer. Every method here relies on that match when it shares the buffer stride.
            WriteableBitmap writerBitmap = new WriteableBitmap(ImgWidth , ImgHeigth,
                    DPIX, DPIY, System.Windows.Media.PixelFormats.Rgb24, null);
            // The lock exposes BackBuffer for GDI+ and is released after the dirty rectangle is
            // added.
            writerBitmap.Lock();
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(ImgWidth, ImgHeigth,
                    writerBitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, writerBitmap.BackBuffer))
            {
                // 未明低质量时，会出现绘制不成功的情况 非常诡异
                using (System.Drawing.Graphics backBufferGraphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    // HighSpeed settings are used for the plain fill; the existing comment records
                    // that lower-quality settings sometimes left the drawing empty.
                    backBufferGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                    backBufferGraphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;                    
                    // Every pixel starts white, so callers draw only the black, gray or coloured
                    // parts.
                    backBufferGraphics.Clear(System.Drawing.Color.White);
                    backBufferGraphics.Flush();
                    backBufferGraphics.Dispose();
                }
            }

            // Marks the whole area dirty so WPF shows the cleared pixels after Unlock.
            writerBitmap.AddDirtyRect(new Int32Rect(0, 0, ImgWidth, ImgHeigth));
            writerBitmap.Unlock();

            // 设定显示质量 是关键！
            System.Windows.Media.TextOptions.SetTextRenderingMode(writerBitmap, TextRenderingMode.ClearType);
            System.Windows.Media.TextOptions.SetTextFormattingMode(writerBitmap, TextFormattingMode.Display);
            return writerBitmap;
        }

        /// <summary>
        /// 获得曲线上点坐标集
        /// </summary>
        /// <param name="objFile">文件对象</param>
        /// <param name="_deepIndex">当前是哪一深度</param>
        /// <param name="_deeppixelcount">深度上的像素数</param>
        /// <param name="_pointpixelcount">时间延迟上的像素数</param>
        /// <param name="DelayCount">实际延迟采样数</param>
        public static void GetCurveLine(myAppFile objFile, DataElement _dataEle, int _deepIndex, double _deeppixelcount,
            float _pointpixelcount, int ChnnNum, int DelayCount, ref PointF[] ptlst)
        {
            // Only the first VaildSampleLen samples are searched for the maximum. The loop below
            // still walks every sample in pDatas.
            int nValidLen = objFile.VaildSampleLen;
            // Same width rule as DrawCurvePic: the ideal length if larger than SampleLen, else
            // VaildSampleLen. This keeps the mirrored curves of even channels aligned with the
            // caller's scale.
            int nOvalArea = objFile.IdealSampleLen(App.WaveHandleHelper.AdjustSpeed);
            nOvalArea = nOvalArea > objFile.Machinepara.SampleLen ? nOvalArea : objFile.VaildSampleLen;

            short MaxValue = 0;
            // Leaves ptlst untouched when the maximum can't be found (-1) or is zero, which also
            // avoids dividing by zero below.
            if (ShareElement.GetMaxValue(_dataEle.pDatas, nValidLen, ref MaxValue) == -1 || MaxValue == 0)
            {
                return;
            }

            // 和最大深度像素/最大值 换算比例
            double gainArea = App.DisplaySetting.GainArea; // 处于框门范围 才进行增益
            double gainValue = App.DisplaySetting.GainValue;
            // Total horizontal extent in samples for this trace. Even channels measure from this
            // right-hand end.
            int nOval = nOvalArea + DelayCount;
            // Pixels per unit of amplitude: the row height over the trace maximum, times gainArea.
            // A row height of 10, a maximum of 500 and gainArea 1 give 0.02, so a full-scale
            // sample moves 10 px from the row centre.
            float _valuepixelcount = Convert.ToSingle(_deeppixelcount * 1.0 / MaxValue * gainArea);

            int index = 0;
            // -1 flips every deflection when IsReserveWave is set, turning the curve upside down
            // around its row centre.
            int reserverate = App.DisplaySetting.IsReserveWave ? -1 : 1;
            // Per-depth speed ratio. The name says Interval, but each sample index is multiplied
            // by this ratio to stretch or compress the trace along X.
            float Interval = objFile.getSpeedRadiobyDeep(_dataEle.DeepValue);
            foreach (var item in _dataEle.pDatas)
            {
                // 存在负位置的时候，目前是放弃处理
                if (index + DelayCount < 0)
                {
                    ptlst[index].X = ChnnNum % 2 != 0 ? 0 : nOval;
                    ptlst[index].Y = 0;
                    index++;
                    continue;
                }

                float W = 0;
                // Odd channels run left to right from the delay offset, even channels mirror from
                // nOval. Index 10, ratio 1.2, delay 5 and 0.5 px per sample give X = 8.5 on an odd
                // channel, and (600 - 17) * 0.5 = 291.5 on an even one with nOval 600.
                if (ChnnNum % 2 != 0)
                {
                    W = (index * Interval + DelayCount) * _pointpixelcount;
                }
                else
                {
                    W = (nOval - (index * Interval + DelayCount)) * _pointpixelcount;
                }

                // X is clamped to at least 1 so no point lands on the left border column.
                if (W <= 0)
                {
                    W = 1;
                }

                // The upper clamp compares the pixel value with nOval, a sample count, so it only
                // limits X when nOval pixels is inside the image.
                if (W >= nOval)
                {
                    W = nOval - 1;
                }

                double H = 0;
                // Clipping test. When the below-base deflection times gainArea and gainValue
                // exceeds the whole 2048 scale times gainArea, the point is pinned at a fixed 2048
                // * gainArea * _valuepixelcount from the row centre instead of following the
                // sample. gainValue only enters here.
                if ((_basevalue - item) * gainArea * gainValue > _basevalue * gainArea)
                {
                    if (_basevalue - item > 0)
                    {
                        // Pinned point on one side of the row centre. The sign of (2048 - item)
                        // picks the side, and reserverate can flip it.
                        H = _deepIndex * _deeppixelcount - reserverate * (_basevalue) * gainArea * _valuepixelcount;
                    }
                    else
                    {
                        H = _deepIndex * _deeppixelcount + reserverate * (_basevalue) * gainArea * _valuepixelcount;
                    }
                }
                else
                {
                    // Unclipped point: row centre minus the signed deflection. Row 3 with a 10 px
                    // band has its centre at 30; sample 2148 at 0.02 px per unit and reserverate 1
                    // gives 30 - 2 = 28, slightly above the centre.
                    H = _deepIndex * _deeppixelcount - reserverate * ((item - _basevalue)) * _valuepixelcount;
                }

                // One point per sample, in sample order, so the caller can join ptlst[j] to
                // ptlst[j+1].
                ptlst[index].X = W;
                ptlst[index].Y = Convert.ToSingle(H);
                index++;
            }
        }

        /// <summary>
        /// 绘制孔径轨迹图
        /// </summary>
        /// <param name="startIndex">从第几条数据开始绘制</param>
        /// <param name="deepcount">需要绘制的数据条数</param>
        /// <param name="fstep">步长</param>
        /// <param name="ImgWidth">用于存放孔径轨迹图的图像宽度</param>
        /// <param name="ImgHeigth">用于存放孔径轨迹图的图像高度</param>
        public static WriteableBitmap DrawHoleLinePic(myAppFile objFile, int startIndex, int deepcount, float fstep,
            int ChnnNum, int ImgWidth, float picDrawWidth, int ImgHeigth, int DPIX = Resolution, int DPIY = Resolution)
        {
            // Draws the hole-line radius for each depth as one vertical polyline, optionally
            // filled and labelled. It returns null when there is no file, profile or hole-line
            // data.
            if (objFile == null || !objFile.IsOpenFile)
            {
                return null;
            }

            ProfileDataCollections profileSingle = objFile.GetProfileDataByIndex(ChnnNum);
            if (profileSingle == null)
            {
                return null;
            }
            List<HoleLineData> holelinelst = profileSingle.HoleLineLst;
            if (holelinelst == null || holelinelst.Count == 0)
            {
                return null;
            }

            // The bitmap starts white; the border, grid, trace and fill are drawn over it in that
            // order.
            WriteableBitmap writerBitmap = CreateWriteableBitmap(ImgWidth, ImgHeigth, DPIX, DPIY);
            // Depth span covered by the window. With 101 rows at fstep 0.1 it is 10, and fRatio on
            // a 500 px image becomes 50 px per depth unit. A single row gives a zero span, and
            // fRatio falls back to 1.
            float realvalue = (deepcount - 1) * fstep;
            float fRatio = MyMath.Equal(realvalue, 0) ? 1 : ImgHeigth * 1.0f / realvalue;

            // Radius units per pixel. MaxRadiu 600 across 300 px gives 2. When MaxRadiu is below
            // the width, such as 200, or is zero, the ratio is forced to 1, so the trace is never
            // stretched past one unit per pixel.
            double ratio = App.DisplaySetting.MaxRadiu * 1.0 / picDrawWidth;
            if (1.0 / ratio > 1 || App.DisplaySetting.MaxRadiu == 0)
            {
                ratio = 1;
            }
            writerBitmap.Lock();
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(ImgWidth, ImgHeigth,
                    writerBitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, writerBitmap.BackBuffer))
            {
                using (System.Drawing.Graphics backBufferGraphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    // 未明低质量时，会出现绘制不成功的情况 非常诡异
                    backBufferGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                    backBufferGraphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;

                    backBufferGraphics.Clear(System.Drawing.Color.White);
                    // The border width is ImgWidth-1 so its right side stays on the last pixel
                    // column.
                    backBufferGraphics.DrawRectangle(System.Drawing.Pens.Black, new System.Drawing.Rectangle(0, 0, ImgWidth - 1, ImgHeigth));
                    // 绘制标尺刻度线
                    if (App.PrintContentInfo.IsPrintGridLine)
                    {
                        // The grid is scaled by this channel's own maximum radius from the file,
                        // not by MaxRadiu.
                        int maxvalue = objFile.GetMaxRadiusByProfileNum(ChnnNum);
                        DrawGridLine2(backBufferGraphics, ChnnNum, fstep, deepcount, ImgWidth, ImgWidth, ImgHeigth, maxvalue);
                    }

                    // One point per requested row, so DrawLines always gets deepcount points even
                    // when rows are invalid or missing.
                    int linecnt = deepcount;
                    System.Drawing.PointF[] ptlst = new System.Drawing.PointF[linecnt];
                    int realindex = 0;
                    for (int i = startIndex; i < startIndex + deepcount; i++)
                    {
                        if (i >= holelinelst.Count)
                            break;

                        // 保证绘制的时候，点数一定正确
                        if (realindex < linecnt && holelinelst[i].IsVaild)
                        {
                            float mvalue = holelinelst[i].HoleLineM;
                            // Smoothing averages the valid radii among i-1, i and i+1, stopping at
                            // the end of the list. Radii 10, invalid and 16 give 13. The i > 0
                            // test keeps j from reaching -1.
                            if (App.WaveHandleHelper.IsSmooth && i > 0)
                            {
                                mvalue = 0;
                                int validcnt = 0;
                                for (int j = i - 1; j <= i + 1 && j < holelinelst.Count; j++)
                                {
                                    if (holelinelst[j].IsVaild)
                                    {
                                        mvalue += holelinelst[j].HoleLineM;
                                        validcnt++;
                                    }
                                }

                                if (validcnt > 0)
                                {
                                    mvalue /= validcnt;
                                }
                                else
                                {
                                    mvalue = holelinelst[i].HoleLineM;
                                }
                            }

                            // The radius is clamped to [0, MaxRadiu] before scaling, so the trace
                            // can't leave the drawing width when the ratio rule above applies.
                            if (mvalue < 0)
                            {
                                mvalue = 0;
                            }
                            else if (mvalue > App.DisplaySetting.MaxRadiu)
                            {
                                mvalue = App.DisplaySetting.MaxRadiu;
                            }
                            // Radius turned into pixels with the ratio above.
                            ptlst[realindex].X = Convert.ToSingle(mvalue / ratio);
                            // Y comes from the element's Num relative to the window start, so gaps
                            // in numbering leave vertical gaps. Num 150, start 100, fstep 0.1 and
                            // fRatio 50 give y 250.
                            ptlst[realindex].Y = Convert.ToSingle((holelinelst[i].Num - startIndex) * fstep * fRatio);
                            // Even channels measure the radius from the right edge inwards.
                            if (ChnnNum % 2 == 0)
                            {
                                ptlst[realindex].X = ImgWidth - ptlst[realindex].X;
                            }
                            realindex++;
                        }
                    }
                    //填补差异数
                    while (realindex > 0 && realindex < linecnt)
                    {
                        ptlst[realindex].X = ptlst[realindex - 1].X;
                        ptlst[realindex].Y = ptlst[realindex - 1].Y;
                        realindex++;
                    }

                    backBufferGraphics.DrawLines(System.Drawing.Pens.Black, ptlst);

                    // Fill polygon: the trace, then two points on the side away from the radius
                    // origin (x ImgWidth-1 for odd channels, x 1 for even), then back to the first
                    // point. FillClosedCurve draws a cardinal spline through these points, so the
                    // edges curve slightly instead of following straight segments.
                    if (App.PrintContentInfo.IsInsideFill)
                    {
                        PointF[] points = new PointF[linecnt + 3];
                        for (int i = 0; i < linecnt; i++)
                        {
                            points[i] = new PointF(ptlst[i].X, ptlst[i].Y);
                        }
                        points[linecnt] = new PointF(ChnnNum % 2 != 0 ? ImgWidth - 1 : 1, ptlst[linecnt - 1].Y);
                        points[linecnt + 1] = new PointF(ChnnNum % 2 != 0 ? ImgWidth - 1 : 1, ptlst[0].Y);
                        points[linecnt + 2] = new PointF(ptlst[0].X, ptlst[0].Y);
                        backBufferGraphics.FillClosedCurve(System.Drawing.Brushes.Black, points);
                        points = null;
                    }

                    // 绘制孔壁轨迹图
                    if (App.PrintContentInfo.IsCurveBottom)
                    {
                        // Label with the depth of the last row in the window, two decimals.
                        // Math.Min keeps the index inside the list when the window runs past its
                        // end. It is drawn at the last trace point.
                        string strrealvalue = holelinelst[Math.Min(startIndex + linecnt, holelinelst.Count) - 1].DeepValue.ToString("0.00");
                        // The existing note says SimSun at 9 points improves how the label looks.
                        System.Drawing.Font font = new System.Drawing.Font("SimSun", 9); // SimSun 改善 指定字体在绘制时的显示效果
                        backBufferGraphics.DrawString(strrealvalue, font, System.Drawing.Brushes.Black, ptlst[linecnt - 1]);
                        font.Dispose();
                    }
                    ptlst = null;
                    backBufferGraphics.Flush();
                    backBufferGraphics.Dispose();
                }
            }

            writerBitmap.AddDirtyRect(new Int32Rect(0, 0, ImgWidth, ImgHeigth));
            writerBitmap.Unlock();

            return writerBitmap;
        }

        /// <summary>
        /// 获取绘制曲线对应的实际宽度
        /// </summary>
        /// <returns></returns>
        public static float GetRealWidth(int nGraphType, int _rulerW, double totalvalue)
        {
            // Default of 20 grid cells. The measured string is set here but not read again in this
            // method.
            int nRuleStep = 20;
            double temp = totalvalue / nRuleStep * 3;
            string minvalue = temp.ToString("0");
            // With a fixed grid width, the cell count is the total divided by FixGridWidth,
            // rounded. A total of 600 with width 50 gives 12 cells.
            if (App.PrintContentInfo.IsFixGridWidth)
            {
                //固定格子宽度，计算格子总数,总数调整需调整标注值
                nRuleStep = (int)(totalvalue / App.PrintContentInfo.FixGridWidth + 0.5);
                int temp2 = (int)(App.PrintContentInfo.FixGridWidth);
                minvalue = totalvalue.ToString("0");
            }

            // Cell width in whole pixels: floored for Style4, rounded up for other graph types.
            // The returned width is cells times cell width, so it can differ from _rulerW. With
            // 310 px and 20 cells, Style4 gives 300 and the others give 320.
            int grideW = (int)(_rulerW * 1.0f / nRuleStep);
            if (nGraphType != (int)GraphType.Style4) {
                grideW = (int)Math.Ceiling(_rulerW * 1.0f / nRuleStep);
            }
            
            float realW = nRuleStep * grideW;
            return realW;
        }

        /// <summary>
        /// 绘制浅灰色格线
        /// </summary>
        /// <param name="backBufferGraphics"></param>
        private static void DrawGridLine(System.Drawing.Graphics backBufferGraphics, double dstep, int Realdeepcount, int ImgWidth, int ImgHeight, double maxValueH, bool isDouble = false,int gridcount_H = 4)
        {
            // Dashed gray pen shared by the vertical and horizontal grid lines. It is disposed at
            // the end.
            System.Drawing.Pen gridPen = new System.Drawing.Pen(System.Drawing.Color.Gray, 1);
            gridPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            // With isDouble the width splits into two halves, each with its own set of vertical
            // lines. hl is the width of one half.
            int wl = isDouble ? 2 : 1;
            double hl = ImgWidth * 1.0 / wl;

            // By default each half gets gridcount_H cells, 4, drawn as 3 inner lines. The half's
            // borders are not redrawn.
            float vstep = (float)((hl / gridcount_H));
            // With a fixed grid width, the line spacing is the pixel length of FixGridWidth. A 200
            // px half, maxValueH 600 and width 100 give 6 cells about 33.3 px apart.
            if (App.PrintContentInfo.IsFixGridWidth)
            {
                gridcount_H = (int)(maxValueH / App.PrintContentInfo.FixGridWidth);
                vstep = (float)(hl /maxValueH * App.PrintContentInfo.FixGridWidth);
            }

            double xpos = 0;
            double vvpos = 0;
            // Gird Line-X
            for (int n = 0; n < wl; n++)
            {
                xpos = n * hl;
                for (int i = 1; i < gridcount_H; i++)
                {
                    // In double mode the left half counts lines from the centre outwards to the
                    // left, and the right half from the centre outwards to the right, so both
                    // halves start at the shared zero line.
                    vvpos = isDouble && n == 0 ? xpos + hl - i * vstep : xpos + i * vstep;
                    backBufferGraphics.DrawLine(gridPen, new PointF((float)vvpos, 1), new PointF((float)vvpos, ImgHeight - 1));
                }
            }
            
            // About ten horizontal rows: depth rows are grouped by a tenth of the count, rounded,
            // at least 1. 200 rows give groups of 20 and a line count of 10. 4 rows give a group
            // of 1 and 4 lines.
            int pic_sum_loops = (int)(Realdeepcount * 100 * 1.0 / 1000 + 0.5);
            if (pic_sum_loops == 0)
                pic_sum_loops = 1;

            // Gird Line-Y
            int hLineCount = (int)(Realdeepcount * 1.0 / pic_sum_loops + 0.5);
            float dValue = ImgHeight * 1.0f / hLineCount;
            // Fixed grid height: the line count is the depth span over FixGridHeight, rounded up
            // with MyMath.Equal as the tolerance. Spacing is FixGridHeight in whole pixels. A span
            // of 9.9 with height 2 gives 5 lines, and a 495 px image gives 100 px spacing.
            if (App.PrintContentInfo.IsFixGridHeight)
            {
                float realvalueTmp = (float)((Realdeepcount - 1) * dstep);

                hLineCount = (int)(realvalueTmp / App.PrintContentInfo.FixGridHeight);
                if (!MyMath.Equal(realvalueTmp, (float)(hLineCount * App.PrintContentInfo.FixGridHeight)))
                {
                    hLineCount++;
                }

                float fRatio = MyMath.Equal(realvalueTmp, 0) ? 1 : ImgHeight * 1.0f / realvalueTmp;
                dValue = (int)(App.PrintContentInfo.FixGridHeight * fRatio + 0.5f);
            }

            for (int i = 1; i <= hLineCount; i++)
            {
                // Lines past the image height are skipped rather than ending the loop.
                if (MyMath.GreaterThan(i * dValue, ImgHeight))
                {
                    continue;
                }
                backBufferGraphics.DrawLine(gridPen, new PointF(0, i * dValue), new PointF(ImgWidth, i * dValue));
            }
            gridPen.Dispose();
            gridPen = null;
        }

        /// <summary>
        /// 绘制灰格线
        /// </summary>
        /// <param name="backBufferGraphics"></param>
        private static void DrawGridLine2(System.Drawing.Graphics backBufferGraphics, int chnnNum, double dstep, int Realdeepcount, int picW, int ImgWidth, int ImgHeight, int maxValueH, int gridcount_H = 4)
        {
            // Same dashed gray pen as DrawGridLine. This version lays out vertical lines from the
            // channel's zero side instead of in halves.
            System.Drawing.Pen gridPen = new System.Drawing.Pen(System.Drawing.Color.Gray, 1);
            gridPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;

            // The horizontal line count follows the same rule as DrawGridLine, about ten rows. The
            // spacing here is rounded to whole pixels even without a fixed height.
            int pic_sum_loops = (int)(Realdeepcount * 100 * 1.0 / 1000 + 0.5);
            if (pic_sum_loops == 0)
                pic_sum_loops = 1;

            // Gird Line-X
            int hLineCount = (int)(Realdeepcount * 1.0 / pic_sum_loops + 0.5);
            int dValue = (int)(ImgHeight * 1.0f / hLineCount + 0.5f);
            // Fixed grid height: the line count is rounded up with tolerance, and the spacing is
            // FixGridHeight converted to rounded pixels.
            if (App.PrintContentInfo.IsFixGridHeight)
            {
                float realvalueTmp = (float)((Realdeepcount - 1) * dstep);

                hLineCount = (int)(realvalueTmp / App.PrintContentInfo.FixGridHeight);
                if (!MyMath.Equal(realvalueTmp, (float)(hLineCount * App.PrintContentInfo.FixGridHeight)))
                {
                    hLineCount++;
                }

                float fRatio = MyMath.Equal(realvalueTmp, 0) ? 1 : ImgHeight * 1.0f / realvalueTmp;
                dValue = (int)(App.PrintContentInfo.FixGridHeight * fRatio + 0.5f);
            }

            for (int i = 1; i <= hLineCount; i++)
            {
                // Line y as a float from the integer spacing, so every line lands on a whole pixel
                // row.
                float tmpValue = i * dValue;
                if (MyMath.GreaterThan(tmpValue, ImgHeight))
                {
                    continue;
                }
                backBufferGraphics.DrawLine(gridPen, new PointF(0, tmpValue), new PointF(ImgWidth, tmpValue));
            }

            // Gird Line-Y
            int vLineCount = 1;
            int startline = 0;
            int cmvalue = 1;

            // The zero side is the left edge for odd channels and the right edge for even
            // channels, matching the direction used for the traces.
            startline = chnnNum % 2 != 0 ? 0 : ImgWidth; // 从左=>右 或 从右=>左
            
            // Despite its name, vLineCount is the pixel spacing between vertical lines. Without a
            // fixed width it is a quarter of the width, so the four lines include one on the far
            // edge.
            if (!App.PrintContentInfo.IsFixGridWidth)
            {
                vLineCount = (int)(ImgWidth * 1.0 / gridcount_H + 0.5);
            }
            else
            {
                gridcount_H = (int)(maxValueH * 1.0 / App.PrintContentInfo.FixGridWidth);
                if (!MyMath.Equal((float)(gridcount_H * App.PrintContentInfo.FixGridWidth), (float)maxValueH))
                    gridcount_H++;

                vLineCount = (int)(ImgWidth * 1.0 / maxValueH * App.PrintContentInfo.FixGridWidth + 0.5);
            }
            for (int i = 1; i <= gridcount_H; i++)
            {
                // Even channels step left from the right edge, odd channels step right from the
                // left. Stepping stops as soon as a line would leave the image.
                cmvalue = (chnnNum % 2 == 0) ? startline - i * vLineCount : startline + i * vLineCount;
                if (cmvalue < 0 || cmvalue > ImgWidth)
                    break;
                backBufferGraphics.DrawLine(gridPen, new System.Drawing.Point(cmvalue, 0), new System.Drawing.Point(cmvalue, ImgHeight));
            }
            gridPen.Dispose();
            gridPen = null;
        }

        /// <summary>
        /// 绘制白波图使用的填充块
        /// </summary>
        public static WriteableBitmap DrawFillPic(int ImgWidth, int ImgHeigth, bool bIseLeft, 
            int DPIX = Resolution, int DPIY = Resolution)
        {
            // The null check always creates a new white bitmap, at Resolution rather than at the
            // DPI arguments.
            WriteableBitmap bitmap = null;
            if (null == bitmap) {
                bitmap = CreateWriteableBitmap(ImgWidth, ImgHeigth, Resolution, Resolution);
            }

            bitmap.Lock();
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(ImgWidth, ImgHeigth,
                           bitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, bitmap.BackBuffer))
            {
                // 未明低质量时，会出现绘制不成功的情况 非常诡异
                using (System.Drawing.Graphics backBufferGraphics = System.Drawing.Graphics.FromImage(bmp))
                {
                    backBufferGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                    backBufferGraphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
                    //右边线
                    if (bIseLeft)
                    {
                        backBufferGraphics.DrawLine(System.Drawing.Pens.Black, new System.Drawing.Point(ImgWidth - 1, 0), new System.Drawing.Point(ImgWidth - 1, ImgHeigth));
                    }
                    else
                    {
                        backBufferGraphics.DrawLine(System.Drawing.Pens.Black, new System.Drawing.Point(0, 0), new System.Drawing.Point(0, ImgHeigth));
                    }
                }
            }

            bitmap.AddDirtyRect(new Int32Rect(0, 0, ImgWidth, ImgHeigth));
            bitmap.Unlock();
            return bitmap;
        }

        /// <summary>
        /// 绘制灰度图或彩色波图
        /// </summary>
        public static WriteableBitmap DrawGrayPic(myAppFile objFile,
             float fstep, int ChnnNum, int startDeepIndex, int Realdeepcount, int picW, 
            int ImgWidth, int ImgHeigth, int DPIX = Resolution, int DPIY = Resolution, bool isColor = false)
        {
            // Builds the gray or colour wave image, then overlays the voice trace, border and
            // grid. Returns null only for a missing file or profile. An empty range gives a plain
            // white bitmap instead.
            if (objFile == null || !objFile.IsOpenFile)
            {
                return null;
            }
            ProfileDataCollections profilesingle = objFile.GetProfileDataByIndex(ChnnNum);
            if (profilesingle == null || profilesingle.DataElementLst == null || profilesingle.DataElementLst.Count == 0)
            {
                return null;
            }

            // This maximum delay is passed to DrawGray as its DelayCount and to DrawVoiceT, so
            // both size the horizontal axis the same way.
            int celllen = objFile.GetMaxDelayTimeLength(ChnnNum);

            //有DEEPDATA时才进行绘制
            List<DataElement> dataElelst = profilesingle.DataElementLst;
            int numvaild = CalcVaildNumber(dataElelst, startDeepIndex);
            WriteableBitmap writerBitmap = null;

            // Same range test as DrawCurvePic: the window must reach the first valid row, or no
            // valid row was found.
            if ((startDeepIndex < numvaild) && startDeepIndex + Realdeepcount > numvaild || (startDeepIndex >= numvaild))
            {
                // DrawGray repeats the checks and renders the rows. Its null result is replaced by
                // a white bitmap so callers always get an image in this branch.
                writerBitmap = DrawGray(objFile, ChnnNum, startDeepIndex, Realdeepcount, profilesingle.GrayStartT, ImgWidth, ImgHeigth, celllen, isColor);

                if (writerBitmap == null)
                {
                    return CreateWriteableBitmap(ImgWidth, ImgHeigth, Resolution, Resolution);
                }

                //绘制声时轨迹于波形图
                if (App.PrintContentInfo.IsPrintVoiceT)
                {
                    DrawVoiceT(writerBitmap, objFile, ChnnNum, startDeepIndex, Realdeepcount,
                        writerBitmap.PixelWidth, writerBitmap.PixelHeight, celllen);
                }

                // 加网格线
                writerBitmap.Lock();
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(ImgWidth, ImgHeigth,
                               writerBitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, writerBitmap.BackBuffer))
                {
                    using (System.Drawing.Graphics backBufferGraphics = System.Drawing.Graphics.FromImage(bitmap))
                    {
                        // 边框边框
                        backBufferGraphics.DrawRectangle(System.Drawing.Pens.Black, new System.Drawing.Rectangle(0, 0, ImgWidth - 1, ImgHeigth));
                        //绘制标尺刻度线
                        if (App.PrintContentInfo.IsPrintGridLine)
                        {
                            // As in DrawHoleLinePic, the vertical grid uses this channel's maximum
                            // radius from the file.
                            DrawGridLine2(backBufferGraphics, ChnnNum, fstep, Realdeepcount, picW, ImgWidth, ImgHeigth, objFile.GetMaxRadiusByProfileNum(ChnnNum));
                        }
                    }
                }

                writerBitmap.AddDirtyRect(new Int32Rect(0, 0, ImgWidth, ImgHeigth));
                writerBitmap.Unlock();
            }
            else
            {
                writerBitmap = CreateWriteableBitmap(ImgWidth, ImgHeigth, Resolution, Resolution);
            }

            return writerBitmap;
        }

        /// <summary>
        /// 根据指定条数的DeepData生成图片
        /// </summary>
        public static WriteableBitmap DrawGray(myAppFile objFile, int ChnnNum, int startDeepIndex, int Realdeepcount, 
            double graystartt, int ImgWidth, int ImgHeigth, int DelayCount, bool _isColor, int DPIX = Resolution, int DPIY = Resolution)
        { 
            // Fills a byte buffer with one row per depth and one colour per sample, then scales it
            // to the image size. Returns null for a missing file or profile, an empty list, or a
            // window that fails the range test.
            if (objFile == null || !objFile.IsOpenFile)
            {
                return null;
            }
            ProfileDataCollections profilesingle = objFile.GetProfileDataByIndex(ChnnNum);
            if (profilesingle == null)
            {
                return null;
            }
            List<DataElement> dataElelst = profilesingle.DataElementLst;
            if(dataElelst == null || dataElelst.Count == 0)
            {
                return null;
            }

            int numvaild = CalcVaildNumber(dataElelst, startDeepIndex);
            bool bnegative = false;
            if ((startDeepIndex >= numvaild) || (startDeepIndex < numvaild) && startDeepIndex + Realdeepcount > numvaild)
            {
                bnegative = true;
            }
            if(!bnegative)
            {
                return null;
            }

            // Used only as the bound when stretched samples are widened, below.
            int nVaildSampleLen = objFile.VaildSampleLen;
            int nOvalArea = objFile.IdealSampleLen(App.WaveHandleHelper.AdjustSpeed);
            nOvalArea = nOvalArea > objFile.Machinepara.SampleLen ? nOvalArea : objFile.VaildSampleLen;
            float Interval = objFile.Machinepara.Interval;
            // Bytes per buffer row: three per sample column. 500 columns of width plus a
            // 100-sample delay give 600 columns and 1800 bytes.
            int oval = (nOvalArea + DelayCount) * 3;               // 与一个采样点对应的总点数（彩色图，使用三个字节）
            int row = Realdeepcount;                        // 行数对应深度
            // One buffer row per requested depth row. 200 rows of 1800 bytes take 360000 bytes.
            int tlen = row * oval;                                 // 深度对应的缓存区，使用一位数组记录
            byte[] bits = new byte[tlen];                          // 定义长度
            // Color ===> 分布在3个字节内
            int nStart = 1;
            ColorMap pix = new ColorMap(RangeCount, 128, App.DisplaySetting.EndGray, App.DisplaySetting.StartGray);
            int[,] lst;
            // Colour is used when DeepWaveMode is 3 or the caller asks for it.
            bool bcolor = App.DisplaySetting.DeepWaveMode == 3 | _isColor;
            // The Jet table is chosen only when the image is small next to the data: under 5 px
            // per row and under 5 px per sample column. Otherwise Gray is used even for colour,
            // and the sharpening step further down covers the reverse condition.
            if (bcolor && (ImgHeigth * 1.0 / row) < 5 && (ImgWidth * 1.0 / oval) < 5.0 / 3)
            {
                lst = pix.Jet();
            }
            else
            {
                lst = pix.Gray();
            }
            // The background colour is row 0 of the table, columns 1 to 3. Column 0 is never read
            // here.
            byte[] clrLst = new byte[3];
            for (int i = 0; i < 3; i++)
            {
                clrLst[i] = (byte)(lst[0, i + 1]);
            }

            // Paints every column of every row with the background, so rows with no data keep that
            // colour.
            SetBlackGround(bits, nOvalArea + DelayCount, row, clrLst, 3, 3);
            clrLst = null;

            // Row count of the table, used to clamp colour indexes so lookups stay in range.
            int lstlen = lst.GetLength(0);
            // Clarity multiplier: GrayClarity 0 gives 1 and 1 gives 2. It raises every level
            // before the table lookup.
            int coloxrate = App.PrintContentInfo.GrayClarity + 1;//1-图形清晰度越高，但对越低端显示器颜色会失真或者失色
            int index = 0;
            float colorrate = 1;
            for (int i = startDeepIndex; i < dataElelst.Count; i++)
            {
                if(i >= startDeepIndex + Realdeepcount)
                {
                    break;
                }
                DataElement dataele = dataElelst[i];
                if (dataele.pDatas != null && dataele.IsVaild)
                {
                    // As in DrawCurvePic, the row comes from the element's Number, and elements
                    // outside 0 to row-1 are ignored.
                    index = dataele.Number - startDeepIndex;
                    if (index < row && index >= 0)
                    {
                        float ival = objFile.Machinepara.Interval;
                        nStart = 1;
                        // With clarity enhancement on, samples up to nStart are dimmed and later
                        // ones boosted. nStart is the gain time after the delay, in samples. Gain
                        // time 120, delay 20 and interval 0.5 give 200.
                        if (App.WaveHandleHelper.IsEnableManigy && dataele.GainVoiceTime > dataele.DelayTime) // 灰度清晰化
                        {
                            nStart = (int)((dataele.GainVoiceTime - dataele.DelayTime) / ival + 0.5);
                        }

                        int linelen = Buffer.ByteLength(dataele.pDatas) / 2;
                        // A row with a zero maximum is skipped and keeps the background, which
                        // also avoids dividing by zero in the level formula.
                        short MaxValue = ShareElement.GetMaxValue(dataele.pDatas, linelen, 0, true);                        
                        if(MaxValue == 0)
                        {
                            continue;
                        }

                        // Sample index where GrayStartT falls for this trace. Earlier samples
                        // always get table entry 1. Start 50, delay 20 and interval 0.5 give 60.
                        int temp = (int)((graystartt - dataele.DelayTime) / objFile.Machinepara.Interval + 0.5); // ==》低灵敏度下 不会从底部开始
                        // Speed ratio for this depth. Sample j lands at column j * ratio, so
                        // ratios above 1 spread the samples apart.
                        colorrate = objFile.getSpeedRadiobyDeep(dataele.DeepValue);
                        int waveCount = (int)(dataele.DelayTime / ival);
                        for (int j = 0; j < linelen; j++)
                        {
                            // Column of sample j after stretch and delay. Columns outside the
                            // buffer width are dropped.
                            int ptindex = (int)(j * colorrate) + waveCount; // 当前点的位置
                            if (ptindex < 0 || ptindex >= nOvalArea + DelayCount)
                            {
                                continue;
                            }

                            // The column becomes a byte offset. Even channels mirror it, so column
                            // 0 lands in the last pixel, offset oval - 3.
                            ptindex *= 3;
                            if (ChnnNum % 2 == 0)
                            {
                                ptindex = oval - ptindex - 3;
                            }

                            if (ptindex < 0)
                                ptindex = 0;

                            if (ptindex >= oval)
                                ptindex = oval - 3;

                            // Level is the distance from the 2048 zero line. Enhancement triples
                            // it after nStart and divides it by three, rounded, before nStart.
                            int clrlevel = dataele.pDatas[j];
                            if (App.WaveHandleHelper.IsEnableManigy)
                            {
                                if (j > nStart)
                                {
                                    clrlevel = System.Math.Abs(clrlevel - _basevalue) * 3;
                                }
                                else
                                {
                                    clrlevel = (int)(System.Math.Abs(clrlevel - _basevalue) * 1.0 / 3 + 0.5);
                                }
                            }
                            else
                            {
                                clrlevel = System.Math.Abs(clrlevel - _basevalue);
                            }

                            int mindex = 1;
                            if(j >= temp)
                            {
                                // Table index = ceil(15 * level * clarity / max), clamped to the
                                // table. Level 300, clarity 2 and max 600 give 15.
                                mindex = (int)Math.Ceiling(15f * clrlevel * coloxrate / MaxValue);
                                if(mindex < 0)
                                {
                                    mindex = 0;
                                }
                                if(mindex >= lstlen)
                                   mindex = lstlen - 1;
                            }

                            int row_index = index;
                            int pos = row_index * oval + ptindex;
                            // Stops the row once a write would pass the buffer end, which can
                            // happen for the last row.
                            if (pos + 2 >= tlen) // 安装线偏移 导致绘制不完整
                                break;

                            // Table columns 1 to 3 are copied into the pixel's three bytes in that
                            // order.
                            byte nValue1 = (byte)(lst[mindex, 1]);  // B
                            byte nValue2 = (byte)(lst[mindex, 2]);  // G
                            byte nValue3 = (byte)(lst[mindex, 3]);  // R

                            bits.SetValue(nValue1, pos);  //1. B
                            bits.SetValue(nValue2, pos + 1);   //2. G
                            bits.SetValue(nValue3, pos + 2);   //3. R

                            //为了让绘制清晰的条纹，将每个采样点绘制为sampinCell
                            if(colorrate > 1)
                            {
                                for (int k = 0; k < (int)colorrate; k++)
                                {
                                    ptindex = (int)(j * colorrate) + k + waveCount;
                                    // This widening loop is bounded by VaildSampleLen plus the
                                    // offset, not by the buffer width used above. The byte-offset
                                    // clamps keep writes inside a row.
                                    if (ptindex < 0 || ptindex >= nVaildSampleLen + waveCount)
                                    {
                                        continue;
                                    }
                                    
                                    ptindex *= 3;
                                    if (ChnnNum % 2 == 0)
                                    {
                                        ptindex = oval - ptindex - 3;
                                    }

                                    if (ptindex < 0)
                                        ptindex = 0;

                                    if (ptindex >= oval)
                                        ptindex = oval - 3;

                                    pos = row_index * oval + ptindex;
                                    if (pos + 2 >= tlen) // 安装线偏移 导致绘制不完整
                                        break;

                                    bits.SetValue(nValue1, pos);  //1. B
                                    bits.SetValue(nValue2, pos + 1);   //2. G
                                    bits.SetValue(nValue3, pos + 2);   //3. R
                                }
                            }
                        }
                    }
                }
            }
            // 加载 生成的 图像
            WriteableBitmap writerBitmap = CreateWriteableBitmap(ImgWidth, ImgHeigth, DPIX, DPIY);
            writerBitmap.Lock();
            // When the buffer already matches the image size, it is copied as is with a stride of
            // oval bytes.
            if ((oval / 3) == ImgWidth && row == ImgHeigth)
            {
                writerBitmap.WritePixels(new Int32Rect(0, 0, oval / 3, row), bits, oval, 0);
            }
            else {
                byte[] newbits = null;
                // Otherwise a bicubic filter resamples the buffer to ImgWidth by ImgHeigth, with
                // separate colour and gray paths. newbits is assumed to be tightly packed at three
                // bytes per pixel.
                BicubicInterpolationFilter filter = new BicubicInterpolationFilter();
                filter.setDestWidth(ImgWidth);
                filter.setDestHeight(ImgHeigth);
                filter.setType(4);

                if (bcolor)
                {
                    filter.filter(bits, nOvalArea + DelayCount, row, ref newbits);
                }
                else
                {
                    filter.filter_gray(bits, nOvalArea + DelayCount, row, ref newbits);
                }
                filter = null;

                // Sharpening runs on the resampled image only when it was enlarged past the
                // thresholds that select the Gray table, so enlarged images are sharpened with the
                // settings passed to SetColorPara.
                if ((ImgHeigth * 1.0 / row) >= 5 || (ImgWidth * 1.0 / oval) >= 5.0 / 3)
                {
                    DigitalInterpolation dg = new DigitalInterpolation();
                    dg.SetColorPara(bcolor, RangeCount, App.DisplaySetting.EndGray, App.DisplaySetting.StartGray);
                    dg.Sharpe(ref newbits, ImgWidth, ImgHeigth, 2);
                }

                // Writes the resampled pixels with a stride of ImgWidth * 3, matching the packed
                // output.
                writerBitmap.WritePixels(new Int32Rect(0, 0, ImgWidth, ImgHeigth), newbits, ImgWidth * 3, 0);
                newbits = null;
            }
            writerBitmap.Unlock();

            bits = null;
            lst = null;
            return writerBitmap;
        }


        /// <summary>
        /// 设定背景色
        /// </summary>
        /// <param name="bits">数组</param>
        /// <param name="width">总宽度，包括修饰位置也使用此函数</param>
        /// <param name="height"></param>
        /// <param name="colors">底色长度一定是3个字节</param>
        /// <param name="colorlen">底色长度</param>
        static void SetBlackGround(byte[] bits, int width, int height, byte[] colors, int colorlen, int biBitCount = 3)
        {
            // A null buffer or colour array leaves the buffer unchanged.
            if (bits == null || colors == null)
            {
                return;
            }

            int bitsIndex = 0;
            // Bytes per row. With biBitCount 3 the rows are contiguous, so row i of a 600-pixel
            // image starts at 1800 * i.
            int widthDulti = width * biBitCount;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    bitsIndex = widthDulti * i + j * biBitCount;
                    // Every pixel gets exactly the first three bytes of colors, whatever colorlen
                    // and biBitCount are.
                    Array.Copy(colors, 0, bits, bitsIndex, 3);
                }
            }
        }

        // 绘制声时轨迹于绘图区域
        public static void DrawVoiceT(WriteableBitmap writerBitmap, myAppFile objFile, int ChnnNum,
            int startDeepIndex, int Realdeepcount, int ImgWidth, int ImgHeigth, int DelayCount, int posbyzero = 0, int arrcount = 0)
        {
            // Overlays the voice-time trace from the hole-line data onto an existing bitmap.
            // Returns without drawing when the file, profile or hole lines are missing.
            if (objFile == null || !objFile.IsOpenFile)
            {
                return;
            }
            ProfileDataCollections profile = objFile.GetProfileDataByIndex(ChnnNum);
            if(profile == null)
            {
                return;
            }

            List<HoleLineData> holelinelst = profile.HoleLineLst;
            if (holelinelst == null || holelinelst.Count == 0)
            {
                return;
            }

            // Same width rule and maximum delay as DrawCurvePic, so the trace lines up with the
            // curves and gray image drawn with those values.
            int nVaildSampleLen = objFile.IdealSampleLen(App.WaveHandleHelper.AdjustSpeed);
            nVaildSampleLen = nVaildSampleLen > objFile.Machinepara.SampleLen ? nVaildSampleLen : objFile.VaildSampleLen;
            int celllen = objFile.GetMaxDelayTimeLength(ChnnNum);

            // Samples per pixel, the inverse of DrawCurvePic's ratio. 600 samples on 300 px give
            // 2.
            double dXRatio = (nVaildSampleLen + celllen) * 1.0 / ImgWidth;
            // Depth rows per pixel. 200 rows on 400 px give 0.5, so each row moves the trace 2 px.
            double dYRatio = Realdeepcount * 1.0 / ImgHeigth;

            // 有几条深度连在一起
            int continuecount = 0;
            for (int i = startDeepIndex; i < (Realdeepcount + startDeepIndex); i++)
            {
                if (i >= holelinelst.Count)
                    break;

                if (holelinelst[i].IsVaild)
                {
                    continuecount++;
                }
            }
            if (continuecount < 2)
                return;

            writerBitmap.Lock();

            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(ImgWidth, ImgHeigth,
                    writerBitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, writerBitmap.BackBuffer))
            {
                using (System.Drawing.Graphics backBufferGraphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    // 未明低质量时，会出现绘制不成功的情况 非常诡异
                    backBufferGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                    backBufferGraphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
                        
                    // Sized to the valid count, so the second pass fills every slot and no padding
                    // is needed.
                    PointF[] tracelst = new PointF[continuecount];
                    // 从DeepData获得数据进行绘制
                    float ratio = 1;
                    System.Drawing.Pen localpen;
                    int num = startDeepIndex;
                    int index = 0;
                    for (; num < startDeepIndex + Realdeepcount; num++)
                    {
                        if (num >= holelinelst.Count)
                            break;
                        if (index >= continuecount)
                            break;

                        if (holelinelst[num].IsVaild)
                        {
                            ratio = objFile.getSpeedRadiobyDeep(holelinelst[num].DeepValue);
                            
                            // X is the voice time times the depth speed ratio, plus the maximum
                            // delay, over samples per pixel. Time 200, ratio 1, delay 100 and 2
                            // samples per pixel give 150 px.
                            float value = Convert.ToSingle(((holelinelst[num].HolelineT * ratio) + celllen) / dXRatio);
                            // Even channels mirror from the right edge, then X is clamped to [1,
                            // ImgWidth-1] so the trace stays inside the border.
                            if (ChnnNum % 2 == 0)
                            {
                                value = ImgWidth - value;
                            }

                            if (value <= 0)
                                value = 1;

                            if (value >= ImgWidth)
                                value = ImgWidth - 1;

                            // Y comes from the element's Num relative to the window start, divided
                            // by rows per pixel.
                            float deep = Convert.ToSingle((holelinelst[num].Num - startDeepIndex) / dYRatio);

                            tracelst[index].X = value;
                            tracelst[index].Y = deep;
                            index++;
                        }
                    }
                    // Colour comes from DisplaySetting and line width from PrintContentInfo.
                    System.Drawing.SolidBrush localbrush = new System.Drawing.SolidBrush(ShareElement.ConvertClr(App.DisplaySetting.ClrVoiceT));
                    localpen = new System.Drawing.Pen(localbrush, App.PrintContentInfo.LineWidth);
                    backBufferGraphics.DrawLines(localpen, tracelst);
                    
                    tracelst = null;
                    localpen.Dispose();
                    localbrush.Dispose();
                    localpen = null;
                }
            }

            writerBitmap.AddDirtyRect(new Int32Rect(0, 0, ImgWidth, ImgHeigth));
            writerBitmap.Unlock();
        }

        /// <summary>
        /// 绘制左侧深度标尺
        /// </summary>
        /// <param name="startDeepIndex"></param>
        /// <param name="Realdeepcount">深度点数</param>
        /// <param name="ImgWidth"></param>
        /// <param name="ImgHeigth"></param>
        /// <returns></returns>
        public static WriteableBitmap DrawLeftRuler(int startDeepIndex, int Realdeepcount, double dstep, int ImgWidth, int ImgHeigth, int DPIX = Resolution, int DPIY = Resolution)
        {
            // Draws a depth ruler whose minor step is about 2% of the span, snapped to whole
            // multiples of dstep. A zero step gives null.
            if (MyMath.Equal(dstep, 0))
                return null;

            // Span of the window. 501 rows at step 0.1 give 50.
            float realvalue = (float)((Realdeepcount - 1) * dstep);
            // Minor step: 2% of the span rounded to a multiple of dstep, never below dstep. A span
            // of 50 gives 1.0, a major step of 5.0 and 10 major cells.
            float fOnepix = realvalue * 0.02f;
            fOnepix = (int)(fOnepix / (float)dstep + 0.5f) * (float)dstep;
            if (MyMath.LessThan(fOnepix, (float)dstep))
            {
                fOnepix = (float)dstep;
            }
           
            float fBigScale = 5 * fOnepix;
            // The major-cell count is rounded up so the last cell covers the bottom of the span.
            int bigCell = (int)(realvalue / fBigScale);
            if (MyMath.LessThan(bigCell * fBigScale, realvalue))
            {
                bigCell++;
            }
            // Pixels per depth unit and per major cell. Span 50 on 500 px gives 10 and 50 px.
            float hratio = ImgHeigth * 1.0f / realvalue; //== > 屏宽/实际宽度
            int bigHPixel = (int)(fBigScale * hratio + 0.5f);

            return DrawLeftRulerBase(startDeepIndex, Realdeepcount, dstep, fBigScale, bigCell, bigHPixel, ImgWidth, ImgHeigth, Resolution, Resolution);
        }
        /// <summary>
        /// 绘制左侧以固定格高为倍数的标尺
        /// </summary>
        /// <param name="startDeepIndex"></param>
        /// <param name="Realdeepcount"></param>
        /// <param name="dstep"></param>
        /// <param name="ImgWidth"></param>
        /// <param name="ImgHeigth"></param>
        /// <param name="DPIX"></param>
        /// <param name="DPIY"></param>
        /// <returns></returns>
        public static WriteableBitmap DrawLeftRuler2(int startDeepIndex, int Realdeepcount, double dstep, int ImgWidth, int ImgHeigth, int DPIX = Resolution, int DPIY = Resolution)
        {
            // Same ruler with major ticks every FixGridHeight instead of a span-based step. A zero
            // step gives null.
            if (MyMath.Equal(dstep, 0))
                return null;

            float realvalue = (float)((Realdeepcount - 1) * dstep);
            // Cell count rounded up with tolerance. Span 50 with height 4 gives 13 cells.
            int bigCell = (int)(realvalue / App.PrintContentInfo.FixGridHeight);
            if (!MyMath.Equal(realvalue, (float)(bigCell * App.PrintContentInfo.FixGridHeight)))
            {
                bigCell++;
            }
            float hratio = ImgHeigth * 1.0f / realvalue; //== > 屏宽/实际宽度
            int bigHPixel = (int)(App.PrintContentInfo.FixGridHeight * hratio + 0.5f);

            return DrawLeftRulerBase(startDeepIndex, Realdeepcount, dstep, App.PrintContentInfo.FixGridHeight, bigCell, bigHPixel, ImgWidth, ImgHeigth, Resolution, Resolution);
        }
        /// <summary>
        /// 绘制左侧深度标尺 【深度统一为一种格式】
        /// </summary>
        /// <param name="startDeepIndex"></param>
        /// <param name="Realdeepcount">深度点数</param>
        /// <param name="ImgWidth"></param>
        /// <param name="ImgHeigth"></param>
        /// <returns></returns>
        private static WriteableBitmap DrawLeftRulerBase(int startDeepIndex, int Realdeepcount, double dstep, float fBigScale, int bigCell, int bigHPixel,
            int ImgWidth, int ImgHeigth, int DPIX = Resolution, int DPIY = Resolution)
        {
            // Absolute depth of the last row. Tick labels at or past it are suppressed so they
            // don't collide with the bottom label.
            float realvalue = (float)((startDeepIndex + Realdeepcount - 1) * dstep); // 与刻度值同为绝对深度
            // A minor tick is a fifth of the major spacing, rounded to whole pixels. 50 px gives
            // 10.
            float smallHPixel = (int)(bigHPixel * 0.2f + 0.5f);
            // 防止CELL出界
            float fValue = (float)((startDeepIndex + Realdeepcount - 1) * dstep);
            // The bottom value with its unit prefix is the widest label. It sizes the font before
            // being reassigned below.
            string strWorkDeepValBk = "m " + fValue.ToString("0.0");
            int bg = bigCell;

            WriteableBitmap writerBitmap = CreateWriteableBitmap(ImgWidth, ImgHeigth, DPIX, DPIY);
            writerBitmap.Lock();
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(ImgWidth, ImgHeigth,
               writerBitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, writerBitmap.BackBuffer))
            {
                using (System.Drawing.Graphics backBufferGraphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    // 高质量绘图
                    backBufferGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    backBufferGraphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    backBufferGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                    backBufferGraphics.Clear(System.Drawing.Color.White);

                    System.Drawing.Pen pen = System.Drawing.Pens.Black;
                    System.Drawing.Brush brush = System.Drawing.Brushes.Black;

                    // 边框
                    backBufferGraphics.DrawLine(pen, new System.Drawing.Point(ImgWidth - 1, 0), new System.Drawing.Point(ImgWidth - 1, ImgHeigth));

                    int nAlignX = ImgWidth;
                    int nAlignY = 0;
                    System.Drawing.Font font;
                    // Fit box for the label: the ruler width minus the border, and five minor
                    // ticks high.
                    System.Drawing.Size szDraw = new System.Drawing.Size(ImgWidth - 1, (int)(smallHPixel * 5));
                    int hcount2 = 0;
                    int vcount2 = 0;
                    // Starts at 9 points and shrinks until the widest label fits. The step counts
                    // are not used afterwards.
                    float fFontEmSize = MeasureFontSize(backBufferGraphics, szDraw, 9, strWorkDeepValBk, ref hcount2, ref vcount2);
                    
                    font = new System.Drawing.Font("SimSun", fFontEmSize);
                    // The bottom label carries the unit prefix only when there are no major cells,
                    // because otherwise the top label shows it.
                    strWorkDeepValBk = (bigCell == 0 ? "m " : "") + fValue.ToString("0.0");

                    System.Drawing.SizeF fValuesz = backBufferGraphics.MeasureString(strWorkDeepValBk, font);

                    // The bottom label sits flush with the image bottom and right-aligned 5 px
                    // from the edge. fBottomy also limits the tick labels below.
                    float fBottomy = ImgHeigth - (int)(fValuesz.Height + 0.5);
                    float fBottomx = (int)(ImgWidth - 5 - fValuesz.Width);
                    backBufferGraphics.DrawString(strWorkDeepValBk, font, brush, fBottomx, fBottomy);

                    // Draws the ticks from 0 to bg inclusive, one more than the cell count, so the
                    // top tick is included.
                    for (int i = 0; i <= bg; i++)
                    {
                        // Absolute depth of tick i: i major steps below the window start.
                        fValue = (float)(fBigScale * i + startDeepIndex * dstep);
                        nAlignY = i * bigHPixel;
                        // Major ticks are 5 px long at the right edge. They are drawn only inside
                        // the image and above the bottom depth.
                        if (MyMath.LessThanEqual(nAlignY, ImgHeigth) && MyMath.LessThan(fValue, realvalue))
                        {
                            backBufferGraphics.DrawLine(pen, new System.Drawing.PointF(nAlignX - 5, nAlignY),
                                new System.Drawing.PointF(nAlignX, nAlignY));

                            // Only the top label gets the unit prefix. It is top-aligned at y 0,
                            // and the others are centred on their tick.
                            strWorkDeepValBk = (i == 0 ? "m " : "") + fValue.ToString("0.0");
                            fValuesz = backBufferGraphics.MeasureString(strWorkDeepValBk, font);
                            int yExtend = (int)(i == 0 ? nAlignY : nAlignY - fValuesz.Height / 2);
                            // A label is skipped when 80% of its height would reach the bottom
                            // label. For example, a 12 px label at y 474 ends at 484, which is not
                            // past 488, so it is drawn.
                            if (MyMath.LessThanEqual((int)(yExtend + fValuesz.Height * 0.8f + 0.5f), fBottomy))
                            {
                                fBottomx = (int)(ImgWidth - 5 - fValuesz.Width);
                                backBufferGraphics.DrawString(strWorkDeepValBk, font, brush, new System.Drawing.PointF(fBottomx, yExtend));
                            }
                        }

                        // 中间 用于绘制 刻度线
                        for (int j = 1; j < 5; j++)
                        {
                            fValue += fBigScale * 0.2f;
                            float fTimes = nAlignY + j * smallHPixel;

                            if (MyMath.GreaterThanEqual(fTimes, ImgHeigth) && MyMath.GreaterThan(fValue, realvalue))
                                continue;

                            backBufferGraphics.DrawLine(pen, new System.Drawing.PointF(nAlignX - 3, fTimes),
                                new System.Drawing.PointF(nAlignX, fTimes));
                        }
                    }
                    font.Dispose();
                    backBufferGraphics.Flush();
                    backBufferGraphics.Dispose();
                }
            }

            writerBitmap.AddDirtyRect(new Int32Rect(0, 0, ImgWidth, ImgHeigth));
            writerBitmap.Unlock();

            return writerBitmap;
        }

        /// <summary>
        /// 绘制上侧水平标尺
        /// </summary>
        /// <param name="_rulerW">绘制的单个上侧标尺大小</param>
        /// <param name="picDrawWidth">绘制的单个上侧标尺的大小上限</param>
        public static WriteableBitmap DrawTopRuler(myAppFile obFile, double totalvalue, int nChnnStart, 
            int nChnnsNum, bool[] arrChnnShow, int _rulerW, float picDrawWidth, int _rulerH, 
            bool bFixTotal = false, int DPIX = Resolution, int DPIY = Resolution)
        {
            // The default of 20 cells sets temp to the value per cell. minvalue, three cells'
            // worth, is only measured to estimate label width.
            int nRuleStep = 20;
            double temp = totalvalue / nRuleStep;
            double temp1 = temp * 3;
            string minvalue = temp1.ToString("0");
            // With a fixed grid width, the cell count is the total over FixGridWidth, rounded.
            // temp becomes FixGridWidth, and the whole total is measured as the label width.
            if (App.PrintContentInfo.IsFixGridWidth)
            {
                //固定格子宽度，计算格子总数,总数调整需调整标注值
                nRuleStep = (int)(totalvalue / App.PrintContentInfo.FixGridWidth + 0.5);
                temp = App.PrintContentInfo.FixGridWidth;
                minvalue = totalvalue.ToString("0");
            }

            // Cell width in rounded pixels, then the total width for all shown channels side by
            // side.
            int grideW = (int)(picDrawWidth * 1.0f / nRuleStep + 0.5);
            int realW = _rulerW * nChnnsNum;
            int rulerHeight = _rulerH;
            // Channel names indexed by channel number 0 to 3. The loop below never goes past index
            // 3.
            string[] nWellNum = new string[4] { "X", "X'", "Y", "Y'" };

            WriteableBitmap writerBitmap = CreateWriteableBitmap(realW, rulerHeight, DPIX, DPIY);
            TextOptions.SetTextFormattingMode(writerBitmap, System.Windows.Media.TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(writerBitmap, System.Windows.Media.TextRenderingMode.ClearType);
            writerBitmap.Lock();
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(realW, rulerHeight,
                   writerBitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, writerBitmap.BackBuffer))
            {
                bitmap.SetResolution(DPIX, DPIY);
                using (System.Drawing.Graphics backBufferGraphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    backBufferGraphics.Clear(System.Drawing.Color.White);
                    System.Drawing.Brush brush = System.Drawing.Brushes.Black;
                    // 1 / DPIY is integer division, so the width is 0 for any DPI above 1. GDI+
                    // draws a zero-width pen as a one-pixel line.
                    System.Drawing.Pen linePen = new System.Drawing.Pen(brush, 1 / DPIY);
                    backBufferGraphics.DrawLine(linePen, new System.Drawing.Point(0, rulerHeight - 1), new System.Drawing.Point(realW, rulerHeight - 1));

                    System.Drawing.Font font = new System.Drawing.Font("SimSun", 9);
                    System.Drawing.SizeF szScaleValue = backBufferGraphics.MeasureString(minvalue, font);
                    System.Drawing.StringFormat psf = new System.Drawing.StringFormat();
                    psf.Alignment = System.Drawing.StringAlignment.Near;

                    // When five cells are narrower than a label, labels are spaced out by a power
                    // of two. A 20 px span under 50 px of text gives log2 2.5, about 1.32, then 2,
                    // then 4.
                    double txtwidth = szScaleValue.Width;
                    double ilen = grideW * 5;
                    int skipcount = 1;
                    if (ilen < txtwidth)
                    {
                        skipcount = (int)Math.Ceiling(Math.Log(txtwidth / ilen, 2));
                        skipcount = (int)Math.Pow(2, skipcount * 1.0);
                    }
                    int markYPos = (int)(rulerHeight - 5 - szScaleValue.Height);
                    int startPos = 0, TickPos2 = 0;
                    int tickPos = rulerHeight;
                    // j walks channel numbers from nChnnStart. i counts only the shown channels,
                    // and hidden ones are skipped without a slot count.
                    for (int j = nChnnStart, i = 0; j < 4 && i < nChnnsNum; j++)
                    {
                        if (!arrChnnShow[j])
                            continue;

                        // The slot position comes from j, not from i.
                        startPos = (j - nChnnStart) * _rulerW;
                        
                        //根据每个ruler窗口对应的深度数来确定图形大小
                        if (!App.PrintContentInfo.IsFixGridWidth)
                        {
                            double realvalue = obFile.GetMaxRadiusByProfileNum(j)*1.0 / nRuleStep;
                            temp = MyMath.Equal(realvalue, 0) ? 1 : realvalue;
                        }
                        else if(!bFixTotal)
                        {
                            int totalvalues = obFile.GetMaxRadiusByProfileNum(j);
                            nRuleStep = (int)(totalvalues * 1.0 / temp);
                            if (!MyMath.Equal(nRuleStep * temp, (double)totalvalues))
                                nRuleStep++;
                            if (totalvalues != 0)
                            {
                                grideW = (int)(picDrawWidth * temp / totalvalues + 0.5);
                            }
                            
                            grideW = grideW == 0 ? 1 : grideW;

                            ilen = grideW * 5;
                            skipcount = 1;
                            if (!MyMath.Equal(ilen, 0))
                            {
                                if (ilen < txtwidth)
                                {
                                    skipcount = (int)Math.Ceiling(Math.Log(txtwidth / ilen, 2));
                                    skipcount = (int)Math.Pow(2, skipcount * 1.0);
                                }
                            }
                        }
                        int realgrids = nRuleStep;
                        // Even channels run ticks leftwards from the slot's right edge, odd
                        // channels rightwards from the left. Ticks stop at the slot's bounds.
                        for (int x = 0; x <= realgrids; x++)
                        {
                            if ((j % 2) == 0)
                            {
                                TickPos2 = (j - nChnnStart + 1) * _rulerW - grideW * x;
                            }
                            else
                            {
                                TickPos2 = startPos + grideW * x;
                            }
                            if (TickPos2 < startPos || TickPos2 > startPos + _rulerW)
                            {
                                break;
                            }
                            // Every fifth tick is major, 5 px long. The zero tick carries the
                            // channel name, placed on the outside of the slot.
                            if (x % 5 == 0)
                            {
                                backBufferGraphics.DrawLine(linePen, new System.Drawing.Point(TickPos2, tickPos - 5),
                                     new System.Drawing.Point(TickPos2, tickPos));
                                if (x == 0)
                                {
                                    szScaleValue = backBufferGraphics.MeasureString(nWellNum[j], font);
                                    float fx = (j % 2) == 0 ? TickPos2 - szScaleValue.Width * 3f / 2f : TickPos2 + szScaleValue.Width / 2f;
                                    backBufferGraphics.DrawString(nWellNum[j],
                                        font, System.Drawing.Brushes.Black, new System.Drawing.PointF(fx, (int)(markYPos - szScaleValue.Height / 2)), psf);
                                }
                                else
                                {
                                    // The other major ticks show temp * x. They are drawn only if
                                    // the centred text starts at 0 or later and ends before this
                                    // slot's right edge.
                                    if (x / 5 % skipcount == 0)
                                    {
                                        int ptx = TickPos2;

                                        double realvalue = temp * x;

                                        string val = realvalue.ToString("0");
                                        szScaleValue = backBufferGraphics.MeasureString(val, font);
                                        ptx = (int)(ptx - szScaleValue.Width / 2.0f);
                                        if (ptx >= 0 && ptx <= (j - nChnnStart + 1) * _rulerW - szScaleValue.Width)
                                        {
                                            backBufferGraphics.DrawString(val,
                                                font, System.Drawing.Brushes.Black, new System.Drawing.Point(ptx, markYPos), psf);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Minor ticks are 3 px long.
                                backBufferGraphics.DrawLine(linePen, new System.Drawing.Point(TickPos2, tickPos - 3),
                                    new System.Drawing.Point(TickPos2, tickPos));
                            }
                        }
                        i++;
                    }

                    // The unit label sits one label height above the tick labels, at x 2.
                    markYPos -= (int)szScaleValue.Height;
                    backBufferGraphics.DrawString("mm", font, System.Drawing.Brushes.Black, new System.Drawing.Point(2, markYPos), psf);
                    linePen.Dispose();
                    font.Dispose();
                    
                    backBufferGraphics.Flush();
                    backBufferGraphics.Dispose();
                }
            }

            writerBitmap.AddDirtyRect(new Int32Rect(0, 0, realW, rulerHeight));
            writerBitmap.Unlock();

            return writerBitmap;
        }

        /// <summary>
        /// 绘制偏移量图
        /// </summary>
        public static WriteableBitmap DrawEccentrity(List<EccentricityData> EccLst, 
            int startIndex, int deepcount, float orginDeep, float fstep, 
            int ImgWidth, int ImgHeigth, int DPIX = Resolution, int DPIY = Resolution)
        {
            // Plots eccentricity as one polyline around a central zero line. Returns null for an
            // empty list.
            if (EccLst == null || EccLst.Count == 0)
            {
                return null;
            }

            WriteableBitmap writerBitmap = CreateWriteableBitmap(ImgWidth, ImgHeigth, DPIX, DPIY);
            writerBitmap.Lock();
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(ImgWidth, ImgHeigth,
                    writerBitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, writerBitmap.BackBuffer))
            {
                using (System.Drawing.Graphics backBufferGraphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    // 未明低质量时，会出现绘制不成功的情况 非常诡异
                    backBufferGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                    backBufferGraphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;

                    backBufferGraphics.DrawRectangle(System.Drawing.Pens.Black, new System.Drawing.Rectangle(0, 0, ImgWidth - 1, ImgHeigth));
                    int realcount = EccLst.Count;

                    //绘制网线
                    if (App.PrintContentInfo.IsPrintGridLine)
                    {
                        // Double-mode grid: the two halves share the centre, matching the left and
                        // right eccentricity.
                        DrawGridLine(backBufferGraphics, fstep, deepcount, ImgWidth, ImgHeigth, App.DisplaySetting.MaxRadiu, true);
                    }

                    // Half the width spans MaxRadiu, and depth per pixel uses orginDeep. Width 400
                    // and MaxRadiu 50 give 0.25 per pixel.
                    double valuePerPixel = (App.DisplaySetting.MaxRadiu) / (ImgWidth * 1.0 / 2);
                    double depthPerPixel = orginDeep / ImgHeigth;
                    double ztline = ImgWidth * 1.0 / 2;

                    // 绘制主线轨迹
                    System.Drawing.Pen zhupen = new System.Drawing.Pen(System.Drawing.Color.Black, 2);
                    // The thick zero line marks no eccentricity.
                    backBufferGraphics.DrawLine(zhupen, new System.Drawing.PointF((float)ztline, 1), new System.Drawing.PointF((float)ztline, ImgHeigth - 1));
                    zhupen.Dispose();
                    zhupen = null;


                    System.Drawing.Point[] ptlst = new System.Drawing.Point[deepcount];
                    int valueD = 0;
                    int valueE = 0;

                    int realindex = 0;
                    // Y is measured from the depth of the window's first element, not from row
                    // numbers.
                    float dstart = EccLst[startIndex].DeepValue;
                    for (int i = startIndex; i < startIndex + deepcount; i++)
                    {
                        if (i >= realcount)
                            break;

                        // 保证绘制的时候，点数一定正确
                        if (realindex < deepcount)
                        {
                            EccentricityData eccdata = EccLst[i];
                            if (eccdata.IsVaild)
                            {
                                // X is the eccentricity plus the centre. Eccentricity -10 gives
                                // -40 + 200 + 0.5; Convert.ToInt32 rounds 160.5 to even, so the
                                // result is 160.
                                valueD = System.Convert.ToInt32(eccdata.Eccentricity / valuePerPixel + ztline + 0.5);
                                valueE = System.Convert.ToInt32((eccdata.DeepValue - dstart) / depthPerPixel + 0.5);
                                ptlst[realindex] = new System.Drawing.Point(valueD, valueE);
                                realindex++;
                            }
                        }
                    }
                    //填补差异数
                    while (realindex > 0 && realindex < deepcount)
                    {
                        ptlst[realindex].X = ptlst[realindex - 1].X;
                        ptlst[realindex].Y = ptlst[realindex - 1].Y;
                        realindex++;
                    }
                    backBufferGraphics.DrawLines(System.Drawing.Pens.Black, ptlst);

                    backBufferGraphics.Flush();
                    backBufferGraphics.Dispose();
                }
            }

            writerBitmap.AddDirtyRect(new Int32Rect(0, 0, ImgWidth, ImgHeigth));
            writerBitmap.Unlock();

            return writerBitmap;
        }

        /// <summary>
        /// 绘制直径轨迹图
        /// </summary>
        public static WriteableBitmap DrawDiameter(List<EccentricityData> EccLst, 
            int startIndex, int deepcount, float orginDeep, float fstep, int desDimeter,
            int ImgWidth, int ImgHeigth, int DPIX = Resolution, int DPIY = Resolution)
        {
            // Plots diameter from the left edge, with a thick reference line at the design
            // diameter. Returns null for an empty list.
            if (EccLst == null || EccLst.Count == 0)
            {
                return null;
            }

            WriteableBitmap writerBitmap = CreateWriteableBitmap(ImgWidth, ImgHeigth, DPIX, DPIY);
            writerBitmap.Lock();
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(ImgWidth, ImgHeigth,
                    writerBitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, writerBitmap.BackBuffer))
            {
                using (System.Drawing.Graphics backBufferGraphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    // 未明低质量时，会出现绘制不成功的情况 非常诡异
                    backBufferGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                    backBufferGraphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;

                    backBufferGraphics.DrawRectangle(System.Drawing.Pens.Black, new System.Drawing.Rectangle(0, 0, ImgWidth - 1, ImgHeigth));
                    int realcount = EccLst.Count;

                    //绘制网线
                    if (App.PrintContentInfo.IsPrintGridLine)
                    {
                        DrawGridLine(backBufferGraphics, fstep, deepcount, ImgWidth, ImgHeigth, App.DisplaySetting.MaxRadiu * 2, false);
                    }

                    // The full width spans twice MaxRadiu. MaxRadiu 600 on 300 px gives 4 per
                    // pixel.
                    double valuePerPixel = (App.DisplaySetting.MaxRadiu * 2d) / ImgWidth;
                    double depthPerPixel = orginDeep / ImgHeigth;
                    double ztline = 0d;

                    int dstX = 0;
                    
                    // Reference line position, truncated. Design diameter 800 gives 200.
                    dstX = (int)(desDimeter / valuePerPixel + ztline + 0.5);
                    // 绘制主线轨迹                    
                    System.Drawing.Pen zhupen = new System.Drawing.Pen(System.Drawing.Color.Black, 2);
                    backBufferGraphics.DrawLine(zhupen, new System.Drawing.Point(dstX, 1), new System.Drawing.Point(dstX, ImgHeigth - 1));
                    zhupen.Dispose();
                    zhupen = null;

                    //绘制直径曲线
                    System.Drawing.Point[] ptlst = new System.Drawing.Point[deepcount];
                    int valueD = 0;
                    int valueE = 0;
                    int realindex = 0;
                    float dstart = EccLst[startIndex].DeepValue;
                    for (int i = startIndex; i < startIndex + deepcount; i++)
                    {
                        if (i >= realcount)
                            break;

                        // 保证绘制的时候，点数一定正确
                        if (realindex < deepcount)
                        {
                            EccentricityData eccdata = EccLst[i];
                            if (eccdata.IsVaild)
                            {
                                // Points use Convert.ToInt32 rounding, unlike the truncated
                                // reference line, so the two can differ by one pixel.
                                valueD = System.Convert.ToInt32(eccdata.Diameter / valuePerPixel + ztline + 0.5);
                                valueE = System.Convert.ToInt32((eccdata.DeepValue - dstart) / depthPerPixel + 0.5);
                                ptlst[realindex] = new System.Drawing.Point(valueD, valueE);
                                realindex++;
                            }
                        }
                    }
                    //填补差异数
                    while (realindex > 0 && realindex < deepcount)
                    {
                        ptlst[realindex].X = ptlst[realindex - 1].X;
                        ptlst[realindex].Y = ptlst[realindex - 1].Y;
                        realindex++;
                    }
                    backBufferGraphics.DrawLines(System.Drawing.Pens.Black, ptlst);

                    backBufferGraphics.Flush();
                    backBufferGraphics.Dispose();
                }
            }

            writerBitmap.AddDirtyRect(new Int32Rect(0, 0, ImgWidth, ImgHeigth));
            writerBitmap.Unlock();

            return writerBitmap;
        }

        // 无记录新显示模式 偏移量和直径上标尺也绘制
        public static WriteableBitmap DrawTopRuler2(double totalvalue,
            int ImgWidth, int ImgHeigth, string sRulerName, string sRulerUnit, bool IsDouble = true, int DPIX = Resolution, int DPIY = Resolution)
        {
            // Top ruler for eccentricity or diameter, optionally split into two mirrored halves.
            // minvalue, four cells' worth of totalvalue/20, is only measured to estimate label
            // width.
            int nRuleStep = 20;
            int times = IsDouble ? 2 : 1; //==>是否是双联图 方便标尺绘制 简化代码提高可读性
            int maxscale = 20;
            double temp = totalvalue / maxscale;
            double temp1 = temp * 4;
            string minvalue = temp1.ToString("0");

            double wrulerLen = ImgWidth * 1.0 / times; // 标尺总长度
            // Cell width in whole pixels. Fixed width applies only when
            // ShareElement.IsIntegralMultiple accepts the total against MaxRadiu; cells are then
            // FixGridWidth each and fStep stays fractional.
            float fStep = (int)(wrulerLen / nRuleStep + 0.5);
            if (ShareElement.IsIntegralMultiple(totalvalue, App.DisplaySetting.MaxRadiu) && App.PrintContentInfo.IsFixGridWidth)
            {
                //固定格子宽度，计算格子总数,总数调整需调整标注值
                nRuleStep = (int)(totalvalue / App.PrintContentInfo.FixGridWidth);
                temp = App.PrintContentInfo.FixGridWidth;
                fStep = (float)(wrulerLen / totalvalue*App.PrintContentInfo.FixGridWidth);
                minvalue = totalvalue.ToString("0");
            }

            WriteableBitmap writerBitmap = CreateWriteableBitmap(ImgWidth, ImgHeigth, DPIX, DPIY);
            TextOptions.SetTextFormattingMode(writerBitmap, System.Windows.Media.TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(writerBitmap, System.Windows.Media.TextRenderingMode.ClearType);

            writerBitmap.Lock();
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(ImgWidth, ImgHeigth,
                   writerBitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, writerBitmap.BackBuffer))
            {
                bitmap.SetResolution(DPIX, DPIY);
                using (System.Drawing.Graphics backBufferGraphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    backBufferGraphics.Clear(System.Drawing.Color.White);
                    System.Drawing.Brush brush = System.Drawing.Brushes.Black;
                    System.Drawing.Pen linePen = new System.Drawing.Pen(brush, 1 / DPIY);
                    backBufferGraphics.DrawLine(linePen, new System.Drawing.Point(0, ImgHeigth - 1), new System.Drawing.Point(ImgWidth, ImgHeigth - 1));

                    System.Drawing.Font font = new System.Drawing.Font("SimSun", 9);
                    System.Drawing.SizeF szScaleValue = backBufferGraphics.MeasureString(minvalue, font);
                    System.Drawing.StringFormat psf = new System.Drawing.StringFormat();
                    psf.Alignment = System.Drawing.StringAlignment.Near;

                    double txtwidth = szScaleValue.Width;
                    double minilen = fStep * 5;
                    int skipcount = 1;
                    if (minilen < txtwidth)
                    {
                        skipcount = (int)Math.Ceiling(Math.Log(txtwidth / minilen, 2));
                        skipcount = (int)Math.Pow(2, skipcount*1.0);
                    }
                    int markYPos = (int)(ImgHeigth - 5 - szScaleValue.Height);
                    int sTickPos = 0;
                    float fTickPos = 0;
                    int tickPos = ImgHeigth; // 横轴绘制位置
                    double nStart = 0;
                    for (int j = 0; j < times; j++)
                    {
                        nStart = j * wrulerLen;
                        // Ticks run for i below nRuleStep, so no tick is drawn at the far end of
                        // each half. In double mode the left half runs leftwards from its right
                        // edge.
                        for (int i = 0; i < nRuleStep; i++)
                        {
                            fTickPos = (float)(times > 1 && j == 0 ? nStart + wrulerLen - fStep * i : nStart + fStep * i);
                            if (i % 5 == 0)
                            {
                                backBufferGraphics.DrawLine(linePen, new System.Drawing.PointF(fTickPos, (float)(tickPos - 5)),
                                     new System.Drawing.PointF(fTickPos, (float)(tickPos)));
                            
                                if (i / 5 % skipcount == 0)
                                {
                                    temp1 = temp * i;
                                    minvalue = temp1.ToString("0");
                                    szScaleValue = backBufferGraphics.MeasureString(minvalue, font);
                                    sTickPos = (int)(fTickPos - szScaleValue.Width / 2.0f);

                                    // The zero label of a double ruler's left half is always
                                    // drawn. Other labels must start right of x 0 and end before
                                    // their half's right edge.
                                    if (IsDouble && j == 0 && MyMath.Equal(0, temp1) || (sTickPos > 0 && sTickPos < nStart + wrulerLen - szScaleValue.Width))
                                    {
                                        backBufferGraphics.DrawString(minvalue,
                                            font, System.Drawing.Brushes.Black, new System.Drawing.Point(sTickPos, markYPos), psf);
                                    }
                                }
                            }
                            else
                            {
                                backBufferGraphics.DrawLine(linePen, new System.Drawing.PointF(fTickPos, (float)(tickPos - 3)),
                                    new System.Drawing.PointF(fTickPos, (float)(tickPos)));
                            }
                        }
                    }
                    markYPos -= (int)szScaleValue.Height;

                    // 绘制扩展文字
                    if (!string.IsNullOrEmpty(sRulerUnit))
                    {
                        szScaleValue = backBufferGraphics.MeasureString(sRulerUnit, font);
                        sTickPos = (int)(szScaleValue.Width / 2.0f);
                        backBufferGraphics.DrawString(sRulerUnit, font, System.Drawing.Brushes.Black, new System.Drawing.Point(sTickPos, markYPos), psf); //起始位置
                    }

                    if(!string.IsNullOrEmpty(sRulerName))
                    {
                        szScaleValue = backBufferGraphics.MeasureString(sRulerName, font);
                        // The name is centred at one full ruler length in double mode, the middle
                        // of the image, or at half a ruler in single mode.
                        sTickPos = (int)(fStep * nRuleStep / (IsDouble ? 1 : 2) - szScaleValue.Width / 2.0f); // IsDouble ? 绘制右侧范围 ：绘制左侧范围
                        backBufferGraphics.DrawString(sRulerName, font, System.Drawing.Brushes.Black, new System.Drawing.Point(sTickPos, markYPos), psf); //起始位置
                    }
                    linePen.Dispose();
                    font.Dispose();

                    backBufferGraphics.Flush();
                    backBufferGraphics.Dispose();
                }
            }
            writerBitmap.AddDirtyRect(new Int32Rect(0, 0, ImgWidth, ImgHeigth));
            writerBitmap.Unlock();

            return writerBitmap;
        }

        /// <summary>
        /// Like DrawDiameter, but the width spans fMinDia to fMaxDia and bXOrientation picks
        /// DiameterX or DiameterY. Range 700 to 900 on 400 px gives 0.5 per pixel, so 800 lands at
        /// x 200.
        /// </summary>
        public static WriteableBitmap DrawDiameter2(List<EccentricityData> EccLst, bool bXOrientation,
            float fMinDia, float fMaxDia, int startIndex, int deepcount, float orginDeep, float fstep, int desDimeter,
            int ImgWidth, int ImgHeigth, int DPIX = Resolution, int DPIY = Resolution)
        {
            if (EccLst == null || EccLst.Count == 0)
            {
                return null;
            }

            WriteableBitmap writerBitmap = CreateWriteableBitmap(ImgWidth, ImgHeigth, DPIX, DPIY);
            writerBitmap.Lock();
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(ImgWidth, ImgHeigth,
                    writerBitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, writerBitmap.BackBuffer))
            {
                using (System.Drawing.Graphics backBufferGraphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    // 未明低质量时，会出现绘制不成功的情况 非常诡异
                    backBufferGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                    backBufferGraphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
                    
                    backBufferGraphics.DrawRectangle(System.Drawing.Pens.Black, new System.Drawing.Rectangle(0, 0, ImgWidth - 1, ImgHeigth));
                    int realcount = EccLst.Count; // [startIndex, startIndex+deepcount]

                    //绘制网线
                    if (App.PrintContentInfo.IsPrintGridLine)
                    {
                        // The grid is scaled by twice MaxRadiu, not by fMinDia to fMaxDia.
                        DrawGridLine(backBufferGraphics, fstep, deepcount, ImgWidth, ImgHeigth, App.DisplaySetting.MaxRadiu * 2, false);
                    }
                        
                    double valuePerPixel = (fMaxDia - fMinDia) / ImgWidth;
                    double depthPerPixel = orginDeep / ImgHeigth;
                    double ztline = 0d;

                    int dstX = 0;
                    // Reference line offset by the minimum, so the design diameter lands relative
                    // to the left edge at fMinDia.
                    dstX = (int)((desDimeter - fMinDia) / valuePerPixel + ztline + 0.5);

                    // 绘制主线轨迹                    
                    System.Drawing.Pen zhupen = new System.Drawing.Pen(System.Drawing.Color.Black, 2);
                    backBufferGraphics.DrawLine(zhupen, new System.Drawing.Point(dstX, 1), new System.Drawing.Point(dstX, ImgHeigth - 1));
                    zhupen.Dispose();
                    zhupen = null;

                    //绘制直径曲线
                    System.Drawing.Point[] ptlst = new System.Drawing.Point[deepcount];
                    int valueD = 0;
                    int valueE = 0;
                    int realindex = 0;
                    float dstart = EccLst[startIndex].DeepValue;
                    for (int i = startIndex; i < startIndex + deepcount; i++)
                    {
                        if (i >= realcount)
                            break;

                        // 保证绘制的时候，点数一定正确
                        if (realindex < deepcount)
                        {
                            EccentricityData eccdata = EccLst[i];
                            if (eccdata.IsVaild)
                            {
                                valueD = System.Convert.ToInt32(((bXOrientation?eccdata.DiameterX:eccdata.DiameterY) - fMinDia) / valuePerPixel + ztline + 0.5);
                                valueE = System.Convert.ToInt32((eccdata.DeepValue - dstart) / depthPerPixel + 0.5);
                                ptlst[realindex] = new System.Drawing.Point(valueD, valueE);
                                realindex++;
                            }
                        }
                    }
                    //填补差异数
                    while (realindex > 0 && realindex < deepcount)
                    {
                        ptlst[realindex].X = ptlst[realindex - 1].X;
                        ptlst[realindex].Y = ptlst[realindex - 1].Y;
                        realindex++;
                    }
                    backBufferGraphics.DrawLines(System.Drawing.Pens.Black, ptlst);

                    backBufferGraphics.Flush();
                    backBufferGraphics.Dispose();
                }
            }

            writerBitmap.AddDirtyRect(new Int32Rect(0, 0, ImgWidth, ImgHeigth));
            writerBitmap.Unlock();

            return writerBitmap;
        }

        /// <summary>
        /// Same layout as DrawTopRuler2, but labels start at fMin: tick i shows fMin + temp * i.
        /// The fixed-width test uses the range fMax - fMin.
        /// </summary>
        public static WriteableBitmap DrawTopRuler3(double fMin, double fMax, 
            int ImgWidth, int ImgHeigth, string sRulerName, string sRulerUnit, bool IsDouble = true, int DPIX = Resolution, int DPIY = Resolution)
        {
            int nRuleStep = 20;
            int times = IsDouble ? 2 : 1; //==>是否是双联图 方便标尺绘制 简化代码提高可读性
            int maxscale = 20;
            double temp = (fMax - fMin) / maxscale;
            double temp1 = temp * 4;
            string minvalue = temp1.ToString("0");

            double wrulerLen = ImgWidth * 1.0 / times; // 标尺总长度
            float fStep = (int)(wrulerLen / nRuleStep + 0.5);

            if (ShareElement.IsIntegralMultiple(fMax - fMin, App.DisplaySetting.MaxRadiu) && App.PrintContentInfo.IsFixGridWidth)
            {
                //固定格子宽度，计算格子总数,总数调整需调整标注值
                nRuleStep = (int)((fMax - fMin) / App.PrintContentInfo.FixGridWidth);
                temp = App.PrintContentInfo.FixGridWidth;
                fStep = (float)(wrulerLen / (fMax-fMin) * App.PrintContentInfo.FixGridWidth);
                minvalue = (fMax - fMin).ToString("0");
            }

            WriteableBitmap writerBitmap = CreateWriteableBitmap(ImgWidth, ImgHeigth, DPIX, DPIY);
            TextOptions.SetTextFormattingMode(writerBitmap, System.Windows.Media.TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(writerBitmap, System.Windows.Media.TextRenderingMode.ClearType);

            writerBitmap.Lock();
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(ImgWidth, ImgHeigth,
                   writerBitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, writerBitmap.BackBuffer))
            {

                bitmap.SetResolution(DPIX, DPIY);

                using (System.Drawing.Graphics backBufferGraphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    backBufferGraphics.Clear(System.Drawing.Color.White);
                    System.Drawing.Brush brush = System.Drawing.Brushes.Black;
                    System.Drawing.Pen linePen = new System.Drawing.Pen(brush, 1 / DPIY);
                    backBufferGraphics.DrawLine(linePen, new System.Drawing.Point(0, ImgHeigth - 1), new System.Drawing.Point(ImgWidth, ImgHeigth - 1));

                    System.Drawing.Font font = new System.Drawing.Font("SimSun", 9);
                    System.Drawing.SizeF szScaleValue = backBufferGraphics.MeasureString(minvalue, font);
                    System.Drawing.StringFormat psf = new System.Drawing.StringFormat();
                    psf.Alignment = System.Drawing.StringAlignment.Near;

                    double txtwidth = szScaleValue.Width;
                    double minilen = fStep * 5;
                    int skipcount = 1;
                    if (minilen < txtwidth)
                    {
                        skipcount = (int)Math.Ceiling(Math.Log(txtwidth / minilen, 2));
                        skipcount = (int)Math.Pow(2, skipcount * 1.0);
                    }

                    int markYPos = (int)(ImgHeigth - 5 - szScaleValue.Height);
                    int sTickPos = 0;
                    float fTickPos = 0;
                    int tickPos = ImgHeigth; // 横轴绘制位置
                    double nStart = 0;
                    for (int j = 0; j < times; j++)
                    {
                        nStart = j * wrulerLen;
                        for (int i = 0; i < nRuleStep; i++)
                        {
                            fTickPos = (float)(times > 1 && j == 0 ? nStart + wrulerLen - fStep * i : nStart + fStep * i);
                            if (i % 5 == 0)
                            {
                                backBufferGraphics.DrawLine(linePen, new System.Drawing.PointF(fTickPos, (float)(tickPos - 5)),
                                     new System.Drawing.PointF(fTickPos, (float)(tickPos)));

                                if (i / 5 % skipcount == 0)
                                {
                                    temp1 = fMin + temp * i;
                                    minvalue = temp1.ToString("0");
                                    szScaleValue = backBufferGraphics.MeasureString(minvalue, font);
                                    sTickPos = (int)(fTickPos - szScaleValue.Width / 2.0f);

                                    if (IsDouble && j == 0 && MyMath.Equal(0, temp1) || (sTickPos > 0 && sTickPos < nStart + wrulerLen - szScaleValue.Width))
                                    {
                                        backBufferGraphics.DrawString(minvalue,
                                            font, System.Drawing.Brushes.Black, new System.Drawing.Point(sTickPos, markYPos), psf);
                                    }
                                }
                            }
                            else
                            {
                                backBufferGraphics.DrawLine(linePen, new System.Drawing.PointF(fTickPos, (float)(tickPos - 3)),
                                    new System.Drawing.PointF(fTickPos, (float)(tickPos)));
                            }
                        }
                    }
                    markYPos -= (int)szScaleValue.Height;

                    // 绘制扩展文字
                    if (!string.IsNullOrEmpty(sRulerUnit))
                    {
                        szScaleValue = backBufferGraphics.MeasureString(sRulerUnit, font);
                        sTickPos = (int)(szScaleValue.Width / 2.0f);
                        backBufferGraphics.DrawString(sRulerUnit, font, System.Drawing.Brushes.Black, new System.Drawing.Point(sTickPos, markYPos), psf); //起始位置
                    }

                    if (!string.IsNullOrEmpty(sRulerName))
                    {
                        szScaleValue = backBufferGraphics.MeasureString(sRulerName, font);
                        sTickPos = (int)(fStep * nRuleStep / (IsDouble ? 1 : 2) - szScaleValue.Width / 2.0f); // IsDouble ? 绘制右侧范围 ：绘制左侧范围
                        backBufferGraphics.DrawString(sRulerName, font, System.Drawing.Brushes.Black, new System.Drawing.Point(sTickPos, markYPos), psf); //起始位置
                    }
                    linePen.Dispose();
                    font.Dispose();

                    backBufferGraphics.Flush();
                    backBufferGraphics.Dispose();
                }
            }
            writerBitmap.AddDirtyRect(new Int32Rect(0, 0, ImgWidth, ImgHeigth));
            writerBitmap.Unlock();

            return writerBitmap;
        }

        /// <summary>
        /// 根据图片大小设置字体大小
        /// </summary>
        /// <param name="backBufferGraphics"></param>
        /// <param name="szDraw"></param>
        /// <param name="fFontSize"></param>
        /// <param name="strScaleValue"></param>
        /// <param name="nRefHorTimes"></param>
        /// <param name="nRefVerTimes"></param>
        /// <returns></returns>
        public static float MeasureFontSize(System.Drawing.Graphics backBufferGraphics, System.Drawing.Size szDraw, 
            float fFontSize, string strScaleValue, ref int nRefHorTimes, ref int nRefVerTimes)
        {
            // 字小优先
            float fEmSize = fFontSize;            
            // Starts at the requested size. Width is fitted first, then height, each by 0.5-point
            // steps.
            System.Drawing.Font font = new System.Drawing.Font("SimSun", fFontSize);
            System.Drawing.SizeF szScaleValues = backBufferGraphics.MeasureString(strScaleValue, font);
            nRefHorTimes = 0;
            nRefVerTimes = 0;

            // 宽度若不合适，逐步缩小字体
            while ((int)szScaleValues.Width > szDraw.Width)
            {
                // The width loop stops at 5 points or below even if the text still does not fit,
                // so 5 is the floor.
                if (fEmSize <= 5)
                    break;

                font.Dispose();
                font = null;
                fEmSize -= 0.5f;
                font = new System.Drawing.Font("SimSun", fEmSize);
                szScaleValues = backBufferGraphics.MeasureString(strScaleValue, font);
                nRefHorTimes++;
            }

            // The height loop uses the same floor and counts its own steps in nRefVerTimes.
            while ((int)szScaleValues.Height > szDraw.Height && fEmSize > 5)
            {
                font.Dispose();
                font = null;
                fEmSize -= 0.5f;
                font = new System.Drawing.Font("SimSun", fEmSize);
                szScaleValues = backBufferGraphics.MeasureString(strScaleValue, font);
                nRefVerTimes++;
            }
            font.Dispose();
            font = null;

            return fEmSize;
        }

        /// <summary>
        /// 绘制Table的一半Border
        /// </summary>
        /// <param name="x1">要绘制的部分的左、上索引</param>
        /// <param name="y1">要绘制的部分的左、上索引</param>
        /// <param name="x2">要绘制的部分的右、下索引</param>
        /// <param name="y2">要绘制的部分的右、下索引</param>
        /// <param name="bLeftTop">true：绘制完整的上面 和左侧的竖线</param>
        public static void DrawHalfBorder(System.Drawing.Graphics backBufferGraphics, float x1, float y1, float x2, float y2, System.Drawing.Pen pen, bool bLeftTop)
        {
            // Draws half of a cell border: bLeftTop gives the left and top edges, otherwise the
            // right and bottom. Adjacent cells together then close the grid without doubled lines.
            if (bLeftTop)
            {
                backBufferGraphics.DrawLine(pen, new System.Drawing.PointF(x1, y2), new System.Drawing.PointF(x1, y1));
                backBufferGraphics.DrawLine(pen, new System.Drawing.PointF(x1, y1), new System.Drawing.PointF(x2, y1));
            }
            else
            {                
                backBufferGraphics.DrawLine(pen, new System.Drawing.PointF(x2, y1), new System.Drawing.PointF(x2, y2));
                backBufferGraphics.DrawLine(pen, new System.Drawing.PointF(x2, y2), new System.Drawing.PointF(x1, y2));
            }
        }
        /// <summary>
        /// Same half border from an origin with width and height instead of two corners.
        /// </summary>
        public static void DrawHalfBorder(System.Drawing.Graphics backBufferGraphics, float x, float y, int w, int h, System.Drawing.Pen pen, bool bLeftTop)
        {
            if (bLeftTop)
            {
                backBufferGraphics.DrawLine(pen, new System.Drawing.PointF(x, y + h), new System.Drawing.PointF(x, y));
                backBufferGraphics.DrawLine(pen, new System.Drawing.PointF(x, y), new System.Drawing.PointF(x + w, y));
            }
            else
            {
                backBufferGraphics.DrawLine(pen, new System.Drawing.PointF(x + w, y), new System.Drawing.PointF(x + w, y + h));
                backBufferGraphics.DrawLine(pen, new System.Drawing.PointF(x + w, y + h), new System.Drawing.PointF(x, y + h));
            }
        }
        /// <summary>
        /// 文字绘制
        /// </summary>
        /// <param name="sValue">显示的字符串</param>
        /// <param name="x">显示区域的水平向起始位置</param>
        /// <param name="y">显示区域的垂直向起始位置</param>
        /// <param name="w">显示区域的宽度</param>
        /// <param name="h">显示区域的高度</param>
        /// <param name="font">显示的字体</param>
        /// <param name="brush">显示的刷子</param>
        /// <param name="aliment">文本水平对齐方式 0：左 1：中，2 ：右</param>
        public static void DrawMyString(System.Drawing.Graphics backBufferGraphics, string sValue, float x, float y, float w, float h, System.Drawing.Font font, System.Drawing.Brush brush, int aliment = 0, bool allowWrap = false)
        {
            // Alignment 0 is Near, 2 is Far, and any other value is Center.
            System.Drawing.StringFormat sformat = new System.Drawing.StringFormat();
            if (aliment == 0)
                sformat.Alignment = System.Drawing.StringAlignment.Near;
            else if (aliment == 2)
                sformat.Alignment = System.Drawing.StringAlignment.Far;
            else
                sformat.Alignment = System.Drawing.StringAlignment.Center;

            sformat.LineAlignment = allowWrap ? System.Drawing.StringAlignment.Center : System.Drawing.StringAlignment.Near;            
            System.Drawing.SizeF szFrom = backBufferGraphics.MeasureString(sValue, font);
            float x1 = x;
            // Without wrapping, the text is centred vertically by its measured height and drawn at
            // a point. GDI+ applies the horizontal alignment relative to x itself.
            float y1 = y + (h - szFrom.Height) / 2.0f;

            // With wrapping, the text is laid out inside the rectangle and LineAlignment Center
            // centres it vertically.
            if(allowWrap)
            {
                backBufferGraphics.DrawString(sValue, font, brush, new RectangleF(x, y, w, h), sformat);
            }
            else
                backBufferGraphics.DrawString(sValue, font, brush, new System.Drawing.PointF(x1, y1), sformat);
        }

        /// <summary>
        /// 根据千米单位对应的图像长度，计算浏览窗口需放置的总数
        /// </summary>
        /// <returns></returns>
        public static int CalcUnitCount(myAppFile objFile, int DeepCount, 
            int picH, ref int picW)
        {
            // Returns how many depth rows fit on a page. With a ruler scale set, it also
            // recalculates picW by reference.
            if(objFile == null || !objFile.IsOpenFile)
            {
                return 0;
            }
            // unit is the distance in thousandths. Distance 500 gives 0.5.
            double unit = objFile.Experimentpara.Distance * 1.0 / 1000;

            int dstcell = 0;
            if (App.PrintContentInfo.RulerScaleIndex >= 0 && App.PrintContentInfo.RulerScaleIndex < 6)
            {
                // Page size in millimetres: 960 px at 96 DPI is 254 mm.
                double _addwidth = (picW * 25.4 / Resolution);
                double _pageheight = picH * 25.4 / Resolution;

                int[] combflags = new int[] { 20, 50, 100, 150, 200, 300 };

                // Distance per scale step. Distance 500 at scale 20 gives 25, so 254 mm needs
                // ceil(10.16) = 11 rows, and realUnit = 254 / 275, about 0.92.
                unit = objFile.Experimentpara.Distance / combflags[App.PrintContentInfo.RulerScaleIndex];
                dstcell = (int)(Math.Ceiling(_pageheight / unit));
                double realUnit = _pageheight / (dstcell * unit);


                //计算此时的单条杆需绘图占用的最大孔径总长度
                float _rowtime = objFile.Machinepara.Interval * objFile.Machinepara.SampleLen;
                // Width from the hole-line length at the adjust speed for one full sample time,
                // divided by the scale and shrunk by realUnit.
                _addwidth = CAlgorithm.CalcHoleLineM(App.WaveHandleHelper.AdjustSpeed, _rowtime, 135f, 120f) *1.0 / (combflags[App.PrintContentInfo.RulerScaleIndex]) * realUnit;


                //计算出该范围对应的图像的像素单位
                picW = (int)(Math.Ceiling(_addwidth / 25.4 * Resolution));

                return dstcell;
            }

            // LIST10 uses the given count. LIST20 and the others use 20 or 30 over unit, plus 1.
            // Unit 0.5 with LIST20 gives 41.
            if (App.PrintContentInfo.StyleIndex == (int)PrintContentInfo.PageStyle.LIST10)
            {
                dstcell = DeepCount;
            }
            else if (App.PrintContentInfo.StyleIndex == (int)PrintContentInfo.PageStyle.LIST20)
            {
                dstcell = (int)(20 * 1.0 / unit + 0.5) + 1;
            }
            else
            {
                dstcell = (int)(30 * 1.0 / unit + 0.5) + 1;
            }
            // 凡是行数采用计算的方式处理，不超出实际深度数
            if (dstcell > objFile.ExperimentData.GetDeepDataCount(true))
            {
                dstcell = objFile.ExperimentData.GetDeepDataCount(true);
            }

            return dstcell;
        }

        /// <summary>
        /// 将一幅位图复制到另一幅位图的指定位置
        /// </summary>
        public static void PasteToBitmap(WriteableBitmap src, WriteableBitmap dst, int dstX, int dstY, bool bLeftMargin = false)
        {
            // Silently does nothing when formats differ or src would overflow dst at the given
            // offset.
            if(src == null || dst == null || src.Format != dst.Format)
            {
                return;
            }

            if(src.PixelWidth + dstX > dst.PixelWidth)
            {
                return;
            }

            if(src.PixelHeight + dstY > dst.PixelHeight)
            {
                return;
            }

            int buffersize = src.BackBufferStride * src.PixelHeight;
            dst.Lock();
            // Copies all of src from its back buffer into dst at dstX, dstY, using src's stride
            // and total size.
            dst.WritePixels(new Int32Rect(0, 0, src.PixelWidth, src.PixelHeight), src.BackBuffer, 
                buffersize, src.BackBufferStride, dstX, dstY);
            dst.Unlock();
        }

        /// <summary>
        /// 生成图片
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="filename"></param>
        /// <param name="format"></param>
        public static void GenerateImage(BitmapSource bitmap, string filename, ImageFormat format = ImageFormat.BMP)
        {
            BitmapEncoder encoder = null;
            // Each format gets its WPF encoder. An unlisted value throws InvalidOperationException
            // before any file is touched.
            switch (format)
            {
                case ImageFormat.JPG:
                    encoder = new JpegBitmapEncoder();
                    break;
                case ImageFormat.PNG:
                    encoder = new PngBitmapEncoder();
                    break;
                case ImageFormat.BMP: 
                    encoder = new BmpBitmapEncoder();
                    break;
                case ImageFormat.GIF:
                    encoder = new GifBitmapEncoder();
                    break;
                case ImageFormat.TIF:
                    encoder = new TiffBitmapEncoder();
                    break;
                default:
                    throw new System.InvalidOperationException();
            }
            
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            // File.Create overwrites an existing file. The single frame is written, then the
            // stream is closed.
            using (Stream stream = File.Create(filename))
            {
                encoder.Save(stream);
                stream.Close();
                stream.Dispose();
            }
            encoder = null;
        }

        /// <summary>
        /// XY缩放
        /// </summary>
        public static System.Windows.Media.ScaleTransform SizeAdjust(double x, double y)
        {
            // Scale centred on the origin, so a scaled element keeps its top-left corner.
            ScaleTransform ad = new ScaleTransform();
            ad.CenterX = 0;
            ad.CenterY = 0;
            ad.ScaleX = x;
            ad.ScaleY = y;
            return ad;
        }

        /// <summary>
        /// 深度数与数值关系锁定计算
        /// </summary>
        /// <returns></returns>
        public static bool CalcArrayIndexAndCount(int deepIndex, int deepCount, int arrZeroDeepIndex, int arrcount, 
            ref int pos_byzero, ref int desdeepcount)
        {
            //要绘制的数据段落和数据段落上下界 是否没有交集?
            if (deepIndex < arrZeroDeepIndex && deepIndex + deepCount < arrZeroDeepIndex || deepIndex > arrZeroDeepIndex + arrcount)
            {
                // Finds where a depth window overlaps an array segment starting at
                // arrZeroDeepIndex. Returns false when the window is clearly outside the segment.
                return false;
            }
            //要绘制的部分下界<参照点下界
            if (deepIndex < arrZeroDeepIndex && deepIndex + deepCount <= arrZeroDeepIndex + arrcount)
            {
                // A window starting before the segment begins at offset 0 and drops the rows
                // before it. Window 5 of 20 against a segment at 10 gives 15 rows.
                pos_byzero = 0;
                deepCount = deepCount - (int)(arrZeroDeepIndex - deepIndex);
                if (deepCount > arrcount)
                {
                    deepCount = arrcount;
                }
                desdeepcount = deepCount;
                return true;
            }

            //要绘制的部分上界>参照点下界
            pos_byzero = deepIndex - arrZeroDeepIndex;
            int valuevlaid = arrcount - (pos_byzero + deepCount);
            if (valuevlaid < 0)
            {
                deepCount = deepCount + valuevlaid;
            }
            desdeepcount = deepCount;

            return true;
        }

        /// <summary>
        /// Returns the first valid index at or after startIndex, or 0 when none is found. Callers
        /// read 0 as a start at or past numvaild and go on drawing.
        /// </summary>
        static int CalcVaildNumber(List<DataElement> dataElelst, int startIndex)
        {
            for (int i = startIndex; i < dataElelst.Count; i++)
            {
                if (dataElelst[i].IsVaild)
                    return i;
            }
            return 0;
        }

        //返回一个新的基于特定个数的文本字符串的FormattedText  Microsoft YaHei
        static FormattedText GetFormattedText(string text, FlowDirection flowd = FlowDirection.LeftToRight, double emsize = 9)
        {
            // WPF text in the zh-cn culture and Microsoft YaHei, black, 9 by default.
            return new FormattedText(text, System.Globalization.CultureInfo.GetCultureInfo("zh-cn"), flowd,
                new Typeface("Microsoft YaHei"), emsize, System.Windows.Media.Brushes.Black);
        }


        /// <summary>
        /// 波形填充
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="pts">绘制的点集合数组</param>
        /// <param name="datalen">原始数据点长度</param>
        /// <param name="Y">填充的基线：此处暂不支持双基线</param>
        /// <param name="nFillMode">0：填充上部 1：填充下部 2：两侧都填充</param>
        /// <param name="_fillBr">填充刷子</param>
        public static void FillWave(System.Drawing.Graphics graphics, System.Drawing.PointF[] pts, int datalen, 
            float Y, int nFillMode, System.Drawing.Brush _fillBr)
        {
            // Size is twice the data length plus one. Index 0 is reserved for the baseline start,
            // and crossings can add up to one point per sample.
            System.Drawing.PointF[] curve_pts = new System.Drawing.PointF[datalen * 2 + 1];
            int ptscount = 1;
            // Mode 0 fills the upper side, 1 the lower side, and 2 both. The second pass reuses
            // the same array.
            if (nFillMode == 0 || nFillMode == 2)
            {
                ptscount = insidefill(pts, datalen, curve_pts, true, Y); // 上侧
                // The shape starts on the baseline under the first point. Unused slots repeat the
                // last point on the baseline, so the closed curve returns along it.
                curve_pts[0].X = curve_pts[1].X;
                curve_pts[0].Y = Y;
                for (int i = ptscount + 1; i < datalen * 2 + 1; i++)
                {
                    curve_pts[i] = curve_pts[ptscount];
                    curve_pts[i].Y = Y;
                }
                graphics.FillClosedCurve(_fillBr, curve_pts
                    // 内部填充 不要设定为Alternate，面积异常填充
                    , System.Drawing.Drawing2D.FillMode.Winding);
            }

            if (nFillMode == 1 || nFillMode == 2)
            {
                ptscount = insidefill(pts, datalen, curve_pts, false, Y);// 下侧
                curve_pts[0].X = curve_pts[1].X;
                curve_pts[0].Y = Y;
                for (int i = ptscount + 1; i < datalen * 2 + 1; i++)
                {
                    curve_pts[i] = curve_pts[ptscount];
                    curve_pts[i].Y = Y;
                }
                graphics.FillClosedCurve(_fillBr, curve_pts
                    // 内部填充 不要设定为Alternate，面积异常填充
                    , System.Drawing.Drawing2D.FillMode.Winding);
            }

            curve_pts = null;
        }

        // 填充区域的点集计算：按基线切分波形，返回有效点数
        public static int insidefill(System.Drawing.PointF[] s, int len, System.Drawing.PointF[] d, 
            bool IsUp, float baseptY)
        {
            // Output starts at index 1; FillWave writes the baseline start into index 0.
            int num = 1;
            int dir = 1;
            int i = 0;
            while (i < len)
            {
                // Points are copied side by side. When the wave crosses the baseline between
                // samples, an interpolated crossing is added, and the crossing sample is then
                // handled with the new side.
                if (s[i].Y != baseptY)
                {
                    dir = 1;
                    if (s[i].Y < baseptY)
                        dir = -1;
                    while (i < len)
                    {
                        if ((s[i].Y < baseptY && dir >= 0) || (s[i].Y > baseptY && dir <= 0))
                            break;
                        d[num++] = s[i++];
                    }
                    if (i >= len)
                        break;
                    if (s[i].Y == baseptY)
                    {
                        d[num++] = s[i++];
                    }
                    else
                    {
                        // Linear crossing, truncated to an integer X. From (10,20) to (14,40) on
                        // baseline 30, the slope gives X = 14 - 0.2 * 10 = 12, so the crossing is
                        // (12,30).
                        float c = (float)(s[i].X - s[i - 1].X) / (float)(s[i].Y - s[i - 1].Y);
                        d[num].X = (int)(s[i].X - c * (s[i].Y - baseptY));
                        d[num].Y = baseptY;
                        num++;
                    }
                }
                else
                    d[num++] = s[i++];
            }
            // Points on the unwanted side move onto the baseline. IsUp keeps those above it, with
            // smaller screen Y.
            dir = 1;
            if (IsUp)
                dir = -1;
            for (i = 1; i < num; i++)
            {
                if (dir * (d[i].Y - baseptY) < 0)
                    d[i].Y = baseptY;
            }
            return num - 1;
        }
        /// <summary>
        /// 从本地图像读取图像，根据图像路径读取图像对象
        /// </summary>
        /// <param name="imagePath"></param>
        public static BitmapImage GetImage(string imagePath)
        {
            // Returns null for a missing path.
            if (!File.Exists(imagePath))
            {
                return null;
            }
            // The bytes are read into memory first, and OnLoad decodes during EndInit, so the file
            // is not kept open. Freeze allows use from other threads.
            using (Stream stream = new MemoryStream(File.ReadAllBytes(imagePath)))
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                bitmap.Freeze();
                stream.Close();
                return bitmap;
            }
        }

        /// <summary>
        /// Returns null for a missing path. The whole file is read into memory first, so the file
        /// is not kept open once the copy is made.
        /// </summary>
        public static System.Drawing.Image GetDrawingImage(string imagePath)
        {
            if (!File.Exists(imagePath))
            {
                return null;
            }
            using (Stream stream = new MemoryStream(File.ReadAllBytes(imagePath)))
            using (System.Drawing.Image source = System.Drawing.Image.FromStream(stream))
            {
                // GDI+ reads an image from its stream until it is disposed, so the caller gets a copy
                // that holds its own pixels.
                System.Drawing.Image image = new System.Drawing.Bitmap(source);
                stream.Close();
                return image;
            }
        }
    }
}
