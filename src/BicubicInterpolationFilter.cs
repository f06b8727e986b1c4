/*
 * Resamples a packed image with three bytes per pixel to the size set through setDestHeight and
 * setDestWidth, building each output pixel from a 4×4 block of source pixels weighted by one of
 * four kernels. The caller sets the destination size, and optionally the kernel through setType,
 * before calling filter or filter_gray. Both map output pixel (i, j) back to source row
 * i·height/destH and column j·width/destW, split that position into a whole base and a fraction,
 * and evaluate the kernel once per row offset and once per column offset. getPixel and
 * getPixel_gray read the neighbours with edge clamping, the weighted sum is divided by the total
 * weight, and clamp keeps each result in 0..255.
 */
using System;

namespace GarroRa
{
    /// <summary>
    /// 双三次插值
    /// </summary>
    public class BicubicInterpolationFilter
    {
        /// <summary>
        /// Kernel selectors compared against type in filter and filter_gray; they are plain static
        /// fields, and any type value other than 1, 2 or 4 falls through to
        /// CatMullRomInterpolation.
        /// </summary>
        public static int TRIANGLE__INTERPOLATION = 1;
        public static int BELL__INTERPOLATION = 2;
        public static int BSPLINE__INTERPOLATION = 4;
        public static int CATMULLROOM__INTERPOLATION = 8;


        /// <summary>
        /// Parameters of the cubic kernel in CatMullRomInterpolation; being static, a change
        /// applies to every instance. With B = 0 and C = 0.5 the kernel is 1 at distance 0 and 0 at
        /// distances 1 and 2, so a sample that falls exactly on a source pixel reproduces that
        /// pixel.
        /// </summary>
        public static double B = 0.00;
        public static double C = 0.5;

        /// <summary>
        /// Destination size in pixels; both stay 0 until the setters are called, and filter sizes
        /// and clears dest from them.
        /// </summary>
        private int destH;
        private int destW;
        /// <summary>
        /// Selected kernel, one of the *__INTERPOLATION values; the constructor starts it at the
        /// B-spline.
        /// </summary>
        private int type;


        public BicubicInterpolationFilter()
        {
            type = BSPLINE__INTERPOLATION;
        }

        public void setType(int type)
        {
            this.type = type;
        }
        public void setDestHeight(int destH)
        {
            this.destH = destH;
        }
        public void setDestWidth(int destW)
        {
            this.destW = destW;
        }

        //钟形插值
        private double bellInterpolation(double x)
        {
            // Scales the argument by 0.75, so the three quadratic pieces meet at x = ±2/3 and the
            // kernel is zero beyond |x| = 2. For example, x = 0 gives f = 0 and a weight of 0.75,
            // and x = 1 gives f = 0.75 and 0.5·(0.75 − 1.5)² = 0.28125.
            double f = (x / 2.0) * 1.5;
            if (f > -1.5 && f < -0.5)
            {
                return (0.5 * System.Math.Pow(f + 1.5, 2.0));
            }
            else if (f > -0.5 && f < 0.5)
            {
                return 3.0 / 4.0 - (f * f);
            }
            else if ((f > 0.5) && (f < 1.5))
            {
                return 0.5 * System.Math.Pow(f - 1.5, 2.0);
            }
            return 0.0;
        }

        //B样条插值
        private double bspLineInterpolation(double f)
        {
            // The kernel is symmetric, so only |f| is evaluated. At fraction 0 the four taps see
            // |f| = 1, 0, 1, 2 and get 1/6, 2/3, 1/6 and 0, which sum to 1, so even an exact grid
            // position is blended with its neighbours.
            if (f < 0.0)
            {
                f = -f;
            }
            if (f >= 0.0 && f <= 1.0)
            {
                return (2.0 / 3.0) + (1.0 / 2.0) * (f * f * f) - (f * f);
            }
            else if (f > 1.0 && f <= 2.0)
            {
                return 1.0 / 6.0 * System.Math.Pow(2.0 - f, 3.0);
            }
            return 1.0;
        }

        //双三角插值
        private double triangleInterpolation(double f)
        {
            // Halving gives a tent of width 4: weight 1 at 0, 0.5 at ±1 and 0 at ±2. The filters
            // only pass arguments within [−2, 2], so these weights stay non-negative.
            f = f / 2.0;
            if (f < 0.0)
            {
                return (f + 1.0);
            }
            else
            {
                return (1.0 - f);
            }
        }

        //双立方插值
        double CatMullRomInterpolation(double f)
        {
            // Piecewise cubic in |f|: one piece below 1, one from 1 up to 2, and zero beyond. With
            // C = 0.5 the outer piece is negative, e.g. |f| = 1.5 gives −0.0625, which is why
            // results can leave 0..255 and are clamped.
            if (f < 0)
                f = System.Math.Abs(f);
            if (f < 1)
                return ((12 - 9 * B - 6 * C) * (f * f * f) + (-18 + 12 * B + 6 * C) * (f * f) + (6 - 2 * B)) / 6;
            else if (f >= 1 && f < 2)
                return ((-B - 6 * C) * (f * f * f) + (6 * B + 30 * C) * (f * f) + (-12 * B - 48 * C) * f + 8 * B + 24 * C) / 6;
            else
                return 0;
        }

