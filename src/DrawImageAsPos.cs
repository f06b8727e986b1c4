/*
 * Draws depth-indexed measurement records into a WPF WriteableBitmap. Each public method locks the
 * bitmap, wraps its back buffer in a 24-bit GDI+ Bitmap, draws with GDI+, marks the whole image
 * dirty and unlocks. DrawCurvePic lays one waveform per record in horizontal rows, taking each
 * row's points from GetCurveLine. When the print settings ask for it, it then overlays a polyline
 * of the per-record HolelineT values through DrawVoiceT, which takes its own lock after the first
 * is released. DrawHoleLinePic plots HoleLineM against depth as one curve, and DrawGridPic draws a
 * table of record number, depth relative to a zero record and HoleLineM in thousandths. Scales,
 * gains and lengths come from the shared App settings, and even channel numbers mirror the
 * horizontal axis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Drawing;
using System.Drawing.Imaging;
namespace GarroRa
{
    public class DrawImageAsPos
    {
        /// <summary>
        /// Sample value treated as the zero line of a waveform: GetCurveLine plots each sample's
        /// distance from it, so a sample of 2048 sits exactly on its record's row line.
        /// </summary>
        private const int _basevalue = 2048;

        private const int _datamax = 4096;

        const int RangeCount = 15;

        /// <summary>
        /// 绘制波形
        /// </summary>
        /// <param name="ProfileData"></param>
        /// <param name="ChnnNum"></param>
        /// <param name="startDeepIndex"></param>
        /// <param name="Realdeepcount"></param>
        /// <param name="writerBitmap"></param>
        /// <param name="ImgWidth"></param>
        /// <param name="ImgHeigth"></param>
        /// <param name="drawRt"></param>
        public static void DrawCurvePic(ProfileDataCollections ProfileData, int ChnnNum, int startDeepIndex,
            int Realdeepcount, WriteableBitmap writerBitmap, int ImgWidth, int ImgHeigth, System.Windows.Int32Rect drawRt)
        {
            if (ProfileData == null || ProfileData.DataElementLst == null
                || ProfileData.DataElementLst.Count == 0) return;

            // Horizontal extent in samples is the ideal length for the current speed when that
            // exceeds the machine's sample length, otherwise the valid sample length. GetCurveLine
            // recomputes it the same way, so the two must stay in step.
            int nidealLen = App.myAppFile.IdealSampleLen(App.WaveHandleHelper.AdjustSpeed);

            //理论采样长度<机器采样长度
            nidealLen = nidealLen > App.myAppFile.Machinepara.SampleLen ? nidealLen : App.myAppFile.VaildSampleLen;
            // Delay in samples, rounded half up: a delay of 25.3 over an interval of 0.5 gives
            // (int)(50.6 + 0.5) = 51. It shifts every waveform right by that many samples, and the
            // scale below widens to make room.
            int maxSampleLen = (int)(App.myAppFile.GetMaxDelayTimeLength(ChnnNum) / App.myAppFile.Machinepara.Interval + 0.5);

            // Pixels per record row, e.g. a 600-pixel-high area showing 50 records gives 12 pixels
            // per row.
            double _deeppixelcount = drawRt.Height * 1.0 / Realdeepcount;
            // Pixels per sample across the whole horizontal extent, e.g. 800 pixels over 1000
            // ideal plus 600 delay samples gives 0.5 pixel per sample.
            float _pointpixelcount = drawRt.Width * 1.0f / (nidealLen + maxSampleLen);
            // The back buffer stays locked until after the GDI+ objects are disposed, because the
            // Bitmap below writes straight into that memory. The WriteableBitmap must hold 24-bit
            // pixels with this stride for the drawing to line up.
            writerBitmap.Lock();
            using (Bitmap waveBmp = new Bitmap(ImgWidth, ImgHeigth, writerBitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb,
               writerBitmap.BackBuffer))
            {
                using (Graphics graphics = Graphics.FromImage(waveBmp))
                {
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;//指定高速成图
                    graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
                    int ndealtalen = 0;
                    for (int i = startDeepIndex; i < startDeepIndex + Realdeepcount; i++)
                    {
                        // Records beyond the end of the list end the page early instead of
                        // throwing.
                        if (i >= ProfileData.DataElementLst.Count) break;
                        DataElement _dataEle = ProfileData.DataElementLst[i];
                        if (_dataEle.pDatas == null) continue;
                        // One point per 16-bit sample, since GetCurveLine reads pDatas as shorts
                        // and fills this array in place.
                        PointF[] ptlst = new PointF[Buffer.ByteLength(_dataEle.pDatas) / 2];

                        // The row comes from the record's own Number, not its list position, so a
                        // record whose Number falls outside 0..Realdeepcount (upper end inclusive)
                        // is skipped.
                        ndealtalen = _dataEle.Number - startDeepIndex;
                        if (!(ndealtalen <= Realdeepcount && ndealtalen >= 0)) continue;
                        GetCurveLine(_dataEle, ndealtalen, _deeppixelcount, _pointpixelcount, ChnnNum, drawRt.X, drawRt.Y, ref ptlst);
                        graphics.DrawLines(Pens.Black, ptlst);
                        ptlst = null;

                    }
                    graphics.Flush();
                }
            }
            // The whole image is marked dirty so WPF re-renders everything drawn while the buffer
            // was locked.
            writerBitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, ImgWidth, ImgHeigth));
            writerBitmap.Unlock();

            // The HolelineT overlay runs after this method's Unlock and takes its own lock and
            // dirty rectangle on the same bitmap.
            if (App.PrintContentInfo.IsPrintVoiceT)
            {
                DrawVoiceT(writerBitmap, ProfileData.HoleLineLst, ChnnNum, startDeepIndex,
                    Realdeepcount, ImgWidth, ImgHeigth, drawRt);
            }
        }
        /// <summary>
        /// 获取波形的坐标数据
        /// </summary>
        /// <param name="_dataEle"></param>
        /// <param name="_deepIndex"></param>
        /// <param name="_deeppixelcount"></param>
        /// <param name="_pointpixelcount"></param>
        /// <param name="ChnnNum"></param>
        /// <param name="startX"></param>
        /// <param name="startY"></param>
        /// <param name="ptlst"></param>
        public static void GetCurveLine(DataElement _dataEle, int _deepIndex, double _deeppixelcount,
            float _pointpixelcount, int ChnnNum, int startX, int startY, ref PointF[] ptlst)
        {
            short MaxValue = 0;
            int nStart = App.myAppFile.VaildSampleLen;
            int maxSampleLen = (int)(App.myAppFile.GetMaxDelayTimeLength(ChnnNum) / App.myAppFile.Machinepara.Interval + 0.5);
            // The largest sample from VaildSampleLen onward sets the amplitude scale. When the
            // lookup fails or that maximum is zero, the method returns without touching ptlst,
            // which also avoids a division by zero below.
            if (ShareElement.GetMaxValue(_dataEle.pDatas, nStart, ref MaxValue) == -1 || MaxValue == 0) return;//-1时出错

            //队列中装的不一定是2048点，存在成像质量优化为2倍，压缩取数
            //即committed队列中存储的数据点数是4096，优化时，数据点为2048点数据；而压缩时正相
            int nidealLen = App.myAppFile.IdealSampleLen(App.WaveHandleHelper.AdjustSpeed);
            nidealLen = nidealLen > App.myAppFile.Machinepara.SampleLen ? nidealLen : App.myAppFile.VaildSampleLen;
            double gainarea = App.DisplaySetting.GainArea;
            double gainvalue = App.DisplaySetting.GainValue;
            int nidealLenpos = nidealLen;
            // Pixels per unit of sample deviation, so a deviation of MaxValue spans gainarea rows.
            // Example: 12-pixel rows, MaxValue 400 and gainarea 2 give 0.06, so a sample of 2148
            // (100 above 2048) moves 6 pixels.
            float _radiuspixcount = Convert.ToSingle(_deeppixelcount * 1.0 / MaxValue * gainarea);
            int Nowi = 0;
            // IsReserveWave flips the sign so deviations are drawn in the opposite direction.
            int nback = App.DisplaySetting.IsReserveWave ? -1 : 1;


            foreach (short y in _dataEle.pDatas)
            {
                // Only reachable when the delay length is negative. Samples that would land before
                // the start are given X 0 or nidealLen (unscaled and without startX) and Y 0
                // instead of a plotted position.
                if (Nowi + maxSampleLen < 0)
                {
                    ptlst[Nowi].X = ChnnNum % 2 != 0 ? 0 : nidealLenpos;
                    ptlst[Nowi].Y = 0;
                    Nowi++;
                    continue;
                }
                float x = 0;
                // Odd channels run left to right and even channels mirror around nidealLen.
                // Example: nidealLen 1000, delay 200 and Nowi 100 give 300 * _pointpixelcount for
                // odd channels and 700 * _pointpixelcount for even ones.
                if (ChnnNum % 2 != 0)
                {
                    x = ((Nowi + maxSampleLen) * _pointpixelcount);
                }
                else
                {
                    x = ((nidealLenpos - (Nowi + maxSampleLen)) * _pointpixelcount);
                }
                double _dy = 0;
                // Saturation test: the deviation below 2048, with both gains applied, is compared
                // with 2048 * gainarea. Past that limit the point is clamped to a fixed offset of
                // 2048 * gainarea * _radiuspixcount from the row line, on the side given by the
                // deviation's sign. gainvalue enters only this test, not the plotted offset.
                if (((_basevalue - y)) * gainarea * gainvalue > 1.0 * _basevalue * gainarea)
                {
                    //增益饱和
                    if ((_basevalue - y) > 0)
                    {
                        _dy = _deepIndex * _deeppixelcount - nback * _basevalue * gainarea * _radiuspixcount;
                    }
                    else
                    {
                        _dy = _deepIndex * _deeppixelcount + nback * _basevalue * gainarea * _radiuspixcount;
                    }
                }
                else
                {
                    // Unclamped case: the row line is _deepIndex * _deeppixelcount, and the point
                    // moves by the deviation times the scale. Example: row 3 of 12 pixels, sample
                    // 2148, scale 0.06 and nback 1 give 36 - 6 = 30.
                    _dy = _deepIndex * _deeppixelcount - nback * (y - _basevalue) * _radiuspixcount;
                }
                // startX and startY shift the point from drawing-area coordinates into image
                // coordinates.
                ptlst[Nowi].X = Convert.ToSingle(x + startX);
                ptlst[Nowi].Y = Convert.ToSingle(_dy + startY);
                Nowi++;
            }
        }

        /// <summary>
        /// 绘制孔径曲线
        /// </summary>
        /// <param name="HoleLineLst"></param>
        /// <param name="ChnnNum"></param>
        /// <param name="writerBitmap"></param>
        /// <param name="ImgWidth"></param>
        /// <param name="ImgHeigth"></param>
        /// <param name="drawRt"></param>
        public static void DrawHoleLinePic(System.Collections.Generic.List<HoleLineData> HoleLineLst, int ChnnNum, WriteableBitmap writerBitmap, int ImgWidth, int ImgHeigth, System.Windows.Int32Rect drawRt)
        {
            if (HoleLineLst == null || HoleLineLst.Count == 0) return;
            //深度换算比例
            double _deepcount = App.myAppFile.Analysizeres.TestLength / drawRt.Height;
            // Radius units per pixel, never below 1, so the curve can be shrunk to fit MaxRadiu
            // into the width but is not stretched. Example: MaxRadiu 1600 over 800 pixels gives 2,
            // while MaxRadiu 400 gives 0.5, which the next line resets to 1, as it does when
            // MaxRadiu is 0.
            double _xcount = App.DisplaySetting.MaxRadiu / drawRt.Width;
            if (1.0 / _xcount > 1 || App.DisplaySetting.MaxRadiu == 0) _xcount = 1;

            writerBitmap.Lock();
            using (Bitmap waveBmp = new Bitmap(ImgWidth, ImgHeigth, writerBitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb,
              writerBitmap.BackBuffer))
            {
                using (Graphics graphics = Graphics.FromImage(waveBmp))
                {
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                    graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
                    int cntDepth = HoleLineLst.Count;
                    System.Drawing.PointF[] ptlst = new System.Drawing.PointF[cntDepth];
                    for (int i = 0; i < HoleLineLst.Count; i++)
                    {
                        if (i >= cntDepth) break;
                        float nholeLineM = HoleLineLst[i].HoleLineM;
                        // Smoothing averages each point with its neighbours from i - 1 to i + 1.
                        // The first point is left raw and the last averages only two values.
                        // Example: values 10, 12, 20 give 14 for the middle point.
                        if (App.WaveHandleHelper.IsSmooth && i > 0)//平滑处理
                        {

                            nholeLineM = 0;
                            int cnt = 0;
                            for (int j = i - 1; j <= i + 1 && j < HoleLineLst.Count; j++)
                            {
                                nholeLineM += HoleLineLst[j].HoleLineM;
                                cnt++;
                            }
                            if (cnt > 0) nholeLineM /= cnt;
                            else nholeLineM = HoleLineLst[i].HoleLineM;
                        }

                        // The value is scaled first, then even channels are mirrored within the
                        // drawing width, and only then is everything shifted by the area's left
                        // edge; changing this order moves the mirror axis.
                        ptlst[i].X = System.Convert.ToSingle(nholeLineM / _xcount);

                        ptlst[i].Y = System.Convert.ToSingle(HoleLineLst[i].DeepValue / _deepcount + drawRt.Y);//绘制曲线的Y坐标

                        if (ChnnNum % 2 == 0) ptlst[i].X = drawRt.Width - ptlst[i].X;//反转X坐标的位置

                        ptlst[i].X += drawRt.X;
                    }
                    // DrawLines needs at least two points, so a single record draws no curve.
                    if (cntDepth > 1) graphics.DrawLines(Pens.Black, ptlst);

                    // The depth of the last record is printed with two decimals at the curve's
                    // last point.
                    if (App.PrintContentInfo.IsCurveBottom)
                    {
                        string v = HoleLineLst[cntDepth - 1].DeepValue.ToString("0.00");
                        using (Font font2 = new System.Drawing.Font("SimSun", 16))
                        {
                            graphics.DrawString(v, font2, Brushes.Black, ptlst[cntDepth - 1]);
                        }
                    }
                    ptlst = null;
                    graphics.Flush();
                }
            }
            writerBitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, ImgWidth, ImgHeigth));
            writerBitmap.Unlock();
        }

        /// <summary>
        /// 绘声时曲线上绘制声时线
        /// </summary>
        /// <param name="writerBitmap"></param>
        /// <param name="holelineLst"></param>
        /// <param name="ChnnNum"></param>
        /// <param name="startDeepIndex"></param>
        /// <param name="Realdeepcount"></param>
        /// <param name="ImgWidth"></param>
        /// <param name="ImgHeigth"></param>
        /// <param name="drawRt"></param>
        private static void DrawVoiceT(WriteableBitmap writerBitmap, List<HoleLineData> holelineLst, int ChnnNum, int startDeepIndex,
            int Realdeepcount, int ImgWidth, int ImgHeigth, System.Windows.Int32Rect drawRt)
        {
            writerBitmap.Lock();
            using (Bitmap waveBmp = new Bitmap(ImgWidth, ImgHeigth, writerBitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb,
              writerBitmap.BackBuffer))
            {
                using (Graphics graphics = Graphics.FromImage(waveBmp))
                {
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                    graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;

                    // Samples per pixel across the machine sample length; HolelineT divided by it
                    // gives the pixel offset. This scale does not include the delay and ideal
                    // length used by DrawCurvePic.
                    double _widthcount = App.myAppFile.Machinepara.SampleLen * 1.0 / drawRt.Width;
                    // Records per pixel vertically, so Y follows each entry's Num relative to
                    // startDeepIndex.
                    double _deepcount = Realdeepcount * 1.0 / drawRt.Height;
                    // Point count is the number of entries left from startDeepIndex, capped at
                    // Realdeepcount and floored at 0. Example: 120 entries starting at index 100
                    // with 50 rows give 20 points.
                    int _ptlen = holelineLst.Count - startDeepIndex;
                    _ptlen = _ptlen > Realdeepcount ? Realdeepcount : _ptlen;
                    _ptlen = _ptlen < 0 ? 0 : _ptlen;
                    PointF[] ptlst = new PointF[_ptlen];
                    for (int i = startDeepIndex; i < startDeepIndex + _ptlen; i++)
                    {
                        if (i >= holelineLst.Count) break;
                        float X = Convert.ToSingle((holelineLst[i].HolelineT / _widthcount));
                        // 按左右声测管反转位置
                        if (ChnnNum % 2 == 0)
                        {
                            X = drawRt.Width - X;
                        }

                        float Y = Convert.ToSingle((holelineLst[i].Num - startDeepIndex) / _deepcount);
                        ptlst[i - startDeepIndex].X = X + drawRt.X;
                        ptlst[i - startDeepIndex].Y = Y + drawRt.Y;

                    }
                    // The pen uses the configured colour and the print line width, and it is
                    // disposed with its brush once drawn.
                    SolidBrush brushvoicet = new System.Drawing.SolidBrush(ShareElement.ConvertClr(App.DisplaySetting.ClrVoiceT));
                    Pen Penvoicet = new System.Drawing.Pen(brushvoicet, (float)App.PrintContentInfo.LineWidth);
                    if (_ptlen > 1) graphics.DrawLines(Penvoicet, ptlst);
                    ptlst = null;
                    Penvoicet.Dispose();
                    brushvoicet.Dispose();
                    Penvoicet = null;
                }
            }
            writerBitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, ImgWidth, ImgHeigth));
            writerBitmap.Unlock();
        }

        /// <summary>
        /// 绘制检测结论表图片
        /// </summary>
        /// <param name="ProFileData"></param>
        /// <param name="zeroIndex">零点位置</param>
        /// <param name="startDeepIndex">记录开始深度位置</param>
        /// <param name="Realdeepcount">绘制的记录数量</param>
        /// <param name="Name"></param>
        /// <param name="writerBitmap"></param>
        /// <param name="ImgWidth"></param>
        /// <param name="ImgHeigth"></param>
        /// <param name="drawRt"></param>
        /// <param name="bFirstPage"></param>
        public static void DrawGridPic(ProfileDataCollections ProFileData, int zeroIndex, int startDeepIndex,
            int Realdeepcount, string Name, WriteableBitmap writerBitmap, int ImgWidth, int ImgHeigth, System.Windows.Int32Rect drawRt, bool bFirstPage = false)
        {
            if (ProFileData == null) return;
            System.Collections.Generic.List<HoleLineData> holelineLst = ProFileData.HoleLineLst;
            if (holelineLst == null || holelineLst.Count == 0) return;

            //复位了额外的2行作为固定的头部模块
            int nRowCnt = App.PrintContentInfo.IsPrintHeader && bFirstPage ? 10 : 3;
            // Row height is the drawing height shared by the records plus the fixed rows. Example:
            // 900 pixels, 27 records and 3 fixed rows give 30 pixels.
            float _deepcount = drawRt.Height * 1.0f / (Realdeepcount + nRowCnt);
            // Font size is 75 % of a row in pixels, converted to points at 96 DPI with integer
            // maths: (int)(900 * 0.75 / 30) = 22, then 22 * 72 / 96 = 16.
            int nfontSize = (int)(drawRt.Height * 0.75 / (Realdeepcount + nRowCnt)) * 72 / 96;
            // Three equal columns.
            float _widthcount = drawRt.Width * 1.0f / 3;
            float posx = drawRt.X;
            float posy = drawRt.Y;
            string[] text = { "测点", "检测深度(m)", "实测孔(槽)径(m)" };
            writerBitmap.Lock();
            using (Bitmap graphBmp = new Bitmap(ImgWidth, ImgHeigth, writerBitmap.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format24bppRgb,
              writerBitmap.BackBuffer))
            {
                using (Graphics graphics = Graphics.FromImage(graphBmp))
                {
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                    graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;

                    System.Drawing.Pen p = System.Drawing.Pens.Black;
                    Brush fontBrush = Brushes.Black;
                    Font fontgrid = new System.Drawing.Font("SimSun", nfontSize);
                    SizeF _textsize = graphics.MeasureString(Name, fontgrid);
                    // The title Name is centred horizontally in the first row, and posy then moves
                    // below it.
                    graphics.DrawString(Name, fontgrid, fontBrush, new System.Drawing.Point((int)(drawRt.X + (drawRt.Width - _textsize.Width) / 2), drawRt.Y));
                    posy += _deepcount;
                    //绘制最外框
                    DrawImage.DrawHalfBorder(graphics, posx, posy, posx + drawRt.Width, posy + drawRt.Height, p, true);

                    // The first page, with headers enabled, gets a two-row header whose first cell
                    // has no text, then one row each for the maximum, minimum and average values.
                    if (App.PrintContentInfo.IsPrintHeader && bFirstPage)
                    {
                       for (int i = 0; i < 3; i++)
                       {
                           if (i < 2) DrawImage.DrawHalfBorder(graphics, posx, posy, posx + _widthcount, posy + _deepcount * 2, p, false);
                           else DrawImage.DrawHalfBorder(graphics, posx, posy, drawRt.X + drawRt.Width, posy + _deepcount * 2, p, false);
                           if (i > 0) DrawImage.DrawMyString(graphics, text[i], posx, posy, _widthcount, _deepcount, fontgrid, fontBrush);
                           posx += _widthcount;
                       }
                       string[] nstyle = { "0.00", "0.000", "0.0" };
                       posy += _deepcount * 2;
                       string[] text2 = { "最大值", "最小值", "平均值" };
                       for (int i = 0; i < 3; i++)
                       {
                           //标记列
                           posx = drawRt.X;
                           DrawImage.DrawHalfBorder(graphics, posx, posy, posx + _widthcount, posy + _deepcount, p, false);
                           DrawImage.DrawMyString(graphics, text2[i], posx, posy, _widthcount, _deepcount, fontgrid, fontBrush);
                           for (int j = 0; j < 2; j++)
                           {
                               posx += _widthcount;
                               string text3 = "";
                               switch (i)
                               {
                                   case 0:

                                       // Column j = 0 reads VoiceAD[3] with two decimals and
                                       // column j = 1 reads VoiceAD[1] with three, so VoiceAD
                                       // needs at least four entries.
                                       float _precalval = ProFileData.VoiceAD[(1 - j) * 2 + 1].MaxValue;
                                       text3 = _precalval.ToString(nstyle[j]);
                                       break;
                                   case 1:
                                       _precalval = ProFileData.VoiceAD[(1 - j) * 2 + 1].MinValue;
                                       text3 = _precalval.ToString(nstyle[j]);
                                       break;
                                   case 2:

                                       _precalval = ProFileData.VoiceAD[(1 - j) * 2 + 1].AvgValue;
                                       text3 = _precalval.ToString(nstyle[j]);
                                       break;
                                   default:
                                       text3 = "";
                                       break;
                               }
                               if (j < 2) DrawImage.DrawHalfBorder(graphics, posx, posy, posx + _widthcount, posy + _deepcount, p, false);
                               else DrawImage.DrawHalfBorder(graphics, posx, posy, drawRt.X + drawRt.Width, posy + _deepcount, p, false);
                               DrawImage.DrawMyString(graphics, text3, posx, posy, _widthcount, _deepcount, fontgrid, fontBrush);
                           }
                           posy += _deepcount;
                       }
                   }
                    // The column header is drawn on every page, two rows tall, with its text
                    // lowered by half the title's measured height.
                    posx = drawRt.X;
                    //绘制抬头
                    for (int i = 0; i < 3; i++)
                    {
                        if (i < 2) DrawImage.DrawHalfBorder(graphics, posx, posy, posx + _widthcount, posy + _deepcount * 2, p, false);
                        else DrawImage.DrawHalfBorder(graphics, posx, posy, drawRt.X + drawRt.Width, posy + _deepcount * 2, p, false);
                         DrawImage.DrawMyString(graphics, text[i], posx, posy + _textsize.Height / 2, _widthcount, _deepcount, fontgrid, fontBrush);
                        posx += _widthcount;
                    }
                    posy += _deepcount * 2;
                    //绘制表格主体
                    int nGroupRow = App.PrintContentInfo.GroupRow;//表格分组行数绘制
                    // Depths are shown relative to the record at zeroIndex, which must be a valid
                    // index into the list.
                    float zeroValue = holelineLst[zeroIndex].DeepValue;
                    for (int i = 0, j = startDeepIndex; i < Realdeepcount && j < holelineLst.Count; i++, j++)
                    {
                        // A null entry still uses up one of the Realdeepcount slots but does not
                        // advance posy, so the next record takes its row.
                        HoleLineData nowdata = holelineLst[j]; if (nowdata == null) continue;
                        posx = drawRt.X;
                        //序列号
                        DrawImage.DrawHalfBorder(graphics, posx, posy, posx + _widthcount, posy + _deepcount, p, false);
                        string showtext = nowdata.Num.ToString();
                        DrawImage.DrawMyString(graphics, showtext, posx, posy, _widthcount, _deepcount, fontgrid, fontBrush);
                        posx += _widthcount;
                        //深度
                        DrawImage.DrawHalfBorder(graphics, posx, posy, posx + _widthcount, posy + _deepcount, p, false);
                        float deepcal = nowdata.DeepValue - zeroValue;
                        showtext = deepcal.ToString("0.00");
                        DrawImage.DrawMyString(graphics, showtext, posx, posy, _widthcount, _deepcount, fontgrid, fontBrush);

                        posx += _widthcount;
                        //孔径
                        DrawImage.DrawHalfBorder(graphics, posx, posy, posx + _widthcount, posy + _deepcount, p, false);
                        // HoleLineM is divided by 1000 and shown with three decimals, e.g. 1234
                        // prints as 1.234.
                        float holewall = nowdata.HoleLineM / 1000;
                        showtext = holewall.ToString("0.000");
                        DrawImage.DrawMyString(graphics, showtext, posx, posy, _widthcount, _deepcount, fontgrid, fontBrush);
                        posy += _deepcount;

                        // After every GroupRow records, a separator line is drawn 2 pixels above
                        // the next row. GroupRow must not be 0, because it is the modulo divisor.
                        if ((i + 1) % nGroupRow == 0)
                        {
                            graphics.DrawLine(p, new PointF(drawRt.X, posy - 2), new PointF(drawRt.X + drawRt.Width, posy - 2));
                        }
                    }
                    // Only the font created here is disposed; the pen and brush are shared stock
                    // objects.
                    fontgrid.Dispose();

                    graphics.Flush();
                }
            }
            writerBitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, ImgWidth, ImgHeigth));
            writerBitmap.Unlock();

        }
    }
}
