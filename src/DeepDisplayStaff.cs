/*
 * The wave-train staff of one profile (StaffNumber): every depth of the export range as one row,
 * drawn as DisplaySetting.DeepWaveMode says: Curve (1) by DrawImage.DrawCurvePic, Gray (2) and
 * MutliColor (3) by DrawImage.DrawGrayPic, whose DrawGray takes the colour map when the mode is 3;
 * any other mode is drawn gray, as WaveModeToDisplayTypeConvert falls back to Gray. The picture is
 * drawn again when UpdateView is set or the size changes; the selected depth (SelectedIndex,
 * absolute) is marked with a red line. A left click selects the depth under the mouse and raises
 * SelectedIndexChanged. MyBaseStaff and SingeWaveStaff register their routed events on this type.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GarroRa
{
    /// <summary>
    /// 波列图（一个剖面）
    /// </summary>
    public class DeepDisplayStaff : MyBaseStaff
    {
        //波列图
        private WriteableBitmap _deepBitmap = null;
        //导出范围的开始下标及深度数
        private int _headIndex = 0;
        private int _deepCount = 0;

        static DeepDisplayStaff()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DeepDisplayStaff), new FrameworkPropertyMetadata(typeof(DeepDisplayStaff)));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            drawingContext.DrawRectangle(new SolidColorBrush(Colors.WhiteSmoke), null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));
            if (_deepBitmap != null)
            {
                drawingContext.DrawImage(_deepBitmap, new Rect(0, 0, this.ActualWidth, this.ActualHeight));
                //选中的深度
                int row = SelectedIndex - _headIndex;
                if (row >= 0 && row < _deepCount)
                {
                    double H = row * this.ActualHeight / _deepCount;
                    drawingContext.DrawLine(new Pen(new SolidColorBrush(Colors.Red), 1), new Point(0, H), new Point(this.ActualWidth, H));
                }
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (_deepBitmap == null || _deepCount <= 0 || this.ActualHeight <= 0)
            {
                return;
            }
            int row = (int)(e.GetPosition(this).Y * _deepCount / this.ActualHeight + 0.5);
            if (row >= 0 && row < _deepCount)
            {
                _isleftpressed = true;
                SelectedIndex = row + _headIndex;
            }
        }

        /// <summary>
        /// 选择改变只重画标记线；UpdateView 或大小改变时重新生成波列图
        /// </summary>
        public override void DrawWriteableBitmap(RefreshStaffMetadataOptions option)
        {
            lock (_signalLock)
            {
                bool bRedraw = option == RefreshStaffMetadataOptions.OverrideAll || _deepBitmap == null
                    || _deepBitmap.PixelWidth != (int)this.ActualWidth || _deepBitmap.PixelHeight != (int)this.ActualHeight;
                base.DrawWriteableBitmap(option);
                if (bRedraw)
                {
                    DrawDeepWave();
                }
                this.InvalidateVisual();
            }
        }

        private void DrawDeepWave()
        {
            _deepBitmap = null;
            int width = (int)this.ActualWidth;
            int height = (int)this.ActualHeight;
            if (!IsDrawVaild() || StaffNumber < 0 || width == 0 || height == 0)
            {
                return;
            }
            int tailIndex;
            App.myAppFile.GetExportDepthRange(out _headIndex, out tailIndex);
            _deepCount = tailIndex - _headIndex + 1;
            if (_deepCount <= 0)
            {
                return;
            }
            if (App.DisplaySetting.DeepWaveMode == (int)DisplayType.Curve)
            {
                _deepBitmap = DrawImage.DrawCurvePic(App.myAppFile, StaffNumber, _headIndex, _deepCount, width, width, height);
            }
            else
            {
                _deepBitmap = DrawImage.DrawGrayPic(App.myAppFile, App.myAppFile.ShiftStep, StaffNumber, _headIndex, _deepCount, width, width, height);
            }
        }
    }
}
