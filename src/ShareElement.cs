/*
 * SKELETON (lead): compile surface only; the helpers issue fills every body.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace GarroRa
{
    /// <summary>
    /// 共用的工具方法
    /// </summary>
    public static class ShareElement
    {
        public static void ShowPromptMessage(string msg) { throw new NotImplementedException("skeleton"); }

        public static IxremexMessageBoxResult ShowQuesitionMessage(string msg) { throw new NotImplementedException("skeleton"); }

        public static bool IsValid(DependencyObject o) { throw new NotImplementedException("skeleton"); }

        public static void UpdateTargetData(DependencyObject target, DependencyProperty dp, bool b) { throw new NotImplementedException("skeleton"); }

        public static int GetMaxValue(short[] data, int len, ref short max) { throw new NotImplementedException("skeleton"); }

        public static short GetMaxValue(short[] data, int len, int start, bool abs) { throw new NotImplementedException("skeleton"); }

        public static int GetMaxValue(float[] data, int len, ref float max) { throw new NotImplementedException("skeleton"); }

        public static int GetMaxValue(double[] data, int len, ref double max) { throw new NotImplementedException("skeleton"); }

        public static double GetAbsMaxValue(double[] data, int len, int start) { throw new NotImplementedException("skeleton"); }

        public static System.Drawing.Color ConvertClr(Color c) { throw new NotImplementedException("skeleton"); }

        public static void EmptyDirectory(string dir, bool deleteSelf = false) { throw new NotImplementedException("skeleton"); }

        public static double MeasureStringHeight(string text, float size, string font, double width) { throw new NotImplementedException("skeleton"); }

        public static double MeasureStringWidth(string text, float size, string font) { throw new NotImplementedException("skeleton"); }

        public static string GenerateBlankString(float size, string font, double width) { throw new NotImplementedException("skeleton"); }

        public static FormattedText GetFormattedText(string text, double size, string font, FlowDirection dir) { throw new NotImplementedException("skeleton"); }

        public static int MeasureLineCount(string text, float size, string font, double width) { throw new NotImplementedException("skeleton"); }

        public static int RomanToDec(string s) { throw new NotImplementedException("skeleton"); }

        public static string DecToRoman(int n) { throw new NotImplementedException("skeleton"); }

        public static bool IsIntegralMultiple(double value, int unit) { throw new NotImplementedException("skeleton"); }
    }
}
