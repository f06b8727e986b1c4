/*
 * Draws a plan view of a section with four tube markers spaced 90 degrees apart around a circle or
 * inside a rectangle, rotated by the constructor's angle, with labels, the lines chosen by the
 * profile index and a north marker. All settings are fixed by the constructor. DrawPic renders the
 * diagram with WPF drawing into a new RenderTargetBitmap and can report the tube markers' bounding
 * boxes. DrawPic2 draws the same layout with GDI+ onto a caller's Graphics at an offset, with its
 * own sizes. Both place tubes with the same trigonometry, clip them to the rectangle the same way
 * and use AdjustTextPosByAngle to move each label off its tube.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Globalization;
namespace GarroRa
{
    public class DrawPilePic
    {
        private int _bmpW = 180;
        private int _bmpH = 180;
        private int _Angle;
        private int _HoleShapeIndex;
        private int _nShowProfileI = 2;
        private int _fontHeight = 12;
        private int _testShapeIndex;
       /// <summary>
       /// Approximate pi used for every degree-to-radian conversion in this class.
       /// </summary>
       private const double PI = 3.1415926;
        /// <summary>
        /// Stores all drawing settings. _holeI 0 selects a circular section and any other value a
        /// rectangle, while _profileI and _testShape choose which lines DrawPic and DrawPic2 draw.
        /// </summary>
        public DrawPilePic(int _angle, int W, int H, int _fontH,int _holeI,int _profileI, int _testShape)
        {
            _Angle = _angle;
            _bmpW = W;
            _bmpH = H;
            _HoleShapeIndex = _holeI;
            _nShowProfileI = _profileI;
            _fontHeight = _fontH;
            _testShapeIndex = _testShape;
        }

        public RenderTargetBitmap DrawPic(int lineWidth, Color clr_bk,Rect[] circleRts = null,bool IsRound = false)
        {
            // Margin reserved for labels, three font heights in total. Example: width 180 and font
            // height 12 give a section radius of (180 - 36) / 2 = 72, a tube radius of 5 and a
            // tube-centre radius of 67.
            double _BmpTextSize = this._fontHeight * 3;

            // Integer halves of the bitmap size, so an odd size rounds down.
            double X = this._bmpW / 2, Y = this._bmpH / 2;

            int _r = this._fontHeight / 2 - 1;
            int _soilRadius = (int)((this._bmpW - _BmpTextSize) / 2);
            int _csRadius = _soilRadius - _r;
            int _csRadiusY = _soilRadius - _r;

            int _WLkNum = 4;//4个声测管

            DrawingVisual drawVisual = new DrawingVisual();
            DrawingContext dc = drawVisual.RenderOpen();
            SolidColorBrush _clr_bk = new SolidColorBrush(clr_bk);
            if (IsRound)
            {
                dc.DrawRoundedRectangle(_clr_bk, null, new Rect(0, 0, _bmpW, this._bmpH),5,5);
            }
            else
            {
                dc.DrawRectangle(_clr_bk, null, new Rect(0, 0, _bmpW, this._bmpH));
            }
            _clr_bk = null;



            SolidColorBrush _soilbrush = new SolidColorBrush(Colors.White);
            _soilbrush.Freeze();
            Pen _soilpen = new Pen(new SolidColorBrush(Colors.Red), lineWidth);
            _soilpen.Freeze();
            // For the rectangle, the half-height becomes a quarter of the bitmap height (45 for
            // 180 pixels), and the outline adds the tube radius above and below.
            if (this._HoleShapeIndex == 0) DrawCircle(dc, X, Y, _soilRadius, _soilbrush, _soilpen);
            else
            {
                _csRadiusY = this._bmpH / 4;
                dc.DrawRectangle(_soilbrush, _soilpen, new Rect(X - _soilRadius, Y - _csRadiusY - _r, _soilRadius * 2, (_csRadiusY + _r) * 2));
            }

            double _angle = 360 / _WLkNum;
            Point _pt = new Point(X, Y);//圆心坐标
            Point[] ptlst = new Point[_WLkNum];
            //X方向是正北0位置
            string[] _txt = new string[] { "X", "Y", "X'", "Y'" };
            if (myAppVersionInfo.eVersionType.VER_SINGAPORE == myAppVersionInfo.AppVersionType)
            {
                _txt[0] = "X-Soil Face";    _txt[2] = "X'-Excavation Face";
            }
            // Tubes are first placed on a circle of the larger radius and then clipped to the
            // rectangle below; for the circular section both radii are equal.
            double _csradius = Math.Max(_csRadius,_csRadiusY);
            double _kx = 1,_b = 0;
            for (int i = 0; i < _WLkNum; i++)//点坐标
            {
                // The angle 90 - i * 90 + _Angle is measured from the left, so with _Angle 0 tubes
                // 0 to 3 land at top, left, bottom and right.
                double _ptX = X - _csradius * Math.Cos((90  - i * _angle + this._Angle) * PI / 180);
                double _ptY = _csradius * Math.Sin((90 - i * _angle + this._Angle) * PI / 180) * -1 + Y;

                // A tube that would lie beyond the rectangle's half-height slides along its line
                // from the centre until Y equals the edge; _kx is the X change per unit of Y.
                // Example: with _Angle 0, tube 0 at (X, Y - 67) moves to about (X, Y - 45) for a
                // half-height of 45.
                if (Math.Abs(_ptY - Y) > _csRadiusY)
                {
                    _kx = (_ptX - X) / (_ptY - Y);
                    _b = _ptX - _kx * _ptY;
                    if (Math.Sign(_ptY - Y) < 0)
                    {
                        _ptY = Y - _csRadiusY;
                    }
                    else _ptY = Y + _csRadiusY;
                    _ptX = _kx * _ptY + _b;
                }
                ptlst[i].X = _ptX;
                ptlst[i].Y = _ptY;

                this.DrawCircle(dc, _ptX, _ptY, _r, _soilbrush, _soilpen);

                // When given, circleRts receives each tube's bounding box and must hold at least
                // four entries.
                if (circleRts != null)
                {
                    circleRts[i].X = _ptX - _r;
                    circleRts[i].Y = _ptY - _r;
                    circleRts[i].Width = 2 * _r;
                    circleRts[i].Height = 2 * _r ;
                }

                FormattedText _txtFormat = this.DrawText(_txt[i]);

                // Labels sit on an ellipse just outside the tubes, built from the unclipped radii.
                _ptX = X - (_csRadius + _r) * Math.Cos((90 - i * _angle + this._Angle) * PI / 180);//文本右下角
                _ptY = (_csRadiusY + _r) * Math.Sin((90 - i * _angle + this._Angle) * PI / 180) * -1 + Y;

                // The label angle (_Angle + 360 - i * 90) % 360 picks the shift, and half the text
                // width is passed. With _Angle 0, tube 1 gives 270, so its label ends at the
                // anchor, left of the tube.
                this.AdjustTextPosByAngle(ref _ptX, ref _ptY, _txtFormat.Width / 2, _txtFormat.Height, ((int)(this._Angle + (360 - i * _angle))) % 360);//
                dc.DrawText(_txtFormat, new Point(_ptX, _ptY));
            }

            int nt1 = this._nShowProfileI;
            // The profile index selects the lines: 0 draws tubes 0 to 2; 1 draws 1 to 3; 2 and 6
            // draw both; 3 draws 0 to 2 and centre to 3; 4 draws 1 to 3 and centre to 0; 5 draws 1
            // to 3 and centre to 2. With test shape 1 and profile 2, tube 1 joins the centre
            // instead of tube 3. Other values draw no lines.
            if (nt1 == 1 || nt1 == 2 || nt1 == 4 || nt1 == 5 || nt1 == 6)//2-5示例断面1313线
            {
                if (this._testShapeIndex == 1 &&this._nShowProfileI == 2)//斜测1322线
                { 
                    dc.DrawLine(_soilpen, ptlst[1], _pt);
                }
                else dc.DrawLine(_soilpen, ptlst[1], ptlst[3]);
            }
            switch (nt1)
            {
                case 0:
                case 2:
                case 3:
                case 6: dc.DrawLine(_soilpen, ptlst[0], ptlst[2]); break;//2413线
                default: break;

            }

            if (nt1 == 3) dc.DrawLine(_soilpen, _pt, ptlst[3]);
            if (nt1 == 4) dc.DrawLine(_soilpen, _pt, ptlst[0]);
            if (nt1 == 5) dc.DrawLine(_soilpen, _pt, ptlst[2]);

            // North marker in the top-left corner.
            this.DrawTriangle(dc, Colors.Blue, Colors.Blue, 1, 1);
            // The drawing context must be closed before rendering so that its content is committed
            // to the visual.
            dc.Close();

            // Rendered at 96 DPI, so one drawing unit equals one pixel.
            RenderTargetBitmap _bmp = new RenderTargetBitmap(this._bmpW, this._bmpH, 96, 96, PixelFormats.Pbgra32);
            _bmp.Render(drawVisual);

            dc = null;
            drawVisual = null;
            _soilbrush = null;
            _soilpen = null;
            _txt = null;
            ptlst = null;
            return _bmp;
        }

        private void DrawCircle(DrawingContext dc, double x, double y, int radius, Brush _brush, Pen _pen)
        {
            dc.DrawEllipse(_brush, _pen, new Point(x, y), (double)radius, (double)radius);

        }

        private void DrawReport(DrawingContext dc, string s, int x, int y)
        {
            FormattedText _txtFormat = this.DrawText(s);
            dc.DrawText(_txtFormat, new Point(x, y));

        }
        private FormattedText DrawText(string s)
        {
            // Labels use en-US formatting, the default font family at _fontHeight size and the
            // system info text brush.
            return new FormattedText(s, new CultureInfo("en-US"), FlowDirection.LeftToRight, new Typeface(new FontFamily(), FontStyles.Normal, FontWeights.Normal, new FontStretch()), (double)this._fontHeight, SystemColors.InfoTextBrush);
        }

        /// <summary>
        /// Draws a filled arrowhead pointing up from (X + d, Y), where d is the font height, with a
        /// stem down to Y + 2d and a label beside it; the label text changes for one version type.
        /// Example: font height 12 gives an arrowhead about 6.9 pixels wide and 6 tall.
        /// </summary>
        private void DrawTriangle(DrawingContext dc, Color clr_fill, Color clr_border, double X, double Y)
        {
            double d = this._fontHeight;
            Point[] pt = new Point[5];
            pt[0].X = X + d;
            pt[0].Y = Y;
            pt[1].X = X + d + d * Math.Tan(30 * PI / 180) / 2;
            pt[1].Y = Y + d / 2;
            pt[2].X = X + d - d * Math.Tan(30 * PI / 180) / 2;
            pt[2].Y = Y + d / 2;
            pt[3] = pt[0];

            pt[4].X = pt[0].X;
            pt[4].Y = Y + d * 2;

            PathFigure pf = new PathFigure();
            pf.StartPoint = pt[0];
            // The point list repeats the apex, so the polyline closes the arrowhead before running
            // down the stem.
            PolyLineSegment pls = new PolyLineSegment(pt, true);
            pf.Segments.Add(pls);

            PathGeometry pg = new PathGeometry();
            pg.Figures.Add(pf);

            SolidColorBrush _brush = new SolidColorBrush(clr_fill);
            Pen _pen = new Pen(new SolidColorBrush(clr_border), 1);
            dc.DrawGeometry(_brush, _pen, pg);
            _pen = null;
            _brush = null;
            pg = null;
            pls = null;
            pf = null;

            string _text = "北";
            if (myAppVersionInfo.eVersionType.VER_SINGAPORE == myAppVersionInfo.AppVersionType)
            {
                _text = "N";
            }
            FormattedText _txtFormat = this.DrawText(_text);//
            double posX = pt[1].X, posY = pt[0].Y;

            dc.DrawText(_txtFormat, new Point(posX, posY));

            pt = null;
        }

        /// <summary>
        /// Moves a label anchor according to the quadrant of the angle; callers pass half the text
        /// width. 0 to 45 and 315 to 360 centre the text above the anchor, 45 to 135 shift it right
        /// by a quarter width, 135 to 225 centre it below, and 225 to 315 end it at the anchor.
        /// Negative angles are raised by 360 once, and values still outside 0 to 360 leave the
        /// anchor unchanged.
        /// </summary>
        private void AdjustTextPosByAngle(ref double X, ref double Y, double nTextW,
             double nTextH, int angle)
        {
            if (angle < 0) angle = 360 + angle;

            if (angle >= 0 && angle <= 45)
            {
                X = X - nTextW;//右下
                Y = Y - nTextH;

                return;
            }
            if (angle > 45 && angle <= 135)
            {
                X = X + nTextW / 2;//右上
                Y = Y - nTextH / 2;
                return;
            }

            if (angle > 135 && angle <= 225)
            {
                X = X - nTextW;//左上
                return;
            }
            if (angle > 225 && angle <= 315)
            {
                X = X - nTextW * 2;//左下
                Y = Y - nTextH / 2;
                return;
            }
            if (angle > 315 && angle <= 360)
            {
                X = X - nTextW;
                Y = Y - nTextH;
                return;
            }
        }

        /// <summary>
        /// GDI+ counterpart of DrawPic, drawn at offset (X, Y) onto the given Graphics. It uses a
        /// margin of three font heights, a fixed tube radius of 3, and an ellipse of _csRadius by
        /// _csRadiusY instead of the larger radius. Example: width 180 and font height 12 give a
        /// section radius of (180 - 24) / 2 - 12 = 66 and a tube radius of 63.
        /// </summary>
        public void DrawPic2(System.Drawing.Graphics graphics, int X, int Y)
        {

            double textsize = this._fontHeight * 2;

            double _x = this._bmpW / 2 + X, _y = this._bmpH / 2 + Y;

            int r = 3;
            int _soilRadius = (int)((this._bmpW - textsize) / 2 - _fontHeight);
            int _csRadius = _soilRadius - r;
            int _csRadiusY = _soilRadius - r;

            int WLkNum = 4;//4个声测管
            System.Drawing.Pen _soilpen = new System.Drawing.Pen(ShareElement.ConvertClr(System.Windows.Media.Colors.Red));


            if (this._HoleShapeIndex == 0) graphics.DrawEllipse(_soilpen, new System.Drawing.Rectangle((int)(_x - _soilRadius), (int)(_y -
                _soilRadius), _soilRadius * 2, _soilRadius * 2));
            else
            {
                _csRadiusY = this._bmpH / 4;
                graphics.DrawRectangle(_soilpen, new System.Drawing.Rectangle((int)(_x - _soilRadius), (int)(_y - _csRadiusY - r),
                     _soilRadius * 2, (_csRadiusY + r) * 2));
            }

            double _angle = 360 / WLkNum;
            System.Drawing.Point _pt = new System.Drawing.Point((int)_x, (int)_y);//圆心坐标
            System.Drawing.Point[] ptlst = new System.Drawing.Point[WLkNum];
            //X方向是正北0位置
            string[] _txt = new string[] { "X", "Y", "X'", "Y'" };
            System.Drawing.Font _font = new System.Drawing.Font("Times New Roman", (float)this._fontHeight);
            System.Drawing.SolidBrush _blackbrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);

            // Every label is positioned using the measured size of the letter X, whatever its
            // actual text.
            System.Drawing.SizeF _BmpTextSize = graphics.MeasureString("X", _font);
            double _kx = 1,_b = 0;
            for (int i = 0; i < WLkNum; i++)
            {
                double _ptX = _x - _csRadius * Math.Cos((90 - i * _angle + this._Angle) * PI / 180);
                double _ptY = _csRadiusY * Math.Sin((90 - i * _angle + this._Angle) * PI / 180) * -1 + _y;

                if (Math.Abs(_ptY - _y) > _csRadiusY)
                {
                    _kx = (_ptX - _x) / (_ptY - _y);
                    _b = _ptX - _kx * _ptY;
                    if (Math.Sign(_ptY - _y) < 0)
                    {
                        _ptY = _y - _csRadiusY;
                    }
                    else _ptY = _y + _csRadiusY;
                    _ptX = _kx * _ptY + _b;
                }
                // Tube centres are truncated to whole pixels, and these are the endpoints of the
                // profile lines.
                ptlst[i].X = (int)_ptX;
                ptlst[i].Y = (int)_ptY;
                graphics.DrawEllipse(_soilpen, new System.Drawing.Rectangle((int)(_ptX - r), (int)(_ptY - r), r * 2, r * 2));

                _ptX = _x - (_csRadius + r) * Math.Cos((90 - i * _angle + this._Angle) * PI / 180);//文本右下角
                _ptY = (_csRadiusY + r) * Math.Sin((90 - i * _angle + this._Angle) * PI / 180) * -1 + _y;

                this.AdjustTextPosByAngle(ref _ptX, ref _ptY, _BmpTextSize.Width / 2, _BmpTextSize.Height, (int)((this._Angle + (360 - i * _angle)) % 360));//
                graphics.DrawString(_txt[i], _font, _blackbrush, (float)_ptX, (float)(_ptY));//
            }

            int nt1 = this._nShowProfileI;

            if (nt1 == 1 || nt1 == 2 || nt1 == 4 || nt1 == 5 || nt1 == 6)
            {
                if (this._testShapeIndex == 1 && this._nShowProfileI == 2)//斜测1322
                { 
                    graphics.DrawLine(_soilpen, ptlst[1], _pt);
                }
                else graphics.DrawLine(_soilpen, ptlst[1], ptlst[3]);
            }
            switch (nt1)
            {
                case 0:
                case 2:
                case 3:
                case 6: graphics.DrawLine(_soilpen, ptlst[0], ptlst[2]); break;
                default: break;

            }

            if (nt1 == 3) graphics.DrawLine(_soilpen, _pt, ptlst[3]);
            if (nt1 == 4) graphics.DrawLine(_soilpen, _pt, ptlst[0]);
            if (nt1 == 5) graphics.DrawLine(_soilpen, _pt, ptlst[2]);

            System.Drawing.Color clr1 = ShareElement.ConvertClr(System.Windows.Media.Colors.Blue);
            // The north marker moves with the diagram's offset.
            this.DrawTriangle(graphics, clr1, 1 + X, 1 + Y, _font, _blackbrush);

            // The pen, font and brush created in this method are disposed here.
            _soilpen.Dispose();
            _soilpen = null;
            _txt = null;
            ptlst = null;
            _font.Dispose();
            _font = null;
            _blackbrush.Dispose();
            _blackbrush = null;

        }

        /// <summary>
        /// GDI+ arrowhead with d equal to twice the font height: a filled triangle with its apex at
        /// (X + d, Y), a stem down to Y + 1.5d, and a label that always uses the default text,
        /// unlike the WPF version.
        /// </summary>
        private void DrawTriangle(System.Drawing.Graphics graphics, System.Drawing.Color clr_fill, double X, double Y, System.Drawing.Font font, System.Drawing.SolidBrush fontBr)
        {
            System.Drawing.Point[] pt = new System.Drawing.Point[4];
            double d = this._fontHeight * 2;
            pt[0].X = (int)(X + d);
            pt[0].Y = (int)Y;
            pt[1].X = (int)(X + d + d * Math.Tan(30 * PI / 180) / 2);
            pt[1].Y = (int)(Y + d / 2);
            pt[2].X = (int)(X + d - d * Math.Tan(30 * PI / 180) / 2);
            pt[2].Y = (int)(Y + d / 2);
            pt[3] = pt[0];
            System.Drawing.SolidBrush _brush = new System.Drawing.SolidBrush(clr_fill);

            graphics.FillPolygon(_brush, pt);

            System.Drawing.Pen _pen = new System.Drawing.Pen(_brush);
            graphics.DrawLine(_pen, pt[0], new System.Drawing.Point(pt[0].X, (int)(Y + 1.5 * d)));//

            _pen.Dispose();
            _brush.Dispose();
            _brush = null;
            string _text = "北";
            System.Drawing.SizeF _BmpTextSize = graphics.MeasureString(_text, font);
            double posX = pt[1].X, posY = pt[0].Y;

            graphics.DrawString(_text, font, fontBr, (float)posX, (float)posY);

            pt = null;
        }


       
    }
}
