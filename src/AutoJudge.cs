/*
 * Prepares a raw waveform for the inherited WaveBin_FromAveAbsAmp pick and converts its results.
 * judge re-centres the short samples, filters them in place through SpecialDatProcessForAutoRead,
 * passes the float buffer on, and makes the returned positions relative to DelayTime. The
 * preprocessing pads the signal ahead with a line built from a least-squares slope
 * (MinSqrMethod_Sng). It then runs LowpassFilter and/or HighpassFilter over the padded buffer and
 * copies back only the original span. Both filters round each stored output with VBint.
 */
using System;

namespace GarroRa
{
    public class Autojudge : AutoRead_FirstArrival
    {
        private const double pi = 3.14159265;

        private const double sqrt2 = 1.41421356;

        /// <summary>
        ///  判定并返回首波波谷对应的时间差    
        /// </summary>
        public long judge(short[] source, int slen, float dT, float DelayTime, float Fre_Expect, int AmpNP, ref int A_Index, ref int T_Index, ref int CT_Index, bool IsFiltH, float FiltH, bool IsFiltL, float FiltL)
        {
            int slen2 = slen;
            int i = 0;

            float[] dbuff = new float[slen];

            long retT = 0;

            for (i = 0; i < slen2; i++)
            {
                // Subtracts 2048 from every sample; the preprocessing later keeps its padding ramp
                // within -2048..2047, the range of such shifted values.
                dbuff[i] = source[i] - 2048;
            }

            // The same array is passed as input and output; the routine copies d1 into its own
            // buffer before it writes d2, so in-place use works.
            SpecialDatProcessForAutoRead(dbuff, dbuff, dT, IsFiltH, FiltH, IsFiltL, FiltL, slen);

            bool judgestate = true;
            float tStart;
            float tEnd;
            float H = 0;
            float a = 0;

            float tTemp = 0;
            float eA = 0, eT = 0;
            float _A_Index = 0, _T_Index = 0, _CT_Index = 0;
            //为20M波形数据自动判时做准备，将数据按20个一组取平均绝对值，平均绝对值最大的那组数据组的中心位置即为
            //首波波谷位置


            tStart = DelayTime;
            // Time of the last sample, e.g. DelayTime 10, slen 1024, dT 0.5 gives 10 + 1023*0.5 =
            // 521.5.
            tEnd = tStart + (slen - 1) * dT * 1;

            bool IsE = false;

            float velocityF = 2.5f;
            //判时,输出在波形中相应的点
            retT = WaveBin_FromAveAbsAmp(dbuff, ref dT, ref DelayTime, ref tStart, ref tEnd, ref Fre_Expect,
                ref judgestate, ref H, 2, ref velocityF, ref AmpNP, ref a, ref _A_Index,
                ref _T_Index, ref _CT_Index, ref tTemp, ref eA, ref eT, ref IsE);

            dbuff = null;

            // Subtracting DelayTime and truncating to int turns the returned positions into
            // offsets from the start, e.g. 130.7 - 10 gives 120.
            A_Index = (int)(_A_Index - DelayTime);
            T_Index = (int)(_T_Index - DelayTime);
            CT_Index = (int)(_CT_Index - DelayTime);
            return retT;
        }