        //双三次插值函数
        public void filter(byte[] src, int width, int height, ref byte[] dest)
        {
            // Returns without touching dest when there is no source or the source has no rows or
            // columns.
            if (src == null || width == 0 || height == 0)
            {
                return;
            }

            // A dest passed in by the caller must hold at least destH·destW·3 bytes, because it is
            // cleared and written over that range without a size check.
            if (dest == null)
            {
                dest = new byte[destH * destW * 3];
            }

            System.Array.Clear(dest, 0, destH * destW * 3);
            // Scale factors from output to source coordinates, with rows using height/destH and
            // columns width/destW. When 100 rows grow to 200, output row 3 maps to 1.5, giving
            // base row 1 and fraction 0.5.
            float destRatioX = (float)height / (float)destH;
            float destRatioY = (float)width / (float)destW;

            int destOffset = 0;

            for (int i = 0; i < destH; ++i)
            {

                int a = 0;
                int r = 0;
                int g = 0;

                //方便计算先缓存好
                double v = i * destRatioX;
                // fy is the source row at or above the sample point and uCoe the fraction past it;
                // both depend only on i, so they are computed once per output row.
                double fy = System.Math.Floor(v);
                double uCoe = v - fy;

                //遍历输出图像的每个像素
                for (int j = 0; j < destW; ++j)
                {

                    //计算点源图像坐标之后首先取整成整数部分和小数部分
                    //设输出图像为 new_w, new_h
                    // w/ new_w = ratiow
                    //i' = ratiow * i; j' = ratiow * j;

                    //方便计算先缓存好
                    double u = j * destRatioY;
                    double fx = System.Math.Floor(u);
                    double vCoe = u - fx;

                    // Accumulators for the three bytes of the pixel and for the total weight,
                    // started fresh for every output pixel.
                    double[] samples = new double[3];
                    double sum = 0.0;

                    //计算每个像素的16 和 插值基函数相乘
                    //f[i'][j'] = CBF16(y[i'j']) * f[i'][j'] + ... CBF16(y[i'j']) * f[i'][j']
                    //y[i'j'] = (i'-i, j'-j)

                    //求出每个 CBF16(y[i'j']) 的值
                    double[] xx = new double[4];
                    double[] yy = new double[4];

                    // Evaluates the kernel for the taps at offsets −1..2: xx gets the row weights
                    // from distance n − uCoe and yy the column weights from vCoe − n. Filling both
                    // arrays first means each kernel value is computed once instead of inside the
                    // 4×4 loop.
                    for (int n = -1; n < 3; ++n)
                    {
                        double xVal = 0;
                        double yVal = 0;

                        if (type == TRIANGLE__INTERPOLATION)
                        {
                            xVal = triangleInterpolation(n - uCoe);
                            yVal = triangleInterpolation(-(n - vCoe));

                        }
                        else if (type == BELL__INTERPOLATION)
                        {
                            xVal = bellInterpolation(n - uCoe);
                            yVal = bellInterpolation(-(n - vCoe));
                        }
                        else if (type == BSPLINE__INTERPOLATION)
                        {
                            xVal = bspLineInterpolation(n - uCoe);
                            yVal = bspLineInterpolation(-(n - vCoe));
                        }
                        else
                        {
                            xVal = CatMullRomInterpolation(n - uCoe);
                            yVal = CatMullRomInterpolation(-(n - vCoe));
                        }
                        xx[n + 1] = xVal;
                        yy[n + 1] = yVal;
                    }

                    for (int index = -1; index < 3; ++index)
                    {
                        for (int k = -1; k < 3; ++k)
                        {
                            double xVal = xx[index + 1];
                            double yVal = yy[k + 1];

                            // Neighbours outside the source are replaced by the nearest edge
                            // pixel, so rows −1 and height read rows 0 and height − 1.
                            byte[] pixel = getPixel(fy + index, fx + k, width, height, src);

                            // The weights are also summed so the result can be normalised; kernels
                            // whose taps do not add to 1, such as the triangle with 0.5 + 1 + 0.5
                            // = 2 at fraction 0, still keep the original brightness.
                            sum += yVal * xVal;

                            samples[0] += pixel[0] * yVal * xVal;
                            samples[1] += pixel[1] * yVal * xVal;
                            samples[2] += pixel[2] * yVal * xVal;

                            pixel = null;
                        }
                    }

                    // Divides by the total weight; the int cast truncates toward zero before
                    // clamping.
                    a = (int)(samples[0] / sum);
                    r = (int)(samples[1] / sum);
                    g = (int)(samples[2] / sum);

                    // Output is packed row-major with three bytes per pixel, the same layout
                    // getPixel reads from the source.
                    destOffset = (i * destW + j) * 3;

                    dest[destOffset + 0] = (byte)clamp(a);
                    dest[destOffset + 1] = (byte)clamp(r);
                    dest[destOffset + 2] = (byte)clamp(g);
                }
            }
        }


