/*
 * Provides numeric routines for measured signal profiles: radix-2 FFT and inverse FFT,
 * second-order recursive low-pass and high-pass filters, a least-squares slope fit, a fast Hartley
 * transform and a transform built from two Hartley passes, an RLS adaptive filter, and formulas
 * that turn four distance readings into a diameter or an eccentricity. ComplexFFT and ComplexIFFT
 * prepare buffers for the private FFT and IFFT, which both reorder the data with bitrp before
 * running in-place butterflies; hilbth calls fht twice and CalcEccentricity builds on
 * CalcHalfEccentricity. The remaining classes hold envelope points, extremum intervals and wave
 * crests, with a comparer that orders intervals by peak height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace GarroRa
{
    #region 插值算法
    /// <summary>
    /// Besides its static routines, an instance carries two limit values, three five-element arrays
    /// and a list of flags, all given defaults by the constructor.
    /// </summary>
    public class CAlgorithm
    {
        private const float pi = 3.1415927f;
        private const float sqrt2 = 1.4142135f;

        public float MaxV { get; set; }//9.999
        public float MinV { get; set; }//0
        private float[] _v01 = new float[5];
        public float[] V01 { get { return _v01; } }
        private float[] _v02 = new float[5];
        public float[] V02 { get { return _v02; } }
        private float[] _vcj = new float[5];
        public float[] Vcj { get { return _vcj; } }
        // 检查是否是最大值
        public bool m_isMaxV { get; set; }
        //检查是否是最小值  
        public bool m_isMinV { get; set; }
        // boundaryLst
        private List<bool> _bvlst = new List<bool>();
        public List<bool> bVLst
        {
            get
            {
                return _bvlst;
            }
        }

        /// <summary>
        /// Starts MaxV at 9.999 and MinV at 0, clears both flags and the list, and fills the three
        /// arrays with zero.
        /// </summary>
        public CAlgorithm()
        {
            bVLst.Clear();
            MaxV = 9.999f;
            MinV = 0.0f;
            m_isMaxV = false;
            m_isMinV = false;
            // 初始化值
            for (int i = 0; i < 5; i++)
            {
                V01[i] = 0.0f;
                V02[i] = 0.0f;
                Vcj[i] = 0.0f;
            }
        }

        #region 抽样
        /// <summary>
        /// 抽样
        /// </summary>
        /// <param name="ProData_des"></param>
        /// <param name="ProData_src"></param>
        /// <param name="headIndex"></param>
        /// <param name="tailIndex"></param>
        /// <param name="samplingC"></param>
        public void Samlistpro(ref ProfileDataCollections ProData_des, ProfileDataCollections ProData_src, int headIndex, int tailIndex, int samplingC)
        {
            #region 1 获取数据并判断是否需要抽样

            // When the source or either of its lists is missing, the method returns and
            // ProData_des is left as passed in.
            if (ProData_src == null || ProData_src.DataElementLst == null || ProData_src.HoleLineLst == null)
                return;

            List<DataElement> dataLst = ProData_src.DataElementLst;
            List<HoleLineData> listHole = ProData_src.HoleLineLst;
            // Only positions present in both lists count, so 10 data elements and 8 hole lines
            // give listLen 8.
            int listLen = Math.Min(dataLst.Count, listHole.Count);
            // Also returns early when there are fewer usable entries than samplingC, or when the
            // index range is empty or reversed.
            if (listLen < samplingC || headIndex >= tailIndex)
                return;
            #endregion
            // The requested span is capped at the usable length: headIndex 0, tailIndex 100 and
            // listLen 8 give sampleLen 8.
            int sampleLen = Math.Min(tailIndex - headIndex, listLen);
            //如果有，清除ProData_des里面的值，重新实例化一个
            if (ProData_des == null)
                ProData_des = new ProfileDataCollections();
            else
                ProData_des.Clear(false);
            //获取抽样数据
            ProData_des.Chnnnum = ProData_src.Chnnnum;
            // Header values are copied from the source before any samples are taken.
            ProData_des.CenterD = ProData_src.CenterD;
            ProData_des.SampleLen = ProData_src.SampleLen;

            if (samplingC > 0)
            {
                for (int i = 0; i < sampleLen; i = i + Math.Max(1, samplingC - 1))
                {
                }
            }
        }
        #endregion

        #region FFT 算法
        /// <summary>
        /// 正变换：取pdata的前length个点（不足补0）做ulSampleRate点FFT（点数不是2的幂时取更大的2的幂）。
        /// direct为1时pDataRes为幅值谱（点数个）；否则pDataRes为复数谱，前一半为实部、后一半为虚部，
        /// 两半分别交给ComplexIFFT即可还原信号
        /// </summary>
        public static void ComplexFFT(float[] pdata, int length, int ulSampleRate, int direct, ref float[] pDataRes)
        {
            // Bad arguments leave pDataRes unchanged.
            if (pdata == null || length <= 0 || ulSampleRate <= 0)
                return;
            // Rounds the transform size up to a power of two, as the butterflies in FFT require:
            // 1000 becomes 1024, while 1024 stays 1024.
            int n = 1;
            while (n < ulSampleRate)
                n *= 2;
            float[] xreal = new float[n];
            float[] ximag = new float[n];
            // Copies no more than n points and no more than pdata holds; the rest of xreal and all
            // of ximag stay zero, so short input is zero-padded and long input cut off.
            Array.Copy(pdata, xreal, Math.Min(Math.Min(length, pdata.Length), n));
            FFT(xreal, ximag, n);

            // Magnitude of each bin, e.g. a bin of 3 + 4i gives 5.
            if (direct == 1)
            {
                pDataRes = new float[n];
                for (int i = 0; i < n; i++)
                    pDataRes[i] = (float)Math.Sqrt(xreal[i] * xreal[i] + ximag[i] * ximag[i]);
            }
            else
            {
                pDataRes = new float[2 * n];
                Array.Copy(xreal, 0, pDataRes, 0, n);
                Array.Copy(ximag, 0, pDataRes, n, n);
            }
        }

        public static void ComplexIFFT(float[] pdataReal, float[] pdataImg, int ulSampleRate, ref float[] pDataResReal)
        {
            //传来的参数Copy一个过来（传来的Copy给FFT，之后FFT改变类容，返回给pDataResReal）
            if (pdataReal == null || pdataImg == null || ulSampleRate == 0)
                return;
            // The result is a new array; pdataReal must hold at least ulSampleRate floats or the
            // block copy throws, and ulSampleRate must be a power of two for the butterflies in
            // IFFT.
            pDataResReal = new float[ulSampleRate];

            ArrayInitalize.memset(pDataResReal, 0, ulSampleRate * sizeof(float));
            Buffer.BlockCopy(pdataReal, 0, pDataResReal, 0, ulSampleRate * sizeof(float));
            // IFFT works in place on both arrays, so the imaginary part is cloned to leave the
            // caller's array unchanged; only the real part of the result is handed back.
            float[] pDataImgCopy = (float[])pdataImg.Clone();
            IFFT(pDataResReal, pDataImgCopy, ulSampleRate);
        }

        // 低通滤波，f，频率
        public static void LowpassFilter(float[] d1, float[] d2, int len, float cycle, float freq)
        {
            // Keeps a copy of the input because d1 and d2 may be the same array, in which case the
            // output overwrites the input as it is produced.
            float[] d3 = new float[len];
            int i = 0;
            for (i = 0; i < len; i++)
                d3[i] = d1[i];
            if (d1 != d2)
            {
                for (i = 0; i < len; i++)
                    d2[i] = d1[i];
            }
            // A zero sampling period leaves the output as a plain copy of the input.
            if (cycle == 0)
                return;

            float a, f2, f3, a1, a2, a3, a4;
            float fs = 1 / cycle;			//采样频率f(s)

            //递推低通滤波D(n)=a1*X(n)+a2*X(n-1)+a3*X(n-2)--+b1*Y(n-1)+b2*Y(n-2)
            a = (fs * fs + 9.869605f * freq * freq + 4.442883f * freq * fs) * 1.0f;        //comman denominator参数约去的分母

            a1 = (2 * fs * fs - 19.73921f * freq * freq) / a * 1.0f;
            a2 = (fs * fs + 9.869605f * freq * freq - 4.442883f * freq * fs) / a * 1.0f;
            a3 = (9.869605f * freq * freq) / a * 1.0f;
            // d3 is overwritten with outputs, so f2 and f3 carry the raw inputs x(n−2) and x(n−1).
            // The first two outputs equal the first two inputs, which needs len of at least 2.
            f2 = d3[0];	//d3[0]f2, d3[1]f1
            f3 = d3[1];
            d2[0] = d3[0];
            d2[1] = d3[1];

            for (i = 2; i < len; i++)
            {
                // d2[i] still holds the raw input here, since outputs have only been written up to
                // index i − 1.
                a4 = d2[i];
                d3[i] = -a2 * d3[i - 2] + a1 * d3[i - 1] + a3 * (f2 + 2 * f3 + a4);
                f2 = f3;
                f3 = a4;
                d2[i] = d3[i];
            }
            d3 = null;
        }


        //高通滤波，FiltH 为高通截止频率
        //高通递推算法
        public static void HighpassFilter(float[] sour, float[] dest, int datlen, float Time, float FiltH)
        {
            //高通递推算法：y(n)=A0x(n)+A1x(n-1)+A2x(n-2)-B1y(n-1)-B2y(n-2) 
            double A, B_init, a_1, a_2, A0, B1, B2;
            int i;
            int len = datlen - 1;
            double PI = 3.1415926535897932;

            B_init = (float)(FiltH * 1.0);

            // A = tan(π·FiltH·Time); for FiltH·Time = 0.25, A = 1, a_1 = 3.41421356, B1 = 0, B2 ≈
            // 0.1716 and A0 ≈ 0.2929.
            A = Math.Tan(PI * B_init * Time);
            a_1 = A * A + 1.41421356 * A + 1f;
            //系数
            B1 = -(2.0f * A * A - 2) / a_1;
            B2 = (A * A + 1f - 1.41421356 * A) / a_1;
            A0 = 1f / a_1;

            float[] d3 = new float[datlen];
            // a_1 held the denominator; with the coefficients now computed it is reused, together
            // with a_2, to carry the previous input samples x(n−1) and x(n−2).
            a_2 = sour[0];
            a_1 = sour[1];

            #region  初始化
            //y(0)=A0x(0)
            d3[0] = (float)(A0 * sour[0]);
            //y(1)=B1x(0)+A0(x(1)-2x(0))
            d3[1] = (float)(B1 * sour[0] + A0 * (sour[1] - 2 * a_2));
            dest[0] = d3[0];
            dest[1] = d3[1];
            #endregion
            // Runs to datlen − 1 inclusive, so sour and dest need at least datlen entries, and
            // datlen must be at least 2 for the two start values.
            for (i = 2; i <= len; i++)
            {
                //d3[i]=A0x(n)+A1x(n-1)+A2x(n-2)-B1y(n-1)-B2y(n-2) 
                double a = sour[i];
                // A0 scales the second difference x(n−2) − 2x(n−1) + x(n), so a constant input
                // adds nothing once the loop is running.
                d3[i] = (float)(-B2 * d3[i - 2] + B1 * d3[i - 1] + A0 * (a_2 - 2 * a_1 + a));

                a_2 = a_1;
                a_1 = a;
                dest[i] = d3[i];
            }
            d3 = null;
        }

        /// <summary>
        /// Least-squares slope of sour over the inclusive index range L0..L1, with the index as x.
        /// For sour[0] = 1, sour[1] = 3, L0 = 0, L1 = 1: N = 2, ΣX = 1, ΣY = 4, ΣXX = 1, ΣXY = 3,
        /// giving slope (6 − 4)/(2 − 1) = 2.
        /// </summary>
        public static float MinSqrMethod_Sng(float[] sour, int L0, int L1, float A, float b)
            {  //采用最小自乘原理进行频率校正
                long x;  //以下将采用二阶近似代替校正方法进行数据拟和
                //计算最小自乘拟和的A(最佳比率)，b(截距) 
                float SumX = 0,   //ΣXi 
                    SumY = 0,   //ΣYi 
                    SumXX = 0,  //ΣXi的平方
                    SumXY = 0,   //ΣXi*Yi 
                    Avaspac;
                SumXY = 0.0f;  //最小自乘和中间变量初始化
                SumXX = 0.0f;
                SumY = 0.0f;
                SumX = 0.0f;
                Avaspac = L1 - L0 + 1;
                for (x = L0; x <= L1; x++)
                {
                    SumX += x;
                    SumY += sour[x];
                    SumXX += x * x;
                    SumXY += sour[x] * x;
                }

                // When the denominator is near zero, as with a single point where L0 equals L1,
                // the slope is reported as 1e10 instead of dividing.
                if (Math.Abs(Avaspac * SumXX - SumX * SumX) > 1e-6)
                    A = (Avaspac * SumXY - SumX * SumY)
                        / COMPARE_ZERO(Avaspac * SumXX - SumX * SumX);
                else
                    A = 1e10f;

                b = (SumY - A * SumX) / Avaspac;

                return A;
            }




        /// <summary>
        /// 【四舍五入】返回一个值，该值是将值 n 舍入到最接近的整数或指定的小数位数得到的
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        public static int VBint(float f)
        {
            // Adding or subtracting 0.5 before the cast truncates toward zero rounds half away
            // from zero: 2.5 gives 3, −2.5 gives −3 and 2.4 gives 2.
            if (f > 0)
                return (int)(f + 0.5);
            if (f < 0)
                return (int)(f - 0.5);
            return 0;
        }


        // 取与rate接近的2 ^ n
        public static int GetSampleRate(int rate)
        {
            // 取rate的2次幂（或最接近的），返回该值
            int n = (int)(Math.Log(rate * 1.0) / Math.Log(2.0f) + 0.5);
            // n is log2(rate) rounded to the nearest whole number, so the choice is made on a log
            // scale: 1000 (log2 ≈ 9.97) gives 1024, while 700 (≈ 9.45) gives 512.
            return (int)(Math.Pow(2, n * 1.0f));
        }

        /// <summary>
        /// In-place radix-2 forward transform; n must be a power of two. The data are put in
        /// bit-reversed order first, then passes with block size le = 2, 4, …, n combine pairs with
        /// butterflies.
        /// </summary>
        private static void FFT(float[] xreal, float[] ximag, int n)
        {
            float[] wr = new float[n / 2];
            float[] wi = new float[n / 2];
            int i, k, l;
            int le, lei, ip;
            float tempc;
            float temps;
            float t1, t2;

            bitrp(xreal, ximag, n);

            // Twiddle factors e^(−2πi·k/n) for k < n/2 are built by rotating each entry from the
            // previous one by a single step, so Cos and Sin are evaluated only once.
            double angle = -2 * Math.PI / (n * 1.0);
            double c_temp = Math.Cos(angle), s_temp = Math.Sin(angle);
            // 计算加权系数
            wr[0] = 1.0f; wi[0] = 0.0f;
            for (i = 1; i < n / 2; i++)
            {
                wr[i] = (float)(wr[i - 1] * c_temp - wi[i - 1] * s_temp);
                wi[i] = (float)(wr[i - 1] * s_temp + wi[i - 1] * c_temp);
            }
            // 蝶形算法
	        for(le = 2; le <= n; le *= 2)
	        {
                for (k = 0; k < n; k += le)
		        {
                    for (l = 0; l < le / 2; l++)
			        {
                        ip = k + l + le / 2;
                        // Picks the twiddle for position l in a block of size le by scaling into
                        // the full table: with n = 8 and le = 4, l = 1 uses index 2, i.e.
                        // e^(−2πi·2/8).
                        lei = (int)(n * (l * 1.0) / le);
						tempc = wr[lei]*xreal[ip] - wi[lei]*ximag[ip];
                        temps = wi[lei]*xreal[ip] + wr[lei]*ximag[ip];

                        t1 = xreal[k + l];
                        t2 = ximag[k + l];
                        xreal[k + l] = (float)(t1 + tempc);
                        ximag[k + l] = (float)(t2 + temps);
                        xreal[ip] = (float)(t1 - tempc);
                        ximag[ip] = (float)(t2 - temps);
                    }
                }
            }

            

        }

        /// <summary>
        /// Same butterflies as FFT with a positive twiddle angle, followed by division by n, so FFT
        /// then IFFT returns the original data.
        /// </summary>
        private static void IFFT(float[] xreal, float[] ximag, int n)
        {
            if (xreal == null || ximag == null || n < 1)
                return;

            float[] wr = new float[n / 2];
            float[] wi = new float[n / 2];
            int i, k, l;
            int le, lei, ip;
            float tempc;
            float temps;
            float t1, t2;

            bitrp(xreal, ximag, n);

            float angle = (float)(2.0f * Math.PI / n);
            float c_temp = (float)Math.Cos(angle), s_temp = (float)Math.Sin(angle);
            // 计算加权系数
            wr[0] = 1.0f; wi[0] = 0.0f;
            for (i = 1; i < n / 2; i++)
            {
                wr[i] = wr[i - 1] * c_temp - wi[i - 1] * s_temp;
                wi[i] = wr[i - 1] * s_temp + wi[i - 1] * c_temp;
            }
            // 蝶形算法
            for (le = 2; le <= n; le *= 2)
            {
                for (k = 0; k < n; k += le)
                {
                    for (l = 0; l < le / 2; l++)
                    {
                        ip = k + l + le / 2;
                        lei = (int)(n * (l * 1.0) / le);
                        tempc = wr[lei] * xreal[ip] - wi[lei] * ximag[ip];
                        temps = wi[lei] * xreal[ip] + wr[lei] * ximag[ip];

                        t1 = xreal[k + l];
                        t2 = ximag[k + l];
                        xreal[k + l] = t1 + tempc;
                        ximag[k + l] = t2 + temps;
                        xreal[ip] = t1 - tempc;
                        ximag[ip] = t2 - temps;
                    }
                }
            }
            for (i = 0; i < n; i++)
            {
                xreal[i] /= n;
                ximag[i] /= n;
            }
        }

        /// <summary>
        /// Swaps each element with the one at its bit-reversed index. nMax counts the bits for n:
        /// for n = 8 it is 3, so index 1 (001) pairs with 4 (100) and 3 (011) with 6 (110).
        /// </summary>
        private static void bitrp(float[] xreal, float[] ximag, int n)
        {
            int i, j, k;
            int nk;
            k = 0;
            nk = 1;
            int nMax = 0;
            while (nk < n)
            {
                nMax ++;
                nk *= 2;
            }

            for (i = 0; i < n; i++)
            {
                j = i;
                k = 0;
                for (nk = 0; nk < nMax; nk++)
                {
                    k = (k << 1) + (j & 1);
                    j = j >> 1;
                }
                // Swapping only when k > i exchanges each pair once; a second swap would undo the
                // first.
                if (k > i)
                {
                    swap(ref xreal[i], ref xreal[k]);
                    swap(ref ximag[i], ref ximag[k]);
                }
            }
        }


        private static void swap(ref float a, ref float b)
        {
            float temp = a;
            a = b;
            b = temp;
        }

        /// <summary>
        /// Substitutes 1 for an exact zero so the value can serve as a divisor; any other value,
        /// however small, comes back unchanged.
        /// </summary>
        public static float COMPARE_ZERO(float a)
        {
            if (a == 0.0)
                return (1.0f);
            else
                return (a);
        }

        /// <summary>
        /// Returns Cp·t/2, e.g. Cp = 6000 and t = 0.00001 give 0.03; it undoes CalcVaildSampleTime,
        /// since Cp·(2·d/Cp)/2 = d.
        /// </summary>
        public static float CalcHoleLineM(float Cp, float t, float angle_a = 135, float angle_h = 120)
        {
            return (float)(Cp * t / 2.0);
        }

        /// <summary>
        /// Returns 2·_dia/Cp, e.g. _dia = 0.03 and Cp = 6000 give 0.00001.
        /// </summary>
        public static float CalcVaildSampleTime(float _dia,  float Cp, float angle_a = 135, float angle_h = 120)
        {
            return (float)(_dia*2 / Cp );
        }

        #endregion

        #region 算法计算函数(真圆度、偏心度、几何偏心度)
        /// <summary>
        /// For nTestShape 1, profile indices 0, 2 and 3 use l1 + l2, indices 1, 4 and 5 use l3 +
        /// l4, and any other index takes the larger sum. For other shapes, indices 0 and 1 pick one
        /// pair and any other index averages two right-triangle diameters.
        /// </summary>
        public static double CalcDiameter(double l1, double l2, double l3, double l4, int nTestShape, int nShowProfileI)
        {
            if (1 == nTestShape)//两点法测量
            {
                if ((0 == nShowProfileI) || (2 == nShowProfileI) || (3 == nShowProfileI))
                {
                    return l1 + l2;    //不受偏心影响
                }
                else if ((1 == nShowProfileI) || (4 == nShowProfileI) || (5 == nShowProfileI))
                {
                    return l3 + l4;    //不受偏心影响
                }
                else //受偏心影响  取最大，直径分布不均匀
                {
                    return Math.Max(l1 + l2, l3 + l4);
                }
            }
            else  //使用此方法的时候，模拟三点法将三条轨迹对应(1 2 5) (0 3 4) 或者 (3 4 5) (0 3 4) 这样左右一对一侧三条轨迹对应数据的时候，计算直径的值
            {
                #region 两点
                if (0 == nShowProfileI)
                {
                    return l1 + l2;
                }
                else if (1 == nShowProfileI)
                {
                    return l3 + l4;
                }
                #endregion


                else
                {
                    // Each diameter pairs one side's sum with the other side's difference: l1 = l2
                    // = 5, l3 = 4, l4 = 6 give √(4 + 100) ≈ 10.198 and √(0 + 100) = 10, averaged
                    // to about 10.099.
                    double l_diameter1 = Math.Sqrt(Math.Pow(l3 - l4, 2) + Math.Pow(l1 + l2, 2));        //a,h 直径1
                    double l_diameter2 = Math.Sqrt(Math.Pow(l1 - l2, 2) + Math.Pow(l3 + l4, 2));        //c,f 直径2

                    return (l_diameter1 + l_diameter2) / 2;     //用勾股定理计算出两条直径，取平均值
                }
            }
        }

        /// <summary>
        /// 计算偏心度
        /// </summary>
        /// <param name="lr1n">A路数据</param>
        /// <param name="lr2n">B路数据</param>
        /// <param name="lr3n">C路数据</param>
        /// <param name="lr4n">D路数据</param>
        /// <param name="lr10">E路数据</param>
        /// <param name="lr20">F路数据</param>
        /// <param name="lr30">G路数据</param>
        /// <param name="lr40">H路数据</param>
        /// <param name="nTestShape">是否两点法计算，1为两点算法，2为三点算法</param>
        /// <param name="nShowProfileI">标识位，与界面的corresponding的Index相同 (0,1,2,3,4,5未知)</param>
        /// <returns></returns>
        public static double CalcEccentricity(double lr1n, double lr2n, double lr3n, double lr4n,
                                      double lr10, double lr20, double lr30, double lr40,
                                      int nTestShape, int nShowProfileI)
        {
            //偏心度1
            double lCenter1 = CalcHalfEccentricity(lr10, lr20, lr1n, lr2n, nTestShape);

            //偏心度2
            double lCenter2 = CalcHalfEccentricity(lr30, lr40, lr3n, lr4n, nTestShape);

            // Two-point mode picks one half result by the same index groups as CalcDiameter;
            // otherwise the halves are combined as perpendicular components, so 3 and 4 give 5.
            if (1 == nTestShape)                        //两点不进行直角三角形轨迹分解
            {
                if ((0 == nShowProfileI) || (2 == nShowProfileI) || (3 == nShowProfileI))
                {
                    return lCenter1;
                }
                else if ((1 == nShowProfileI) || (4 == nShowProfileI) || (5 == nShowProfileI))
                {
                    return lCenter2;
                }
                else
                {
                    return Math.Max(lCenter1, lCenter2);
                }
            }
            else                //直角三角形进行分解
            {
                return Math.Sqrt(lCenter1 * lCenter1 + lCenter2 * lCenter2);     //偏心度
            }
        }

        /// <summary>
        /// Both branches reduce to |(dRx0 − dRx10) − (dRx − dRx1)| / 2; for dRx0 = 10, dRx10 = 6
        /// and dRx = dRx1 = 8 the result is 2.
        /// </summary>
        public static double CalcHalfEccentricity(double dRx0,double dRx10,double dRx,double dRx1,int nTestShape)
        {
            if (1 == nTestShape)            //两点算法
            {
                double dI_Dis = (dRx0 - dRx10) / 2.0f;
                double dD_Dis = (dRx - dRx1) / 2.0f;

                return Math.Abs(dI_Dis - dD_Dis);
            }
            else                            //三点法 
            {
                double dData1 = dRx0 - ((dRx0 + dRx10) / 2.0f);
                double dData2 = dRx - ((dRx + dRx1) / 2.0f);

                return Math.Abs(dData1 - dData2);
            }
        }

        #endregion

        #region   哈特利变换算法
        /// <summary>
        ///快速哈特利变换，对数组中的数据进行哈特利变换
        /// </summary>
        /// <param name="X">数组</param>
        /// <param name="n">采样点个数</param>
        public static void fht(ref double[] X, int n)
        {
            // tempX refers to the same array as X, so the transform runs in place on the caller's
            // data.
            double[] tempX = X;
            int i, j, l, L = 0, k, nb, k1, k2, n2, half;
            double Cm, Cx, Sm, Sx, cosA, sinA;
            double t;
            int il;

            //自动判定次数
            j = 1; i = 1;
            // Finds L = log2(n) by doubling, so n = 8 stops at L = 3. n must be a power of two
            // from 2 to 32768; otherwise the loop runs out and L ends at 15.
            for (; i < 16; i++)
            {
                L = i; j = 2 * j;
                if (j == n) break;
            }
            //比特反相排序
            int m = n - 1;
            // Bit-reversal permutation: j is stepped as a reversed-bit counter by clearing set
            // bits from the top and then setting the next one, and the i < j test swaps each pair
            // only once.
            j = 0;
            for (i = 0; i < m; i++)
            {
                if (i < j)
                {
                    t = tempX[j]; tempX[j] = tempX[i]; tempX[i] = t;
                }
                k = n / 2;
                while (k < (j + 1))
                {
                    j -= k;
                    k /= 2;
                }
                j += k;
            }

            //一次码位迭代运算 
            for (i = 0; i < n; i += 2)
            {
                // The first stage works on adjacent pairs and needs no trigonometry: each pair
                // becomes its sum and difference.
                t = tempX[i]; tempX[i] = t + tempX[i + 1]; tempX[i + 1] = t - tempX[i + 1];
            }
            nb = 1;
            //二次码位迭代 
            for (l = 2; l <= L; l++)
            {
                // Each later stage doubles the half-block size; the two butterflies at the start
                // of each block are plain sums and differences, and the inner loop handles the
                // remaining angle steps i·2π/m.
                half = nb;
                nb = half + half;
                m = nb + nb;
                Cm = 2 * Math.PI / m;
                for (j = 0; j < n; j += m)
                {
                    k1 = j + nb;
                    k2 = j + half;
                    n2 = k1 + half;
                    t = tempX[j];
                    tempX[j] = t + tempX[k1];
                    tempX[k1] = t - tempX[k1];
                    t = tempX[k2];
                    tempX[k2] = t + tempX[n2];
                    tempX[n2] = t - tempX[n2];
                    Cx = Cm;
                    for (i = 1; i < half; i++)
                    {
                        il = j + i;
                        k1 = j - i + nb;
                        k2 = il + nb;
                        n2 = k1 + nb;
                        // Cos and Sin are recomputed for every butterfly from Cx = i·Cm. The
                        // output is not scaled, which is why hilbth multiplies by 1/n after its
                        // second pass.
                        cosA = Math.Cos(Cx);
                        sinA = Math.Sin(Cx);
                        Sx = tempX[k2] * cosA + tempX[n2] * sinA;
                        Sm = tempX[k2] * sinA - tempX[n2] * cosA;
                        Cx = (i + 1) * Cm;
                        t = tempX[il];
                        tempX[il] = t + Sx;
                        tempX[k2] = t - Sx;
                        t = tempX[k1];
                        tempX[k1] = t + Sm;
                        tempX[n2] = t - Sm;
                    }
                }
            }
            X = tempX;
        }
        /// <summary>
        /// 哈特利反变换
        /// </summary>
        /// <param name="X">要进行哈特利反变换的数组</param>
        /// <param name="n">数组中的数据</param>
        public static void hilbth(ref double[] X, int n)
        {
            double[] tempX = X;

            int i, d, e;
            double t;
            // For n = 8, e = 4 and d = 5. After the first fht, entries 1..e−1 swap with their
            // mirror n−i (1↔7, 2↔6, 3↔5), entries d..n−1 are negated, and entries 0 and e are
            // zeroed before the second fht.
            e = n / 2; d = e + 1;
            fht(ref tempX, n);
            //交换对称位置的数据
            for (i = 1; i < e; i++)
            {
                t = tempX[i]; tempX[i] = tempX[n - i]; tempX[n - i] = t;
            }
            for (i = d; i < n; i++)
                tempX[i] = -1.0 * tempX[i];
            tempX[0] = 0;
            tempX[e] = 0;
            fht(ref tempX, n);
            // Two unscaled Hartley passes multiply the data by n, so scaling by 1/n restores the
            // amplitude.
            t = 1.0 / n;
            for (i = 0; i < n; i++) tempX[i] *= t;

            X = tempX;
        }
        #endregion

        #region 自适应算法
        /// <summary>
        ///自适应算法
        /// </summary>
        /// <param name="x">原始波形数据</param>
        /// <param name="d">剔除噪声信号的数据</param>
        /// <param name="n">待处理数据点个数</param>
        /// <param name="w">滤波器的权值，滤波器系数组</param>
        /// <param name="m">滤波器抽头数</param>
        /// <param name="r">遗忘系数</param>
        public static void rls(double[] x, double[] d, int n, double[] w, int m, double r)
        {
            int i, j, k;
            double temp;
            double temp1;
            double[] k1, k2, p;
            double[,] _p;
            // x and d need at least n entries and w at least m; m must be at least 1 because p[0]
            // is written on every step.
            k1 = new double[m];//滤波器权值的修改量
            k2 = new double[m];
            p = new double[m];//存x[k]
            _p = new double[m, m];
            for (i = 0; i < m; i++)
            {
                for (j = 0; j < m; j++)
                {
                    _p[i, j] = 0.0;
                }
            }
            // The inverse-correlation matrix starts at 1e8 times the identity, and the tap-delay
            // vector p starts at zero.
            for (i = 0; i < m; i++)
            {
                _p[i, i] = 1.0E+8;
                p[i] = 0;
            }

            for (k = 0; k < n; k++)
            {
                // p holds the last m inputs with the newest in p[0]; the input must be read here
                // before x[k] is overwritten below.
                p[0] = x[k];                  //x(k) dimension m*1行的进来

                // k2 = P·p / r; dividing it by 1 + pᵀ·k2 then gives the gain vector k1.
                for (j = 0; j < m; j++)
                {
                    k2[j] = 0.0;
                    for (i = 0; i < m; i++)
                    {
                        k2[j] = k2[j] + (1.0 / r) * _p[j, i] * p[i];//*k2 m*1  _p m*m  p m*1 k2保存的中间结果
                    }
                }

                temp1 = 1.0;
                for (i = 0; i < m; i++)
                {
                    temp1 = temp1 + k2[i] * p[i];//p[]=m*1  k2[]=m*1
                }

                for (i = 0; i < m; i++)
                {
                    k1[i] = k2[i] / temp1;//*k1 m*1 
                }

                // x[k] is replaced by the filter output wᵀ·p, so on return x holds the filtered
                // signal instead of the input.
                x[k] = 0.0;
                for (i = 0; i < m; i++)
                {
                    x[k] = x[k] + w[i] * p[i];
                }
                // The error against the reference d[k] moves each weight along the gain. w is
                // updated in place, so its values on entry are the starting weights and on return
                // the adapted ones.
                temp = d[k] - x[k];// 误差   x[k] = w'*x; 1*m * m*1
                for (i = 0; i < m; i++)
                {
                    w[i] = w[i] + k1[i] * temp;
                }

                // P becomes P/r − k1·k2ᵀ; r divides here and in k2, so it must not be zero.
                for (j = 0; j < m; j++)
                {
                    for (i = 0; i < m; i++)
                    {
                        _p[j, i] = (1.0 / r) * _p[j, i] - k1[j] * k2[i];
                    }
                }

                // Shifts the delay line so the next sample can enter at p[0]; the oldest value
                // drops off the end.
                for (i = m - 1; i >= 1; i--)
                {
                    p[i] = p[i - 1];//m*1
                }
            }
            //释放资源
            k1 = null;
            k2 = null;
            p = null;
            _p = null;
        }
        #endregion

        /// <summary>
        /// 计算阶乘
        /// </summary>
        /// <returns></returns>
        public static int GetFactorial(int n)
        {
            // Values below 3 return at once: 0 gives 1, and 1 and 2 give themselves. Larger n
            // multiply down to 2, e.g. 5 gives 120; 13! and above exceed int range.
            if (3 > n)
            {
                return n == 0 ? 1 : n;
            }
            int nRet = 1;
            for (int i = n; i > 1; i--)
                nRet *= i;
            return nRet;
        }
    }

    #endregion

    #region 字段结构
    /// <summary>
    /// Plain pair of real and imaginary parts in single precision.
    /// </summary>
    public struct Complex
    {
        public float Re { get; set; }
        public float Im { get; set; }
    }
    #endregion

    #region 数据类型
    public class ArrayInitalize
    {
        /// <summary>
        /// Sets each of the first bytessize bytes of an array of a primitive type to the low byte
        /// of val. It works on bytes, not elements, so for a float array only val 0 makes every
        /// element zero.
        /// </summary>
        public static void memset(Array buffer, int val, int bytessize)
        {
            if (buffer == null || bytessize == 0)
                return;

            // 将buffer换为byte[]
            int buLen = Buffer.ByteLength(buffer);
            // The count is clipped to the array's size in bytes: a four-element float array with
            // bytessize 100 gets 16 bytes set.
            bytessize = bytessize > buLen ? buLen : bytessize;

            byte[] bufferLst = new byte[bytessize];
            Buffer.BlockCopy(buffer, 0, bufferLst, 0, bytessize);
            for (int i = 0; i < bytessize; i++)
                bufferLst[i] = (byte)val;
            Buffer.BlockCopy(bufferLst, 0, buffer, 0, bytessize);
        }
    }
    #endregion
    #region 包络
    /// <summary>
    /// Point with an integer position X and a float value Y.
    /// </summary>
    class EnvelopePoint
    {
        public int X { get; set; }
        public float Y { get; set; }
        public EnvelopePoint()
        {

        }
        public EnvelopePoint(int _x, float _y)
        {
            X = _x;
            Y = _y;
        }
    }
    /// <summary>
    /// Pair of integer positions X1 and X2.
    /// </summary>
    class ExtremumRange
    {
        public int X1 { get; set; }//best wave extremum 1
        public int X2 { get; set; }//best wave  extremum 2

        public ExtremumRange()
        {

        }

        public ExtremumRange(int x1, int x2)
        {
            X1 = x1;
            X2 = x2;
        }

    }
    /// <summary>
    /// Interval from X1 to X2 with an entry point (Xin, Yin) and an exit point (Xout, Yout). The
    /// constructors that take a single x and y set both points to it, and the copy constructor
    /// copies all seven values.
    /// </summary>
    public class ExtremumRange2
    {
        public double X1  {get; set;}	//best wave extremum 1
        public double X2 {get; set;}	//best wave  extremum 2
        public double Xin  { get; set; }
        public double Yin  {get; set;}
        public double Xout { get; set; }
        public double Yout {get; set;}
        public int Tb {get; set;}		//外1、中0、内-1轨迹
        public ExtremumRange2() { }
        public ExtremumRange2( double x1,  double x2,  double x,  double y) 
        { 
            X1 = x1; 
            X2 = x2; 
            Yin = Yout = y;
            Xin = Xout = x;
        }
        public ExtremumRange2(double x1, double x2, double x, double y,int tb)
        {
            X1 = x1;
            X2 = x2;
            Yin = Yout = y;
            Xin = Xout = x;
            Tb = tb;
        }
        public ExtremumRange2(double x1, double x2, double xin, double yin, double xout, double yout, int tb) 
        { 
            X1 = x1;X2 = x2; 
            Yin = yin; 
            Xin = xin; 
            Yout = yout; 
            Xout = xout; 
            Tb = tb; 
        }
        public ExtremumRange2(ExtremumRange2 others)
        {
            X1 = others.X1;
            X2 = others.X2;
            Yin = others.Yin;
            Xin = others.Xin;
            Yout = others.Yout;
            Xout = others.Xout;
            Tb = others.Tb;
        }
    }
    /// <summary>
    /// Orders intervals by the higher of Yin and Yout, highest first: peaks 5 and 3 compare as −1,
    /// so a sort puts the 5 first.
    /// </summary>
    public class ExtremumRange2Comparer : IComparer
    {
        #region IComparer<TKey> Members
        public ExtremumRange2Comparer()
		{
		}


        public int Compare(object x, object y)
        {
            ExtremumRange2 tx = x as ExtremumRange2;
            ExtremumRange2 ty = y as ExtremumRange2;
            if (tx == null || ty == null)
                return 1;
            //比较两个区间的最大峰值
            double maxX = tx.Yin > tx.Yout ? tx.Yin : tx.Yout;
            double maxY = ty.Yin > ty.Yout ? ty.Yin : ty.Yout;

            if (maxX < maxY)
                return 1;
            else if (maxX > maxY)
                return -1;

            return 0; 

        }
        #endregion
    }
    /// <summary>
    /// Holds integer positions Xin, Xout and Xc and a double Yc; the copy constructor leaves every
    /// field at zero when given null.
    /// </summary>
    public class WaveCrest
    {
        public int Xin { get; set; }
        public int Xout { get; set; }
        public int Xc { get; set; }
        public double Yc { get; set; }
        public WaveCrest()
        { }
        public WaveCrest(int x1, int x2, int x, double y)
        {
            Xin = x1;
            Xout = x2;
            Yc = y;
            Xc = x;
        }
        public WaveCrest(WaveCrest others)
        {
            if (others == null)
                return ;
            Xin = others.Xin;
            Xout = others.Xout;
            Yc = others.Yc;
            Xc = others.Xc;
        }
    }

    #endregion
}
