/*
 * Applies two in-place filters to images stored as packed 3-byte pixels: a square-window median
 * filter and a gradient-based darkening filter that can also map output through a color table. The
 * byte-array MedFilt and Sharpe reach pixels through getPixel and getPixel2, which clamp row and
 * column into the image. The WriteableBitmap MedFilt does the same median work through
 * System.Drawing pixel access. Both median versions sort only the first window of each row, then
 * slide a 256-bin histogram one column at a time. SetColorPara sets the fields that Sharpe and
 * getGrayIndex read, so it must be called before Sharpe for color output to take effect.
 */
using System;
using System.Windows.Media;

namespace GarroRa
{
    /// <summary>
    /// Instance state is limited to the color-map settings; the filters keep nothing else between
    /// calls.
    /// </summary>
    public class DigitalInterpolation
    {
        /// <summary>
        /// 中值滤波器
        /// </summary>
        public void MedFilt(ref byte[] bits, int width, int height, int w)
        {
            // medv has one slot beyond the w*w window because the bubble sort below compares
            // medv[j] with medv[j + 1] up to index n1.
            byte[] medv = new byte[w * w + 1];
            // Windows are read from this copy so that medians already written into bits do not
            // feed into later windows.
            byte[] orig = (byte[])bits.Clone();
            // hist[g] counts how many values in the current window equal gray level g.
            int[] hist = new int[256];
            byte temp;
            int m, n, half;
            // less counts the window values strictly below medvalue and is kept in step with hist
            // as the window moves.
            int less = 0;
            int i, j;
            int n1 = 0;
            int v;
            int medvalue = 0;
            int tt;
            int pos;

            // For w = 3, half = 1; the loops start and stop half pixels from each edge, so border
            // pixels keep their input values.
            half = (w - 1) / 2;

            for (m = half; m < height - half; m++)
            {
                for (n = half; n < width - half; n++)
                {
                    // At the first column of each row the window is rebuilt from scratch; every
                    // later column updates it incrementally.
                    if (n == half)
                    {
                        n1 = 0;
                        // j walks columns and i walks rows; getPixel takes the row first and
                        // returns only the first byte of each pixel.
                        for (j = n - half; j <= n + half; j++)
                        {
                            for (i = m - half; i <= m + half; i++)
                            {
                                medv[n1] = getPixel(i, j, width, height, orig);
                                n1++;
                            }
                        }

                        //bubble sort
                        temp = 0;
                        v = 0;
                        // Sorts in descending order; the inner comparison reaches index n1, the
                        // spare slot.
                        for (i = 0; i < n1; i++)
                        {
                            for (j = 0; j < (n1 - i); j++)
                            {
                                if (medv[j] < medv[j + 1])
                                {
                                    temp = medv[j];
                                    medv[j] = medv[j + 1];
                                    medv[j + 1] = temp;
                                }
                            }
                        }

                        // Only seeds the search: for w = 3, n1 = 9 and v = 5, the sixth entry of
                        // the descending order; the two while loops below move medvalue to the
                        // exact median.
                        v = n1 / 2 + 1;
                        medvalue = medv[v];

                        v = 0;
                        less = 0;
                        // Clears the histogram before it is recounted from the new window.
                        for (tt = 0; tt < 255; tt++)
                        {
                            hist[tt] = 0;
                        }
                        // Rebuilds hist and less from the freshly read window.
                        for (i = 0; i < n1; i++)
                        {
                            if (i >= (w * w))
                            {
                                break;
                            }
                            v = medv[i];
                            hist[v] = hist[v] + 1;
                            if (v < medvalue)
                                less++;
                        }
                    }
                    else
                    {
                        // Slides the window one column right: column n + half enters and column n
                        // - half - 1 leaves, and less changes for each entering or leaving value
                        // below medvalue.
                        for (i = m - half; i <= m + half; i++)
                        {
                            n1 = getPixel(i, n + half, width, height, orig);
                            v = getPixel(i, n - half - 1, width, height, orig);

                            hist[n1] = hist[n1] + 1;
                            hist[v] = hist[v] - 1;

                            if (v < medvalue)
                                less--;
                            if (n1 < medvalue)
                                less++;
                        }
                    }
                    // (w*w + 1) / 2 is the median's rank, 5 for w = 3. While at least that many
                    // values lie below medvalue, it steps down and drops the count of the level it
                    // passes.
                    while (less >= ((w * w + 1) / 2))
                    {
                        less -= hist[medvalue - 1];
                        medvalue--;
                    }
                    // Then steps up while the values below plus those equal to medvalue still fall
                    // short of the rank. At exit, fewer than rank values lie below medvalue and at
                    // least rank are at or below it, so medvalue is the median.
                    while ((less + hist[medvalue]) < ((w * w + 1) / 2))
                    {
                        less += hist[medvalue];
                        medvalue++;
                    }

                    // Writes the median to all three bytes, so output pixels are gray even if the
                    // input channels differed.
                    pos = (m * width + n) * 3;
                    bits[pos] = (byte)medvalue;
                    bits[pos + 1] = (byte)medvalue;
                    bits[pos + 2] = (byte)medvalue;
                }
            }
        }