        /// <summary>
        /// 预处理数据
        /// </summary>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <param name="tmpST"></param>
        private void SpecialDatProcessForAutoRead(float[] d1, float[] d2, float tmpST, bool IsFiltH, float FiltH, bool IsFiltL, float FiltL, int datlen)
        {
            //by defoult filter-parameter
            float[] dtmp = null;
            long i;
            long pp = 0;
            long pp1;

            float A = 0;
            float b = 0;
            int t0 = 0;

            float[] d3buff, d4buff;

            d3buff = new float[datlen];
            d4buff = new float[datlen];

            if (IsFiltL || IsFiltH)
            {
                // The fit window is 10/dT clamped to 8..32 samples, e.g. dT 0.5 gives 20, dT 0.1
                // gives 100 and then 32, dT 2 gives 5 and then 8. With neither filter on, pp stays
                // 0, no padding is built and d2 receives d1 unchanged.
                pp = (long)(10 / tmpST);
                if (pp > 32)
                    pp = 32;
                else if (pp < 8)
                    pp = 8;
            }
            for (i = 0; i < datlen; i++)
            {
                d4buff[i] = d1[i];
            }


            for (i = 0; i < pp; i++)
            {
                d3buff[i] = d4buff[i];
            }

            // Only the slope over the first pp samples is used here; the intercept is not read.
            A = MinSqrMethod_Sng(d3buff, 0, pp - 1, A, b);

            // The padding is four fit windows long, e.g. pp 20 gives 80 samples ahead of the data.
            pp1 = 4 * pp;
            dtmp = new float[datlen + pp1];


            // Resets A when the ramp's far end t0 - pp1*A would leave -2048..2047, using (t0 -
            // 2047)/pp1 or (t0 + 2048)/pp1 instead.
            if (t0 - pp1 * A > 2047)
                A = (t0 - 2047) / COMPARE_ZERO(pp1);
            else if (t0 - pp1 * A < -2048)
                A = (t0 + 2048) / COMPARE_ZERO(pp1);
            t0 = VBint(d4buff[0]);

            for (i = 0; i < pp1; i++)
            {
                // The ramp ends one slope step before the first real sample, e.g. t0 100, A 0.5,
                // pp1 80 gives dtmp[0] = 60 and dtmp[79] = 99.5, which rounds to 100. The filters'
                // start-up response falls over this padding rather than over the data.
                dtmp[i] = VBint(t0 - (pp1 - i) * A);
            }
            for (i = 0; i < datlen; i++)
            {
                dtmp[i + pp1] = d4buff[i];
            }

            // The low-pass runs before the high-pass on the same padded buffer. Dividing dT by
            // 1,000,000 gives the step whose reciprocal both filters treat as the sampling rate.
            if (IsFiltL)
                LowpassFilter(dtmp, dtmp, (int)(datlen + pp1), (tmpST / 1000000), FiltL);
            if (IsFiltH)
            {
                // The high-pass cutoff is truncated to a whole number, e.g. 150.7 becomes 150.
                pp = (long)FiltH;
                HighpassFilter(dtmp, dtmp, (int)(datlen + pp1), tmpST / 1000000, pp);
            }

            for (i = 0; i < datlen; i++)
            {
                // Drops the padding by reading from offset pp1, so the caller gets back exactly
                // datlen samples.
                d2[i] = dtmp[i + pp1];
            }

            if (dtmp != null)
                dtmp = null;
            if (d4buff != null)
                d4buff = null;
            if (d3buff != null)
                d3buff = null;
        }

        /// <summary>
        /// y=A*x+b直线方程参数
        /// </summary>
        /// <param name="sour">y数组</param>
        /// <param name="L0">x起点</param>
        /// <param name="L1">x终点</param>
        /// <param name="A"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        private float MinSqrMethod_Sng(float[] sour, long L0, long L1, float A, float b)
        {
            long i;
            float Sumx;
            float Sumy;
            float Sumxy;
            float SumxSumx;
            Sumxy = 0;
            // Points are counted inclusively; L1 = L0 - 1 gives n = 0.
            float n = L1 - L0 + 1;
            Sumx = 0;
            Sumy = 0;
            SumxSumx = 0;
            for (i = L0; i <= L1; i++)
            {
                Sumx += i;
                Sumy += sour[i];
                SumxSumx += i * i;
                Sumxy += sour[i] * i;
            }
            // The denominator is n·Σx² − (Σx)², e.g. x = 0..7 gives 8*140 - 28² = 336. When it is
            // near zero (one point or none), the slope is returned as 1e10.
            if (Math.Abs(n * SumxSumx - Sumx * Sumx) > 0.000001)
                A = (n * Sumxy - Sumx * Sumy) / COMPARE_ZERO(n * SumxSumx - Sumx * Sumx);
            else
                A = 10000000000;
            b = (Sumy - A * Sumx) / n;
            return A;
        }