        /// <summary>
        /// Same resampling as filter, but only the first byte of each source pixel is read, and the
        /// single interpolated value goes to all three bytes of the output pixel, giving a grey
        /// image in the same packed layout.
        /// </summary>
        public void filter_gray(byte[] src, int width, int height, ref byte[] dest)
        {
            if (src == null || width == 0 || height == 0)
            {
                return;
            }

            if (dest == null)
            {
                dest = new byte[destH * destW * 3];
            }

            System.Array.Clear(dest, 0, destH * destW * 3);
            float destRatioX = (float)height / (float)destH;
            float destRatioY = (float)width / (float)destW;

            int destOffset = 0;

            for (int i = 0; i < destH; ++i)
            {
                int color = 0;

                double v = i * destRatioX;
                double fy = System.Math.Floor(v);
                double uCoe = v - fy;

                for (int j = 0; j < destW; ++j)
                {
                    double u = j * destRatioY;
                    double fx = System.Math.Floor(u);
                    double vCoe = u - fx;

                    double val = 0.0;
                    double sum = 0.0;

                    double[] xx = new double[4];
                    double[] yy = new double[4];

                    for (int n = -1; n < 3; ++n)
                    {
                        double xVal = 0;
                        double yVal = 0;

                        if (type == TRIANGLE__INTERPOLATION)
                        {
                            xVal = triangleInterpolation(n - uCoe);
                            yVal = triangleInterpolation(-(n - vCoe));

                        }
                        else if (type == BELL__INTERPOLATION)
                        {
                            xVal = bellInterpolation(n - uCoe);
                            yVal = bellInterpolation(-(n - vCoe));
                        }
                        else if (type == BSPLINE__INTERPOLATION)
                        {
                            xVal = bspLineInterpolation(n - uCoe);
                            yVal = bspLineInterpolation(-(n - vCoe));
                        }
                        else
                        {
                            xVal = CatMullRomInterpolation(n - uCoe);
                            yVal = CatMullRomInterpolation(-(n - vCoe));
                        }

                        xx[n + 1] = xVal;
                        yy[n + 1] = yVal;
                    }

                    for (int index = -1; index < 3; ++index)
                    {
                        for (int k = -1; k < 3; ++k)
                        {
                            double xVal = xx[index + 1];
                            double yVal = yy[k + 1];

                            byte pixel = getPixel_gray(fy + index, fx + k, width, height, src);

                            sum += yVal * xVal;

                            val += pixel * yVal * xVal;

                        }
                    }
                    color = (int)(val / sum);

                    destOffset = (i * destW + j) * 3;

                    dest[destOffset + 0] = (byte)clamp(color);
                    dest[destOffset + 1] = (byte)clamp(color);
                    dest[destOffset + 2] = (byte)clamp(color);
                }
            }
        }

        /// <summary>
        /// Returns the first byte of the pixel at row x, column y after clamping both into the
        /// image; filter_gray passes whole-number coordinates, so the int casts are exact.
        /// </summary>
        private byte getPixel_gray(double x, double y, int width, int height, byte[] inPixels)
        {
            int ix = (int)x;
            int iy = (int)y;

            if (ix < 0)
            {
                ix = 0;
            }
            else if (ix >= height)
            {
                ix = height - 1;
            }

            if (iy < 0)
            {
                iy = 0;
            }
            else if (iy >= width)
            {
                iy = width - 1;
            }

            int pixelOffset = (ix * width + iy) * 3;
            return inPixels[pixelOffset + 0];
        }

        /// <summary>
        /// 颜色数组中色素值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int clamp(int value)
        {
            // Keeps a value in byte range, e.g. 300 becomes 255 and −12 becomes 0, so the byte
            // casts in the filters cannot wrap.
            return value > 255 ? 255 : (value < 0 ? 0 : value);
        }

        /// <summary>
        /// Three-byte counterpart of getPixel_gray: clamps row x to 0..height−1 and column y to
        /// 0..width−1, then copies the pixel at offset (x·width + y)·3 into a new array.
        /// </summary>
        private byte[] getPixel(double x, double y, int width, int height, byte[] inPixels)
        {
            int ix = (int)x;
            int iy = (int)y;

            if (ix < 0)
            {
                ix = 0;
            }
            else if (ix >= height)
            {
                ix = height - 1;
            }

            if (iy < 0)
            {
                iy = 0;
            }
            else if (iy >= width)
            {
                iy = width - 1;
            }

            int pixelOffset = (ix * width + iy) * 3;
            return new byte[] { inPixels[pixelOffset + 0], inPixels[pixelOffset + 1], inPixels[pixelOffset + 2] };
        }
    }
}
