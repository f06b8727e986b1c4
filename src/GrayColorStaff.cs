/*
 * Draws a gray scale legend as ColorCount equal-width vertical bands across the control, getting
 * lighter from left to right. The three dependency properties are checked by static callbacks
 * before they are stored. OnPropertyChanged puts back a StartGray or EndGray that would cross the
 * other bound and otherwise asks for a redraw.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace GarroRa
{
    public class GrayColorStaff : System.Windows.Controls.Control
    {
        public static readonly DependencyProperty ColorCountProperty;
        public static readonly DependencyProperty StartGrayProperty ;
        public static readonly DependencyProperty EndGrayProperty ;

        #region ColorCount
        public int ColorCount
        {
            get
            {
                return (int)GetValue(ColorCountProperty);
            }
            set
            {
                SetValue(ColorCountProperty, value);
            }
        }
        #endregion

        #region StartGray
        public int StartGray
        {
            get
            {
                return (int)(GetValue(StartGrayProperty));
            }
            set
            {
                SetValue(StartGrayProperty, value);
            }
        }
        #endregion

        #region EndGray
        public int EndGray
        {
            get
            {
                return (int)GetValue(EndGrayProperty);
            }
            set 
            {
                SetValue(EndGrayProperty, value);
            }
        }
        #endregion
        #region 构造函数
        static GrayColorStaff()
        {
            // Defaults are 15 bands and gray limits of 1 and 255; a value that fails its callback
            // makes SetValue throw ArgumentException.
            GrayColorStaff.ColorCountProperty = DependencyProperty.Register("ColorCount", typeof(int), typeof(GrayColorStaff), new UIPropertyMetadata(15), new ValidateValueCallback(VaildateColorCount));
            GrayColorStaff.StartGrayProperty = DependencyProperty.Register("StartGray",typeof(int),typeof(GrayColorStaff),new UIPropertyMetadata(1),new ValidateValueCallback(VailateColrValue));
            GrayColorStaff.EndGrayProperty = DependencyProperty.Register("EndGray", typeof(int), typeof(GrayColorStaff), new UIPropertyMetadata(255), new ValidateValueCallback(VailateColrValue));
            // Overriding the default style key makes WPF look up a style keyed to this type
            // instead of the one for Control.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GrayColorStaff), new FrameworkPropertyMetadata(typeof(GrayColorStaff)));
        }
        #endregion
        #region 函数渲染
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            double width = this.ActualWidth;
            double height = this.ActualHeight;
            // With ColorCount 0, which validation allows, the loop draws nothing, so the division
            // result is never used.
            double averWidth = width / ColorCount;
            double averGray = (EndGray - StartGray) * 1.0 / ColorCount;
          
            for (int i = 0; i < ColorCount; i++)
            {
                // The shade is StartGray plus i times the step. Start 1, end 255 and 15 bands give
                // a step of 16.93, so the bands are 1, 18, 35, … 239.
                // The largest value stays at or below EndGray, so Convert.ToByte cannot overflow.
                byte pixelValue = Convert.ToByte(Math.Ceiling(StartGray + i * averGray));
                Color tmpcolor = Color.FromRgb(pixelValue,pixelValue,pixelValue);
                drawingContext.DrawRectangle(new SolidColorBrush(tmpcolor),null, new Rect(i * averWidth, 0, averWidth, ActualHeight));
                
            }
        }
        #endregion

        #region 处理不同自定义属性更改时的行为
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property.Name == "StartGray")
            {
                // A StartGray above EndGray is set back to the old value; that reset raises
                // another change, which passes this check and redraws.
                if ((int)e.NewValue > EndGray)
                {
                    StartGray = (int)e.OldValue;
                }
                else
                {
                    this.InvalidateVisual();
                }
            }
            else if (e.Property.Name == "EndGray")
            {
                if ((int)e.NewValue < StartGray)
                {
                    // Same rule in reverse: an EndGray below StartGray is set back to the old
                    // value.
                    EndGray = (int)e.OldValue;
                }
                else
                {
                    this.InvalidateVisual();
                }
            }
            else if (e.Property.Name == "ColorCount")
            {
                this.InvalidateVisual();
            }
        }
        #endregion
        /// <summary>
        /// Fixes the size at 120 by 30.
        /// </summary>
        private void Initialzed()
        {
            this.Height = 30.0;
            this.Width = 120.0;
        }

        #region 合法性值验证
        /// <summary>
        /// Gray limits must lie in 1–255, so 0 is rejected.
        /// </summary>
        private static bool VailateColrValue(object value)
        {
            int tmpval = (int)value;
            if (tmpval <= 0 || tmpval > 255)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Band count must lie in 0–25.
        /// </summary>
        private static bool VaildateColorCount(object value)
        {
            int tempVal = (int)value;
            if (tempVal < 0 || tempVal > 25)
            {
                return false;
            }
            return true;
        }
        #endregion

    }
}