        /// <summary>
        /// Runs the same median filter on a WriteableBitmap, reading the red channel. The back
        /// buffer is wrapped as Format24bppRgb with its own stride, so its pixels must be 24-bit.
        /// </summary>
        public void MedFilt(System.Windows.Media.Imaging.WriteableBitmap writeablebitmap, int w)
        {
            // Lock must come before the back buffer is wrapped and written; the matching Unlock is
            // the last step.
            writeablebitmap.Lock();
            byte[] medv = new byte[w * w + 1];
            int[] hist = new int[256];
            byte temp;
            int m, n, half;
            int less = 0;
            int i, j;
            int n1 = 0;
            int v;
            int medvalue = 0;

            half = (w - 1) / 2;
            int tt;
            int width = writeablebitmap.PixelWidth;
            int height = writeablebitmap.PixelHeight;
            // src is built over BackBuffer without copying, so SetPixel on it writes into the
            // WriteableBitmap. orig is a separate copy that supplies the unfiltered neighbours.
            using (var src = new System.Drawing.Bitmap(width, height, writeablebitmap.BackBufferStride,
                        System.Drawing.Imaging.PixelFormat.Format24bppRgb, writeablebitmap.BackBuffer))
            using (var orig = new System.Drawing.Bitmap(src))
            {
                for (m = half; m < height - half; m++)
                {
                    for (n = half; n < width - half; n++)
                    {
                        if (n == half)
                        {
                            n1 = 0;
                            for (j = n - half; j <= n + half; j++)
                            {
                                for (i = m - half; i <= m + half; i++)
                                {
                                    // GetPixel takes x then y, so the column j comes before the
                                    // row i.
                                    medv[n1] = orig.GetPixel(j, i).R;
                                    n1++;
                                }
                            }

                            //bubble sort
                            temp = 0;
                            v = 0;
                            for (i = 0; i < n1; i++)
                            {
                                for (j = 0; j < (n1 - i); j++)
                                {
                                    if (medv[j] < medv[j + 1])
                                    {
                                        temp = medv[j];
                                        medv[j] = medv[j + 1];
                                        medv[j + 1] = temp;
                                    }
                                }
                            }

                            v = n1 / 2 + 1;
                            medvalue = medv[v];

                            v = 0;
                            less = 0;
                            for (tt = 0; tt < 255; tt++)
                            {
                                hist[tt] = 0;
                            }
                            for (i = 0; i < n1; i++)
                            {
                                if (i >= (w * w))
                                {
                                    break;
                                }
                                v = medv[i];
                                hist[v] = hist[v] + 1;
                                if (v < medvalue)
                                    less++;
                            }
                        }
                        else
                        {
                            for (i = m - half; i <= m + half; i++)
                            {
                                // Same column slide as the byte-array version: column n + half
                                // enters, column n - half - 1 leaves.
                                n1 = orig.GetPixel(n + half, i).R;
                                v = orig.GetPixel(n - half - 1, i).R;

                                hist[n1] = hist[n1] + 1;
                                hist[v] = hist[v] - 1;

                                if (v < medvalue)
                                    less--;
                                if (n1 < medvalue)
                                    less++;
                            }
                        }
                        while (less >= ((w * w + 1) / 2))
                        {
                            less -= hist[medvalue - 1];
                            medvalue--;
                        }
                        while ((less + hist[medvalue]) < ((w * w + 1) / 2))
                        {
                            less += hist[medvalue];
                            medvalue++;
                        }

                        // Writes go to src, not orig, so later windows still see original values.
                        src.SetPixel(n, m, System.Drawing.Color.FromArgb((byte)medvalue, (byte)medvalue, (byte)medvalue));
                    }
                }
            }
            // Marks the whole image dirty so WPF redraws it once the bitmap is unlocked.
            writeablebitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, width, height));
            writeablebitmap.Unlock();
        }

        /// <summary>
        /// When true, Sharpe remaps its output through a Jet color table built from the three
        /// fields below.
        /// </summary>
        private bool iscolor = false;

        /// <summary>
        /// Number of table rows, and the number of bins getGrayIndex splits the gray range into.
        /// </summary>
        private int colorlength = 15;
        private int maxgray_value = 255;
        private int mingray_value = 0;

        /// <summary>
        /// Darkens each pixel by kt times the summed absolute per-channel differences to the pixel
        /// below and the pixel to the right. Edges turn dark and flat areas keep their value.
        /// </summary>
        public void Sharpe(ref byte[] bits, int width, int height, int kt = 4)
        {
            int[,] colormap = null;

            // The table is rebuilt on every call from the current settings.
            if (iscolor)
            {
                ColorMap clrmap = new ColorMap(colorlength, 255, maxgray_value, mingray_value);
                colormap = clrmap.Jet();
            }

            int r = 0;
            int g = 0;
            int b = 0;
            int pos;
            int qr = 0, qg = 0, qb = 0;
            int rr = 0, rg = 0, rb = 0;
            int uu, vv;
            // The last row and column are not visited and keep their input values.
            for (int i = 0; i < height - 1; i++)
            {
                for (int j = 0; j < width - 1; j++)
                {
                    // Working in place is possible because each pixel reads only itself and
                    // neighbours later in scan order, which have not been written yet.
                    byte[] pixelvalue = getPixel2(i, j, width, height, bits);
                    r = pixelvalue[0];
                    g = pixelvalue[1];
                    b = pixelvalue[2];
                    pixelvalue = null;
                    // Pass c = 0 reads the pixel one row down (uu = 1) into the q values; pass c =
                    // 1 reads the pixel one column right (vv = 1) into the r values.
                    for (int c = 0; c < 2; c++)
                    {
                        uu = 0;
                        if (c == 0)
                        {
                            uu = 1;
                        }
                        else
                        {
                            uu = 0;
                        }
                        vv = 0;
                        if (c == 1)
                        {
                            vv = 1;
                        }
                        else
                        {
                            vv = 0;
                        }
                        pixelvalue = getPixel2(i + uu, j + vv, width, height, bits);

                        if (c == 0)
                        {
                            qr = r - pixelvalue[0];
                            qg = g - pixelvalue[1];
                            qb = b - pixelvalue[2];

                        }
                        else
                        {
                            rr = r - pixelvalue[0];
                            rg = g - pixelvalue[1];
                            rb = b - pixelvalue[2];
                        }
                        pixelvalue = null;
                    }


                    // Example with kt = 4: r = 200, the pixel below is 180 and the pixel to the
                    // right is 190, so r = 200 - 4 * (20 + 10) = 80. Starting from 100 instead,
                    // the result is -20 and becomes 0.
                    r = r - kt * (Math.Abs(qr) + Math.Abs(rr));
                    g = g - kt * (Math.Abs(qg) + Math.Abs(rg));
                    b = b - kt * (Math.Abs(qb) + Math.Abs(rb));

                    pos = (width * i + j) * 3;
                    // Only the low end is clamped, since a non-negative amount is subtracted from
                    // a value that started at most 255.
                    bits[pos] = (byte)(r < 0 ? 0 : r);
                    bits[pos + 1] = (byte)(g < 0 ? 0 : g);
                    bits[pos + 2] = (byte)(b < 0 ? 0 : b);

                    // Each channel is looked up separately. It takes column 1, 2 or 3 of the table
                    // row that getGrayIndex picks for that channel's own value.
                    if (iscolor && colormap != null)
                    {
                        bits[pos] = (byte)colormap[getGrayIndex(bits[pos]), 1];
                        bits[pos + 1] = (byte)colormap[getGrayIndex(bits[pos + 1]), 2];
                        bits[pos + 2] = (byte)colormap[getGrayIndex(bits[pos + 2]), 3];
                    }
                }
            }
            colormap = null;
        }

        /// <summary>
        /// New values apply from the next Sharpe call, since the table is built inside Sharpe.
        /// </summary>
        public void SetColorPara(bool _iscolor, int _colorlength, int _maxgray, int _mingray)
        {
            iscolor = _iscolor;
            colorlength = _colorlength;
            maxgray_value = _maxgray;
            mingray_value = _mingray;
        }

        /// <summary>
        /// The first argument is the row, clamped to [0, height - 1], and the second is the column,
        /// clamped to [0, width - 1]. The buffer is read as tightly packed rows of width * 3 bytes,
        /// and a new 3-byte array is returned.
        /// </summary>
        private byte[] getPixel2(double j, double k, int width, int height, byte[] inPixels)
        {
            int x = (int)j;
            int y = (int)k;
            if (x >= height)
            {
                x = height - 1;
            }
            if (x < 0)
            {
                x = 0;
            }
            if (y < 0)
            {
                y = 0;
            }
            if (y >= width)
            {
                y = width - 1;
            }
            int pos = (x * width + y) * 3;
            return new byte[] { inPixels[pos], inPixels[pos + 1], inPixels[pos + 2] };
        }

        /// <summary>
        /// Same clamping and addressing as getPixel2, but returns only the first byte of the pixel.
        /// </summary>
        private byte getPixel(double j, double k, int width, int height, byte[] inPixels)
        {
            int x = (int)j;
            int y = (int)k;
            if (x >= height)
            {
                x = height - 1;
            }
            if (x < 0)
            {
                x = 0;
            }
            if (y < 0)
            {
                y = 0;
            }
            if (y >= width)
            {
                y = width - 1;
            }
            int pos = (x * width + y) * 3;
            return inPixels[pos];
        }

        private int getGrayIndex(int grayvalue)
        {
            // Divides gray by the bin width and rounds. With the defaults (255, 0, 15) the bin
            // width is 17, so gray 100 gives 100 / 17 + 0.5 = 6.38, which truncates to 6.
            int index = (int)(grayvalue * 1.0 / ((1.0 * (maxgray_value - mingray_value) / colorlength)) + 0.5);
            // Reverses the order, so low gray maps to the last table row and high gray to the
            // first; 6 becomes 15 - 6 - 1 = 8.
            index = colorlength - index - 1;
            // Clamps into the table: with the defaults, gray 255 gives 15, then -1, which becomes
            // 0.
            if (index < 0)
            {
                index = 0;
            }
            if (index >= colorlength)
            {
                index = colorlength - 1;
            }
            return index;
        }
    }
}
