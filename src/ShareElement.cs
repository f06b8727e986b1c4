/*
 * Shared helpers called from many windows and drawing classes: modal prompt and question boxes
 * (OK answers Result_Ok, Cancel or closing answers Result_Cancel), a validation check over a
 * window's logical tree, pushing a bound value to its source, maxima of sample arrays (the int
 * overloads give the index of the maximum, or -1 for no data), WPF to GDI+ colour conversion
 * for drawing with GDI+ into the Rgb24 bitmaps of the views (red and blue swapped, see ConvertClr),
 * emptying a folder (optionally removing it), text measured in a font at a pixel size, integrity
 * levels as Roman numerals (I..IV) and an integral-multiple test for the ruler grid.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace GarroRa
{
    /// <summary>
    /// 共用的工具方法
    /// </summary>
    public static class ShareElement
    {
        #region 对话框

        /// <summary>
        /// 模态提示框
        /// </summary>
        public static void ShowPromptMessage(string msg)
        {
            MessageBox.Show(msg, App.sAppName, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// 模态询问框：确定返回 Result_Ok，取消或关闭返回 Result_Cancel
        /// </summary>
        public static IxremexMessageBoxResult ShowQuesitionMessage(string msg)
        {
            MessageBoxResult res = MessageBox.Show(msg, App.sAppName, MessageBoxButton.OKCancel, MessageBoxImage.Question);
            return res == MessageBoxResult.OK ? IxremexMessageBoxResult.Result_Ok : IxremexMessageBoxResult.Result_Cancel;
        }

        #endregion

        #region 绑定

        /// <summary>
        /// 逻辑树上所有元素的绑定都没有验证错误时返回 true
        /// </summary>
        public static bool IsValid(DependencyObject o)
        {
            return !Validation.GetHasError(o) &&
                LogicalTreeHelper.GetChildren(o).OfType<DependencyObject>().All(IsValid);
        }

        /// <summary>
        /// bSaveAndValidate 为 true 时把控件上的值写回数据源，否则用数据源刷新控件
        /// </summary>
        public static void UpdateTargetData(DependencyObject target, DependencyProperty dp, bool bSaveAndValidate)
        {
            BindingExpression be = BindingOperations.GetBindingExpression(target, dp);
            if (be == null)
            {
                return;
            }

            if (bSaveAndValidate)
            {
                be.UpdateSource();
            }
            else
            {
                be.UpdateTarget();
            }
        }

        #endregion

        #region 最大值

        /// <summary>
        /// 前 len 个数据的最大值，返回其位置；没有数据时返回 -1
        /// </summary>
        public static int GetMaxValue(short[] data, int len, ref short max)
        {
            return IndexOfMax(data, len, ref max);
        }

        /// <summary>
        /// 从 start 开始 len 个数据的最大值（abs 为 true 时取绝对值的最大值）；没有数据时为 0
        /// </summary>
        public static short GetMaxValue(short[] data, int len, int start, bool abs)
        {
            if (data == null || start < 0)
            {
                return 0;
            }

            int end = Math.Min(start + len, data.Length);
            int max = start < end ? (abs ? Math.Abs((int)data[start]) : data[start]) : 0;
            for (int i = start + 1; i < end; i++)
            {
                int value = abs ? Math.Abs((int)data[i]) : data[i];
                if (value > max)
                {
                    max = value;
                }
            }
            return (short)Math.Min(max, short.MaxValue);
        }

        /// <summary>
        /// 前 len 个数据的最大值，返回其位置；没有数据时返回 -1
        /// </summary>
        public static int GetMaxValue(float[] data, int len, ref float max)
        {
            return IndexOfMax(data, len, ref max);
        }

        /// <summary>
        /// 前 len 个数据的最大值，返回其位置；没有数据时返回 -1
        /// </summary>
        public static int GetMaxValue(double[] data, int len, ref double max)
        {
            return IndexOfMax(data, len, ref max);
        }

        private static int IndexOfMax<T>(T[] data, int len, ref T max) where T : IComparable<T>
        {
            len = data == null ? 0 : Math.Min(len, data.Length);
            if (len <= 0)
            {
                return -1;
            }

            int index = 0;
            for (int i = 1; i < len; i++)
            {
                if (data[i].CompareTo(data[index]) > 0)
                {
                    index = i;
                }
            }
            max = data[index];
            return index;
        }

        /// <summary>
        /// 从 start 开始 len 个数据的绝对值的最大值；没有数据时为 0
        /// </summary>
        public static double GetAbsMaxValue(double[] data, int len, int start)
        {
            double max = 0;
            if (data == null || start < 0)
            {
                return max;
            }

            int end = Math.Min(start + len, data.Length);
            for (int i = start; i < end; i++)
            {
                if (Math.Abs(data[i]) > max)
                {
                    max = Math.Abs(data[i]);
                }
            }
            return max;
        }

        #endregion

        /// <summary>
        /// WPF 颜色转换为 GDI+ 颜色，用于在 Rgb24 的 WriteableBitmap 缓冲区上用 GDI+（Format24bppRgb）绘制：
        /// GDI+ 按 B、G、R 的顺序写字节，而 Rgb24 按 R、G、B 读，所以交换红、蓝分量，显示出的才是原来的颜色
        /// </summary>
        public static System.Drawing.Color ConvertClr(Color c)
        {
            return System.Drawing.Color.FromArgb(c.A, c.B, c.G, c.R);
        }

        /// <summary>
        /// 清空文件夹中的文件及子文件夹，bDeleteSelf 为 true 时连文件夹一起删除；文件夹不存在时不处理
        /// </summary>
        public static void EmptyDirectory(string dir, bool bDeleteSelf = false)
        {
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
            {
                return;
            }

            if (bDeleteSelf)
            {
                Directory.Delete(dir, true);
                return;
            }

            foreach (string file in Directory.GetFiles(dir))
            {
                File.Delete(file);
            }
            foreach (string sub in Directory.GetDirectories(dir))
            {
                Directory.Delete(sub, true);
            }
        }

        #region 文字测量（字号为像素）

        public static FormattedText GetFormattedText(string text, double size, string font, FlowDirection dir)
        {
            return new FormattedText(text ?? "", CultureInfo.GetCultureInfo("zh-cn"), dir,
                new Typeface(font), size, Brushes.Black);
        }

        /// <summary>
        /// 按宽度 width 自动换行后的文字高度
        /// </summary>
        public static double MeasureStringHeight(string text, float size, string font, double width)
        {
            FormattedText ft = GetFormattedText(text, size, font, FlowDirection.LeftToRight);
            if (width > 0)
            {
                ft.MaxTextWidth = width;
            }
            return ft.Height;
        }

        /// <summary>
        /// 单行文字宽度（含末尾空格）
        /// </summary>
        public static double MeasureStringWidth(string text, float size, string font)
        {
            return GetFormattedText(text, size, font, FlowDirection.LeftToRight).WidthIncludingTrailingWhitespace;
        }

        /// <summary>
        /// 宽度不超过 width 的空格串
        /// </summary>
        public static string GenerateBlankString(float size, string font, double width)
        {
            double dBlankWidth = MeasureStringWidth(" ", size, font);
            if (dBlankWidth <= 0 || width <= 0)
            {
                return "";
            }
            return new string(' ', (int)(width / dBlankWidth));
        }

        /// <summary>
        /// 按宽度 width 自动换行后的行数
        /// </summary>
        public static int MeasureLineCount(string text, float size, string font, double width)
        {
            double dLineHeight = MeasureStringHeight("0", size, font, 0);
            double dHeight = MeasureStringHeight(text, size, font, width);
            return Math.Max(1, (int)Math.Round(dHeight / dLineHeight));
        }

        #endregion

        #region 罗马数字（完整性类别 I..IV）

        private static readonly int[] RomanValues = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        private static readonly string[] RomanSymbols = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

        /// <summary>
        /// 罗马数字转换为整数；空串或不是罗马数字时返回 0
        /// </summary>
        public static int RomanToDec(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return 0;
            }

            string roman = s.Trim().ToUpperInvariant();
            int value = 0;
            int pos = 0;
            for (int i = 0; i < RomanValues.Length && pos < roman.Length; i++)
            {
                while (string.CompareOrdinal(roman, pos, RomanSymbols[i], 0, RomanSymbols[i].Length) == 0)
                {
                    value += RomanValues[i];
                    pos += RomanSymbols[i].Length;
                }
            }

            // 只接受规范写法（与 DecToRoman 的结果相同）
            if (pos != roman.Length || DecToRoman(value) != roman)
            {
                return 0;
            }
            return value;
        }

        /// <summary>
        /// 整数转换为罗马数字；小于 1 时返回空串（未选择类别）
        /// </summary>
        public static string DecToRoman(int n)
        {
            string roman = "";
            for (int i = 0; i < RomanValues.Length; i++)
            {
                while (n >= RomanValues[i])
                {
                    roman += RomanSymbols[i];
                    n -= RomanValues[i];
                }
            }
            return roman;
        }

        #endregion

        /// <summary>
        /// value 是否为 unit 的正整数倍
        /// </summary>
        public static bool IsIntegralMultiple(double value, int unit)
        {
            if (unit <= 0)
            {
                return false;
            }

            double times = value / unit;
            return times >= 1 - 1e-6 && Math.Abs(times - Math.Round(times)) < 1e-6;
        }
    }
}
