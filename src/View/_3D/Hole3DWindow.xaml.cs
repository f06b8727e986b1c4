/*
 * The 3-D view of the hole that the Show3D command opens. Each ring is one depth, a myEllipse whose
 * extents are the four profiles' hole lines at that depth (a1, a2: X and X'; b1, b2: Y and Y'); a
 * profile that is hidden or has no valid point there takes the value of its opposite profile, a
 * missing pair the mean of the other pair, and a depth with no value at all gives no ring. The
 * rings of the depth range (at first the export range) are spread over at most MaxRingCount rings,
 * normalized by Utility.GetNormalize to [-1, 1] (the two horizontal axes by the largest extent,
 * the vertical axis by the range, top up) and joined by Utility's rectangle faces and wireframes.
 * The frame lines take the colours of CFrameLinesColor: CutStartColor for the first band,
 * CutEndColor for the last, SelectedColor for the band that holds App.myAppFile.SelectedIndex, and
 * otherwise LowerColor or GreaterColor as the band's upper ring has an equivalent diameter below or
 * not below the design diameter (Experimentpara.HoleDiameter). Dragging with the left button turns
 * the camera about the vertical axis; the context menu picks another depth range (winInterception
 * in Show3D_Interception mode).
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace GarroRa.View._3D
{
    /// <summary>
    /// Hole3DWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Hole3DWindow : Window
    {
        //每圈的分段数
        private const int SegmentCount = 24;
        //最多绘制的圈数，深度多时均匀抽取
        private const int MaxRingCount = 100;

        private CFrameLinesColor _frameLinesColor = new CFrameLinesColor();
        //绘制的深度范围（下标）
        private int _headIndex = 0;
        private int _tailIndex = 0;
        private Point _lastMousePoint;

        public Hole3DWindow()
        {
            InitializeComponent();
            if (App.myAppFile != null && App.myAppFile.IsOpenFile)
            {
                App.myAppFile.GetExportDepthRange(out _headIndex, out _tailIndex);
                DrawHole();
            }
        }

        /// <summary>
        /// 绘制孔的三维图
        /// </summary>
        private void DrawHole()
        {
            //保留光源，清除原有的孔
            while (viewport.Children.Count > 1)
            {
                viewport.Children.RemoveAt(1);
            }

            List<myEllipse> rings = new List<myEllipse>();
            int ringCount = Math.Min(MaxRingCount, _tailIndex - _headIndex);
            for (int k = 0; k <= ringCount; ++k)
            {
                int index = ringCount == 0 ? _headIndex : _headIndex + (_tailIndex - _headIndex) * k / ringCount;
                myEllipse ring = GetEllipse(index);
                if (ring != null)
                {
                    rings.Add(ring);
                }
            }
            if (rings.Count < 2)
            {
                return;
            }

            double maxR = 0;
            foreach (myEllipse ring in rings)
            {
                maxR = Math.Max(maxR, Math.Max(Math.Max(ring.a1, ring.a2), Math.Max(ring.b1, ring.b2)));
            }
            double yMin = rings[rings.Count - 1].z;
            double yMax = rings[0].z;
            if (maxR <= 0 || yMin >= yMax)
            {
                return;
            }
            Point3D[][] pts = new Point3D[rings.Count][];
            for (int k = 0; k < rings.Count; ++k)
            {
                pts[k] = GetRingPoints(rings[k], maxR, yMin, yMax);
            }

            for (int k = 0; k + 1 < rings.Count; ++k)
            {
                Color lineColor = GetFrameLineColor(rings, k);
                for (int j = 0; j < SegmentCount; ++j)
                {
                    int j1 = (j + 1) % SegmentCount;
                    //外侧为正面：上圈 j、j+1，下圈 j+1、j
                    Utility.CreateRectangleFace(pts[k][j], pts[k][j1], pts[k + 1][j1], pts[k + 1][j], Colors.LightGray, viewport);
                    Utility.CreateWireframe(pts[k][j], pts[k][j1], pts[k + 1][j1], pts[k + 1][j], lineColor, viewport);
                }
            }
        }

        /// <summary>
        /// 一个深度的椭圆，四个剖面都没有数据时为 null
        /// </summary>
        private static myEllipse GetEllipse(int index)
        {
            double[] r = new double[4];
            for (int i = 0; i < 4; ++i)
            {
                ProfileDataCollections pdc = App.myAppFile.GetProfileDataByIndex(i);
                bool bVaild = pdc != null && pdc.Show && pdc.HoleLineLst != null && index < pdc.HoleLineLst.Count && pdc.HoleLineLst[index].IsVaild;
                r[i] = bVaild ? pdc.HoleLineLst[index].HoleLineM : -1;
            }
            //缺少的剖面取对面剖面的值，缺少一对时取另一对的平均值
            for (int i = 0; i < 4; ++i)
            {
                if (r[i] < 0)
                {
                    r[i] = r[i ^ 1];
                }
            }
            if (r[0] < 0)
            {
                r[0] = r[1] = (r[2] + r[3]) / 2;
            }
            if (r[2] < 0)
            {
                r[2] = r[3] = (r[0] + r[1]) / 2;
            }
            if (r[0] < 0)
            {
                return null;
            }
            myEllipse ellipse = new myEllipse() { a1 = r[0], a2 = r[1], b1 = r[2], b2 = r[3], deepIndex = index };
            ellipse.Depth = index * App.myAppFile.ShiftStep;
            ellipse.z = -ellipse.Depth;
            ellipse.dDiamter = 2 * Math.Sqrt(ellipse.CalcArea() / Math.PI);
            return ellipse;
        }

        /// <summary>
        /// 圈上的点，角度从 X 方向转向 Y 方向
        /// </summary>
        private static Point3D[] GetRingPoints(myEllipse ring, double maxR, double yMin, double yMax)
        {
            Point3D[] pts = new Point3D[SegmentCount];
            for (int j = 0; j < SegmentCount; ++j)
            {
                double angle = 2 * Math.PI * j / SegmentCount;
                double x = (Math.Cos(angle) >= 0 ? ring.a1 : ring.a2) * Math.Cos(angle);
                double y = (Math.Sin(angle) >= 0 ? ring.b1 : ring.b2) * Math.Sin(angle);
                pts[j] = Utility.GetNormalize(new Point3D(x, ring.z, y), -maxR, maxR, yMin, yMax, -maxR, maxR);
            }
            return pts;
        }

        /// <summary>
        /// 第 k 圈与第 k+1 圈之间线框的颜色
        /// </summary>
        private Color GetFrameLineColor(List<myEllipse> rings, int k)
        {
            int selected = App.myAppFile.SelectedIndex;
            if (k == 0)
            {
                return _frameLinesColor.CutStartColor;
            }
            if (k == rings.Count - 2)
            {
                return _frameLinesColor.CutEndColor;
            }
            if (selected >= rings[k].deepIndex && selected < rings[k + 1].deepIndex)
            {
                return _frameLinesColor.SelectedColor;
            }
            return rings[k].dDiamter < App.myAppFile.Experimentpara.HoleDiameter ? _frameLinesColor.LowerColor : _frameLinesColor.GreaterColor;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _lastMousePoint = e.GetPosition(this);
        }

        //左键拖动时绕竖直轴旋转
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Point pt = e.GetPosition(this);
            rotation.Angle -= (pt.X - _lastMousePoint.X) * 0.5;
            _lastMousePoint = pt;
        }

        /// <summary>
        /// 深度截取：重新选择绘制的深度范围
        /// </summary>
        private void InterceptionMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (App.myAppFile == null || !App.myAppFile.IsOpenFile)
            {
                return;
            }
            float shiftStep = App.myAppFile.ShiftStep;
            int nDepthCount = App.myAppFile.DeepCount();
            winInterception winDeepInterception = new winInterception(_headIndex * shiftStep, _tailIndex * shiftStep,
                (nDepthCount - 1) * shiftStep, winInterception.eInterceptionMode.Show3D_Interception);
            winDeepInterception.Owner = this;
            winDeepInterception.ShowInTaskbar = false;
            if (winDeepInterception.ShowDialog() == true)
            {
                float fStartDepth, fEndDepth;
                winDeepInterception.GetInterceptionDepthRange(out fStartDepth, out fEndDepth);
                int headIndex = (int)(fStartDepth / shiftStep + 0.5);
                int tailIndex = Math.Min((int)(fEndDepth / shiftStep + 0.5), nDepthCount - 1);
                if (headIndex < tailIndex)
                {
                    _headIndex = headIndex;
                    _tailIndex = tailIndex;
                    DrawHole();
                }
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            //移出视图，线框不再跟随每一帧
            viewport.Children.Clear();
        }
    }
}
