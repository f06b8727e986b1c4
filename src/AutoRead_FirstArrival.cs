/*
 * Base class of Autojudge: finds the first trough of a record from the mean absolute amplitude of
 * sample groups. The samples between tStart and tEnd (times in µs, delay included, dT µs apart)
 * are taken ampNP at a time (20 when ampNP is not positive); the group whose mean absolute value is
 * largest holds the first trough, at its centre. Times come back with the delay included, and the
 * return value is the trough time less the delay. The other ref arguments are left as passed.
 */
using System;

namespace GarroRa
{
    public class AutoRead_FirstArrival
    {
        /// <summary>
        /// 按组求平均绝对幅值，平均绝对值最大的组中心即为首波波谷
        /// </summary>
        /// <param name="d">去零漂后的波形数据</param>
        /// <param name="dT">采样间隔</param>
        /// <param name="delay">延时</param>
        /// <param name="tStart">判读开始时间（含延时）</param>
        /// <param name="tEnd">判读结束时间（含延时）</param>
        /// <param name="state">判读成功为true</param>
        /// <param name="ampNP">每组的点数</param>
        /// <param name="a">最大组的平均绝对幅值</param>
        /// <param name="aIndex">最大组中绝对幅值最大点的时间</param>
        /// <param name="tIndex">首波波谷时间（组中心）</param>
        /// <param name="ctIndex">组中心时间</param>
        /// <returns>首波波谷对应的时间差（不含延时）</returns>
        protected long WaveBin_FromAveAbsAmp(float[] d, ref float dT, ref float delay, ref float tStart, ref float tEnd, ref float fre, ref bool state, ref float H, int n, ref float velocity, ref int ampNP, ref float a, ref float aIndex, ref float tIndex, ref float ctIndex, ref float tTemp, ref float eA, ref float eT, ref bool isE)
        {
            state = false;
            if (d == null || d.Length == 0 || dT <= 0)
            {
                return 0;
            }
            int groupLen = ampNP > 0 ? ampNP : 20;
            int first = Math.Max(0, (int)((tStart - delay) / dT + 0.5));
            int last = Math.Min(d.Length - 1, (int)((tEnd - delay) / dT + 0.5));
            if (first > last)
            {
                return 0;
            }

            float maxAve = -1;
            int maxGroup = first;
            for (int g = first; g <= last; g += groupLen)
            {
                int end = Math.Min(g + groupLen - 1, last);
                float sum = 0;
                for (int i = g; i <= end; i++)
                {
                    sum += Math.Abs(d[i]);
                }
                float ave = sum / (end - g + 1);
                if (ave > maxAve)
                {
                    maxAve = ave;
                    maxGroup = g;
                }
            }

            int groupEnd = Math.Min(maxGroup + groupLen - 1, last);
            int peak = maxGroup;
            for (int i = maxGroup; i <= groupEnd; i++)
            {
                if (Math.Abs(d[i]) > Math.Abs(d[peak]))
                {
                    peak = i;
                }
            }
            int centre = (maxGroup + groupEnd) / 2;

            a = maxAve;
            aIndex = delay + peak * dT;
            ctIndex = delay + centre * dT;
            tIndex = ctIndex;
            state = true;
            return (long)(centre * dT + 0.5);
        }

        protected float COMPARE_ZERO(float a)
        {
            return CAlgorithm.COMPARE_ZERO(a);
        }
    }
}
