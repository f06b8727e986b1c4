/*
 * Colour tables for the gray and colour wave pictures: count rows, one a level, row 0 for no
 * amplitude (the background) and the last row for the strongest. Each row is
 * { alpha, R, G, B }: DrawImage and DigitalInterpolation copy columns 1..3 into a pixel's three
 * bytes in order, and the Rgb24 bitmaps they fill (DrawImage.CreateWriteableBitmap) read those
 * bytes as R, G, B (DigitalInterpolation names them r, g, b). Gray runs from light (near max) down to min in steps of
 * (max - min) / count, the same steps DigitalInterpolation.getGrayIndex uses to turn a gray
 * pixel back into a row; Jet runs dark blue, blue, cyan, yellow, red, dark red.
 */
using System;

namespace GarroRa
{
    /// <summary>
    /// 灰度图及彩色图的色表
    /// </summary>
    public class ColorMap
    {
        private int _count;
        private int _alpha;
        private int _max;
        private int _min;

        /// <param name="count">色阶数（行数）</param>
        /// <param name="alpha">透明度</param>
        /// <param name="max">最大灰度</param>
        /// <param name="min">最小灰度</param>
        public ColorMap(int count, int alpha, int max, int min)
        {
            _count = count;
            _alpha = alpha;
            _max = max;
            _min = min;
        }

        /// <summary>
        /// 彩色色表：深蓝 → 蓝 → 青 → 黄 → 红 → 深红
        /// </summary>
        public int[,] Jet()
        {
            int[,] map = new int[_count, 4];
            for (int i = 0; i < _count; i++)
            {
                double t = _count > 1 ? i * 1.0 / (_count - 1) : 0;
                map[i, 0] = _alpha;
                map[i, 1] = JetChannel(t, 3);   // R
                map[i, 2] = JetChannel(t, 2);   // G
                map[i, 3] = JetChannel(t, 1);   // B
            }
            return map;
        }

        /// <summary>
        /// 灰度色表：第 0 行最亮，最后一行为最小灰度
        /// </summary>
        public int[,] Gray()
        {
            int[,] map = new int[_count, 4];
            double step = _count > 0 ? (_max - _min) * 1.0 / _count : 0;
            for (int i = 0; i < _count; i++)
            {
                int gray = (int)(_min + (_count - 1 - i) * step + 0.5);
                map[i, 0] = _alpha;
                map[i, 1] = gray;
                map[i, 2] = gray;
                map[i, 3] = gray;
            }
            return map;
        }

        // channel: 1 - B, 2 - G, 3 - R
        private static int JetChannel(double t, int channel)
        {
            double v = 1.5 - Math.Abs(4 * t - channel);
            return (int)(Math.Max(0, Math.Min(1, v)) * 255 + 0.5);
        }
    }
}