        /// <summary>
        /// 低通滤波
        /// </summary>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <param name="len"></param>
        /// <param name="cycle"></param>
        /// <param name="freq"></param>
        private void LowpassFilter(float[] d1, float[] d2, int len, float cycle, float freq)
        {
            // _buff holds the unrounded outputs; its first two entries are the raw inputs that
            // seed the recursion.
            float[] _buff = new float[len];
            int i;
            for (i = 0; i < len; i++)
                _buff[i] = d1[i];
            if (d1 != d2)
                for (i = 0; i < len; i++)
                    d2[i] = d1[i];
            // A zero step leaves d2 as a plain copy, which avoids computing 1/0 for f0.
            if (cycle == 0)
                return;
            float A, A1, A2, C1;
            float f0 = 1 / cycle;
            // These are second-order recursive coefficients with √2 damping. All are normalised by
            // A, so the input term is C1·(x[n-2] + 2x[n-1] + x[n]).
            A = (float)((f0 * f0 + pi * pi * freq * freq + sqrt2 * pi * freq * f0) * 1);
            A1 = (float)(2 * f0 * f0 - 2 * pi * pi * freq * freq) / A * 1;
            A2 = (float)(f0 * f0 + pi * pi * freq * freq - sqrt2 * pi * freq * f0) / A * 1;

            C1 = (float)(pi * pi * freq * freq / A * 1);

            float pre1 = _buff[0];
            float ori = _buff[1];
            float now;

            d2[0] = _buff[0];
            d2[1] = _buff[1];
            for (i = 2; i < len; i++)
            {
                // d2[i] still holds the input here because outputs have been written only up to
                // i-1; pre1 and ori carry the two previous inputs.
                now = d2[i];
                _buff[i] = -A2 * _buff[i - 2] + A1 * _buff[i - 1] + C1 * (pre1 + 2 * ori + now);
                pre1 = ori;
                ori = now;
                // The recursion feeds back the unrounded _buff values, and only the stored output
                // is rounded.
                d2[i] = VBint(_buff[i]);
            }

            if (_buff != null)
                _buff = null;
        }

        /// <summary>
        /// 高通滤波
        /// </summary>
        /// <param name="sour"></param>
        /// <param name="dest"></param>
        /// <param name="datlen"></param>
        /// <param name="Time"></param>
        /// <param name="FiltH"></param>
        private void HighpassFilter(float[] sour, float[] dest, int datlen, float Time, long FiltH)
        {
            double K, Den, C0, A1, A2;
            double dat0, dat1, dat2;
            int i;
            int endd = datlen - 1;
            float[] _buff = new float[datlen];

            double pp = FiltH;//截止频率Hz
            double pp1 = pi;
            K = (float)(pp * 1f);
            // Pre-warped frequency K = tan(π·FiltH·Time), e.g. FiltH 100 and Time 1e-6 give K ≈
            // 3.14e-4.
            K = System.Math.Tan(pp1 * K * Time);
            Den = (K * K + sqrt2 * K + 1);
            // In this filter A2 multiplies y[n-1] and A1 multiplies y[n-2]. C0 scales the second
            // difference x[n-2] - 2x[n-1] + x[n].
            A2 = -1 * (2 * K * K - 2) / Den;
            A1 = (K * K + 1 - sqrt2 * K) / Den * 1;
            C0 = 1 / Den;
            dat1 = sour[0];
            dat2 = sour[1];

            // The first two outputs use shortened forms of the difference equation, because the
            // earlier samples they would need do not exist.
            _buff[0] = (float)(C0 * sour[0]);
            _buff[1] = (float)(A2 * sour[0] + C0 * (sour[1] - 2 * dat1));

            dest[0] = VBint(_buff[0]);
            dest[1] = VBint(_buff[1]);

            for (i = 2; i <= endd; i++)
            {
                dat0 = sour[i];
                _buff[i] = (float)(-A1 * _buff[i - 2] + A2 * _buff[i - 1] + C0 * (dat1 - 2 * dat2 + dat0));
                dat1 = dat2;
                dat2 = dat0;
                dest[i] = VBint(_buff[i]);
            }

            if (_buff != null)
                _buff = null;
        }

        private int VBint(Single f)
        {
            // Rounds half away from zero, e.g. 2.5 gives 3, -2.5 gives -3, 2.4 gives 2.
            if (f > 0)
                return (int)(f + 0.5);
            else if (f < 0)
                return (int)(f - 0.5);
            return 0;
        }
    }
}
