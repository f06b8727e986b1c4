/*
 * Turns a block of sampled integers into a weighted envelope and scans it for discontinuities.
 * Init subtracts the base value and runs CAlgorithm.hilbth on a copy. From the result it stores
 * three arrays: amplitude, phase, and amplitude weighted by the phase step. GetFirstEnvelope and
 * both GetIdealEnvelopePonits overloads start with UpRelationPoints, which keeps the samples from
 * m_startI on where the weighted value and the phase are both non-negative; GetWaveCrests then
 * groups those points into positive crests. Init must succeed first, because the bool queries
 * return false while m_bvaild is false.
 */
using System;
using System.Windows;

namespace GarroRa
{
    public class OptimaEnvelope
    {
        /// <summary>
        /// 原数据信号
        /// </summary>
        private double[] m_pdatas;

        /// <summary>
        /// 原数据包络
        /// </summary>
        private double[] m_pdatafhs;

        /// <summary>
        /// 原数据包络相位
        /// </summary>
        private double[] m_phs;

        /// <summary>
        /// 数据长度
        /// </summary>
        private int m_datalen;

        /// <summary>
        /// 数据是否有效
        /// </summary>
        private bool m_bvaild;

        /// <summary>
        /// 搜索窗宽
        /// </summary>
        private int m_winN;

        /// <summary>
        /// 读取数据起点位置
        /// </summary>
        private int m_startI;

        /// <summary>
        /// 采样点时间
        /// </summary>
        private float m_interval = 1f;

        /// <summary>
        /// 采样数据的基准值
        /// </summary>
        private short m_basevalue = 2048;

        #region 构造函数
        /// <summary>
        /// Leaves the instance invalid until Init is called, so the bool queries return false.
        /// </summary>
        public OptimaEnvelope()
        {
        }

        public OptimaEnvelope(short[] pdatas, int startI, int datalen, float interval, int winN,
            bool issubbase = true, short _basevalue = 2048)
        {
            // Follows the same rules as Init: an argument set that fails its checks leaves the
            // object invalid instead of filling it.
            Init(pdatas, startI, datalen, interval, winN, issubbase, _basevalue);
        }
        #endregion

        #region 初始化操作
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="pdatas">信号，short类型需要减去基准值,输入数据已经去除直流偏置</param>
        /// <param name="startI">数据起始位置</param>
        /// <param name="datalen">数据长度</param>
        /// <param name="interval">数据采样间隔</param>
        /// <param name="basevalue">基准值</param>
        /// <param name="winN">窗宽</param>
        /// <returns></returns>
        public void Init(short[] pdatas, int startI, int datalen, float interval, int winN,
            bool issubbase = true, short _basevalue = 2048)
        {

            // Cleared first so that a rejected call leaves the object invalid, even when arrays
            // from an earlier successful Init are still held.
            m_bvaild = false;
            // Rejects null input, fewer than three samples, a window under 2 and a start at or
            // past the end. pdatas must hold at least datalen values, because the copy below reads
            // indices 0 to datalen - 1.
            if (pdatas == null || datalen < 3 || winN < 2 || startI >= datalen)
            {
                return;
            }

            // A negative start is clamped to 0. startI only limits the scans in AbsMaxValue and
            // UpRelationPoints; all datalen samples are still converted and transformed.
            startI = (startI < 0) ? 0 : startI;
            m_startI = startI;
            m_basevalue = _basevalue;
            // Rounds a quarter of winN: winN 10 gives 2.5 + 0.5 = 3, and winN 2 gives 1. Only the
            // second GetIdealEnvelopePonits overload reads it, to decide whether a segment still
            // open near the end gets closed.
            m_winN = (int)((winN * 0.5) / 2 + 0.5);

            m_winN = (m_winN < 1) ? 1 : m_winN;
            m_interval = interval;
            m_datalen = datalen;
            m_pdatas = null;
            m_pdatafhs = null;
            m_phs = null;
            m_pdatas = new double[datalen];
            m_phs = new double[datalen];
            m_pdatafhs = new double[datalen];
            double[] pdh = new double[datalen];
            for (int i = 0; i < datalen; i++)
            {
                // pdh keeps a working copy because it is passed by ref to CAlgorithm.hilbth below,
                // while m_pdatas must keep the base-subtracted samples.
                m_pdatas[i] = pdatas[i] - _basevalue;
                pdh[i] = m_pdatas[i];
            }

            // After the call, pdh is paired with m_pdatas as a second component; together they
            // give the magnitude and the phase in the loop below.
            CAlgorithm.hilbth(ref pdh, datalen);//正变换
            for (int i = 0; i < datalen; i++)
            {
                // The phase is the arctangent of pdh over the sample, so it lies strictly between
                // -π/2 and π/2. A zero sample is handled apart to avoid dividing by zero: it gives
                // ±π/2 by the sign of pdh, or 0 when both are zero.
                if (m_pdatas[i] != 0)
                {
                    m_phs[i] = Math.Atan(pdh[i] / m_pdatas[i]);
                }
                else if (pdh[i] == 0)
                {
                    m_phs[i] = 0;
                }
                else
                {
                    m_phs[i] = pdh[i] > 0 ? Math.PI * 0.5 : -Math.PI * 0.5;
                }

                // Magnitude of the pair: for example, sample 3 with pdh 4 gives 5.
                m_pdatafhs[i] = Math.Sqrt(m_pdatas[i] * m_pdatas[i] + pdh[i] * pdh[i]);
            }
            // pdh is reused to hold each sample's phase step to the next one; the last slot has no
            // successor and is set to 0.
            for (int i = 0; i < m_datalen - 1; i++)
            {
                pdh[i] = m_phs[i + 1] - m_phs[i];
            }
            pdh[m_datalen - 1] = 0;

            double maxv;
            maxv = 0;
            // maxv is the largest absolute phase step from m_startI on. When every step is zero it
            // is forced to 1, so the division below stays finite.
            AbsMaxValue(pdh, m_datalen, out maxv);
            maxv = (maxv == 0) ? 1 : maxv;
            // Weights each magnitude by its phase step divided by maxv and negates it: magnitude
            // 5, step -0.2 and maxv 0.5 give 2. Samples whose phase decreases therefore end up
            // positive, and UpRelationPoints keeps only non-negative values.
            for (int i = 0; i < m_datalen; i++)
            {
                m_pdatafhs[i] = (-1) * m_pdatafhs[i] * pdh[i] / maxv;
            }
            m_pdatafhs[datalen - 1] = 0;
            pdh = null;

            // Set only after all three arrays are filled.
            m_bvaild = true;
        }

        /// <summary>
        /// Drops the arrays but leaves m_bvaild unchanged; the bool queries still refuse to run
        /// because they also test m_pdatas for null.
        /// </summary>
        public void Release()
        {
            m_pdatas = null;
            m_phs = null;
            m_pdatafhs = null;
        }
        #endregion

        #region 计算包络
        /// <summary>
        /// 波小分析法：求带有间断点的信号包络
        /// </summary>
        /// <param name="eranges"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public bool GetIdealEnvelopePonits(ref ExtremumRange2[] eranges, ref int len)
        {

            // Needs a successful Init. With more than three relation points it returns true even
            // when no range is found, and eranges and len then keep the values the caller passed.
            if (!m_bvaild || m_pdatas == null || m_datalen < 3)
            {
                return false;
            }

            // Sized m_datalen, which covers every index UpRelationPoints can keep.
            Point[] pts = new Point[m_datalen];
            int nlen = UpRelationPoints(ref pts);
            if (nlen > 3)
            {
                WaveCrest[] wavecrest = new WaveCrest[nlen];
                int nwavenum = GetWaveCrests(pts, nlen, ref wavecrest);
                int fi = 0;
                int ci = 0;
                int j, t;
                int h;//脉冲宽
                int StartIndex = 0;
                int EndIndex = 0;
                double StartValue = 0;
                double EndValue = 0;

                // break_ starts true, so the first falling crest can close a range whose start fi
                // is crest 0.
                bool break_ = true;
                ExtremumRange2[] temparrs = new ExtremumRange2[nwavenum];//极值
                t = 0;
                // Each crest is classed by comparing the envelope value at its Xout point with the
                // value at its Xin point: larger means rising, smaller means falling. m stops one
                // short of each end because m - 1 and m + 1 are both read.
                for (int m = 1; m < nwavenum - 1; ++m)
                {
                    // While no range is open, a falling crest followed by a rising one marks the
                    // start crest fi of a new range.
                    if (!break_ && pts[wavecrest[m - 1].Xout].Y < pts[wavecrest[m - 1].Xin].Y
                        && pts[wavecrest[m].Xout].Y > pts[wavecrest[m].Xin].Y)//检查是否发生跃变
                    {
                        fi = m;
                        break_ = true;
                    }

                    // While a range is open, a falling crest followed by a rising one closes it at
                    // crest ci. If ci equals fi, the range stays open.
                    if (break_ && pts[wavecrest[m + 1].Xout].Y > pts[wavecrest[m + 1].Xin].Y
                        && pts[wavecrest[m].Xout].Y < pts[wavecrest[m].Xin].Y)
                    {
                        ci = m;
                        if (fi != ci)
                        {
                            break_ = false;
                            h = 0;
                            j = 0;
                            StartIndex = EndIndex = 0;
                            // Sums crest widths, in relation-point X units, over crests fi to ci -
                            // 1. It also keeps the last place where a rising crest is followed by
                            // a falling one; that pair's peak positions and values become the
                            // jump's start and end.
                            for (int icjs = fi; icjs < ci; ++icjs)
                            {
                                h = h + (int)(pts[wavecrest[icjs].Xout].X - pts[wavecrest[icjs].Xin].X);
                                ++j;
                                if (pts[wavecrest[icjs + 1].Xin].Y > pts[wavecrest[icjs + 1].Xout].Y
                                    && pts[wavecrest[icjs].Xout].Y > pts[wavecrest[icjs].Xin].Y)//发生不连续点
                                {
                                    StartIndex = wavecrest[icjs].Xc;
                                    StartValue = wavecrest[icjs].Yc;
                                    EndIndex = wavecrest[icjs + 1].Xc;
                                    EndValue = wavecrest[icjs + 1].Yc;
                                }
                            }
                            // A range is stored only if such a pair was found. The width of crest
                            // ci joins the sum, and h becomes the integer mean: widths 6, 8 and 7
                            // give 21 / 3 = 7.
                            if (StartIndex != EndIndex)
                            {
                                h += (int)(pts[wavecrest[ci].Xout].X - pts[wavecrest[ci].Xin].X);
                                ++j;

                                h = (int)(h * 1.0 / j);//脉冲宽
                                // fi and ci are rewritten from crest indices to sample positions
                                // for the stored range. fi is read as a crest index again only
                                // after the start test assigns it afresh, because break_ is now
                                // false.
                                fi = (int)pts[wavecrest[fi].Xin].X;
                                ci = (int)pts[wavecrest[ci].Xout].X;
                                temparrs[t++] = new ExtremumRange2(fi, ci, StartIndex, StartValue, EndIndex, EndValue, h);
                            }
                        }

                    }
                }
                // Builds a new array of exactly t entries, each constructed from its temporary
                // counterpart.
                if (t > 0)
                {
                    len = t;
                    eranges = new ExtremumRange2[t];
                    for (int i = 0; i < t; ++i)
                    {
                        eranges[i] = new ExtremumRange2(temparrs[i]);
                    }
                }
                wavecrest = null;
                temparrs = null;
            }
            else
            {
                nlen = 0;
            }

            pts = null;

            if (nlen != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取曲线的波峰,包括x轴上方波峰和x轴下方波峰
        /// WaveCrest [] wavecrest = new WaveCrest [pointlen];
        /// </summary>
        /// <param name="pts">模拟量非负的上行对应关系点</param>
        /// <param name="len">关系点长度</param>
        /// <param name="wavecrest">波峰</param>
        /// <returns>封包个数</returns>
        public int GetWaveCrests(Point[] pts, int len, ref WaveCrest[] waves)
        {

            // waves needs room for the crests. At most one crest is written per pair of adjacent
            // points, so len - 1 slots are enough.
            if (pts == null || len < 2 || waves == null)
            {
                return 0;
            }

            int wavenum = 0;
            double maxvalue = 0;
            int maxindex = 0;
            // Each pair of adjacent relation points bounds a segment of samples, from the first X
            // up to but not including the second. X values are strictly rising indices, so a
            // segment is never empty.
            for (int i = 0; i < len - 1; ++i)//数据被分割的区域
            {
                maxvalue = double.MinValue;
                maxindex = 0;
                // Finds the first sample of largest magnitude in the segment; maxvalue starts at
                // double.MinValue, so the first sample always replaces it.
                for (int j = (int)pts[i].X; j < (int)pts[i + 1].X; ++j)
                {
                    if (maxvalue < Math.Abs(m_pdatas[j]))
                    {
                        maxvalue = Math.Abs(m_pdatas[j]);
                        maxindex = j;
                    }
                }
                // A crest is made only when the sample at that position is positive; it takes
                // point indices i and i + 1, the sample index and the magnitude. A crest also
                // skips the following segment. With points at 10, 14, 20 and 25, a positive peak
                // in 10–13 records one crest and the scan resumes at 20–24; a negative peak moves
                // on by just one segment.
                if (m_pdatas[maxindex] > 0)//如果是波谷，就抛掉
                {
                    waves[wavenum++] = new WaveCrest(i, i + 1, maxindex, maxvalue);
                    ++i;//波峰波谷是成对的，所以在这儿强制增加i值
                }
            }

            return wavenum;
        }

        /// <summary>
        /// 获取最有理想的极值出现的开始位置
        /// </summary>
        /// <returns></returns>
        public int GetOptimalIdealExtremumIndex()
        {
            // Returns 0 when no range is found; otherwise it returns the Xin of the range that
            // ExtremumRange2Comparer puts first.
            ExtremumRange2[] pranges = null;
            int plen = 0;
            if (!GetIdealEnvelopePonits(ref pranges, ref plen) || pranges == null || plen == 0)
            {
                pranges = null;
                return 0;
            }

            Array.Sort(pranges, new ExtremumRange2Comparer());
            int retval = (int)pranges[0].Xin;
            pranges = null;

            return retval;
        }

        /// <summary>
        /// 获取算法第二步关系点
        /// </summary>
        /// <param name="pts">输入数组，数组大小为 datalen</param>
        /// <param name="datalen">数组长度</param>
        /// <returns>关系点个数</returns>
        private int UpRelationPoints(ref Point[] pts)
        {
            if (pts == null)
            {
                return 0;
            }

            int count = 0;
            // Keeps each index from m_startI on whose weighted envelope and phase are both
            // non-negative, as a point with X the index and Y the weighted value, so X rises
            // strictly. pts needs room for m_datalen - m_startI points.
            for (int i = m_startI; i < m_datalen; ++i)
            {
                //包络值是非负的，包络相位是非负的
                if (!(m_pdatafhs[i] < 0 || m_phs[i] < 0))
                {
                    pts[count].X = i;
                    pts[count++].Y = m_pdatafhs[i];
                }
            }
            return count;
        }

        #endregion



        /// <summary>
        /// 包络二依次寻找跨越分隔线的包络来处理
        /// </summary>
        /// <param name="epts"></param>
        /// <param name="eptlen"></param>
        /// <param name="zeropts"></param>
        /// <param name="zerolen"></param>
        /// <returns></returns>
        public bool GetIdealEnvelopePonits(ref Point[] epts, ref int eptlen, ref Point[] zeropts, ref int zerolen)
        {
            // Only epts and eptlen are reset here. zeropts and zerolen keep the caller's values
            // when Init has not run or there are at most three relation points. Returns true only
            // when at least one jump point is found.
            epts = null;
            eptlen = 0;

            if (!m_bvaild || m_pdatas == null || m_datalen < 3)
            {
                return false;
            }

            Point[] pts = new Point[m_datalen];
            int nlen = UpRelationPoints(ref pts);
            if (nlen > 3)
            {
                int[] wlen = new int[nlen];
                int[] wdevlen = new int[nlen];
                for (int i = 0; i < nlen - 1; ++i)
                {
                    // wlen holds the gaps between adjacent relation points, and wdevlen the change
                    // from one gap to the next. The final wlen slot stays 0, so the last change is
                    // minus the last gap.
                    wlen[i] = (int)(pts[i + 1].X - pts[i].X);
                }
                for (int i = 0; i < nlen - 1; ++i)
                {
                    //计算封包之间的差值
                    wdevlen[i] = wlen[i + 1] - wlen[i];
                }

                Point[] eranges = new Point[nlen];
                Point[] updownpts = new Point[nlen];
                double maxy = 0;
                int icid = 0;
                int ic = 0;
                int ic2 = 0;
                int ic3 = 0;
                int maxi = 0;
                int lastpos_ = 0;
                bool break_ = false;
                // A jump is two consecutive gap changes both larger than 2 in size; gaps 5, 5, 9,
                // 5 give changes 0, 4, -4, so a jump is found at i = 1. The first jump opens a
                // segment at point icid = i + 1 and the next closes it at point ic = i + 1. Each
                // match skips one extra index.
                for (int i = 0; i < nlen - 1; ++i)
                {
                    // Outside a segment, icid follows the last closing point ic, which starts at
                    // 0.
                    icid = break_ ? icid : ic;
                    if (!break_ && Math.Abs(wdevlen[i]) > 2 && Math.Abs(wdevlen[i + 1]) > 2)
                    {
                        icid = i + 1;
                        ++i;//相邻2个波都大于2的发生跳跃，+1操作为了增加效率
                        break_ = true;
                    }
                    else if (break_ && Math.Abs(wdevlen[i]) > 2 && Math.Abs(wdevlen[i + 1]) > 2)
                    {
                        break_ = false;

                        ic = i + 1;
                        maxy = double.MinValue;
                        //查找封包区域中的跳跃点前的包络最大值
                        for (int w = (int)pts[icid].X; w < pts[ic].X; ++w)
                        {
                            if (m_pdatas[w] > maxy)
                            {
                                lastpos_ = w;
                                maxy = m_pdatas[w];
                            }

                        }
                        updownpts[ic3].X = lastpos_;
                        updownpts[ic3++].Y = maxy;//搜索到关键的包络连接极值点，这就是跳跃点

                        eranges[ic2].X = pts[icid].X;
                        eranges[ic2++].Y = pts[icid].Y;
                        eranges[ic2].X = pts[ic].X;
                        eranges[ic2++].Y = pts[ic].Y;
                        ++i;//跳2步继续在下一步搜索
                    }
                }
                //从当前分隔点到eaddr的最大值，剩余的点由主数据决定
                if (break_ && pts[icid].X < m_datalen - m_winN)
                {
                    ic = nlen - 1;
                    maxy = double.MinValue;
                    for (int i = (int)pts[icid].X; i < pts[ic].X; ++i)
                    {
                        if (m_pdatas[i] > maxy)
                        {
                            lastpos_ = i;
                            maxy = m_pdatas[i];
                        }
                    }
                    updownpts[ic3].X = lastpos_;
                    updownpts[ic3++].Y = maxy;//搜索到关键的包络连接极值点，这就是跳跃点


                    eranges[ic2].X = pts[icid].X;
                    eranges[ic2++].Y = pts[icid].Y;
                    eranges[ic2].X = pts[ic].X;
                    eranges[ic2++].Y = pts[ic].Y;
                }


                // epts receives the ic3 jump points and zeropts the ic2 boundary points, each
                // copied into an array of exact size.
                nlen = ic3;
                eptlen = nlen;
                epts = new Point[nlen];
                for (int i = 0; i < nlen; ++i)
                {
                    epts[i].X = updownpts[i].X;
                    epts[i].Y = updownpts[i].Y;
                }
                zerolen = ic2;
                zeropts = new Point[ic2];
                for (int i = 0; i < ic2; ++i)
                {
                    zeropts[i].X = eranges[i].X;
                    zeropts[i].Y = eranges[i].Y;
                }

                eranges = null;
                pts = null;
                wlen = null;
                wdevlen = null;
            }
            else
            {
                nlen = 0;
            }

            pts = null;

            if (nlen != 0)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// 计算绝对值最大值
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="datalen"></param>
        /// <param name="maxval"></param>
        /// <returns></returns>
        private int AbsMaxValue(double[] datas, int datalen, out double maxval)
        {
            // Scans from m_startI, not from 0, and keeps the first index of the largest magnitude.
            // An all-zero range gives maxval 0 and position -1.
            if (datas == null || datalen < 1)
            {
                maxval = 0;
                return -1;
            }

            maxval = 0;
            int pos = -1;
            for (int i = m_startI; i < datalen; ++i)
            {
                if (maxval < Math.Abs(datas[i]))
                {
                    maxval = Math.Abs(datas[i]);
                    pos = i;
                }
            }
            return pos;
        }

        /// <summary>
        /// 获得第一次算法的包络
        /// </summary>
        /// <param name="epts"></param>
        /// <param name="eptlen"></param>
        /// <returns></returns>
        public bool GetFirstEnvelope(ref Point[] epts, ref int eptlen)
        {
            // Returns true whenever there are more than three relation points, even if no crest is
            // found; in that case epts stays null and eptlen stays 0.
            epts = null;
            eptlen = 0;

            if (!m_bvaild || m_pdatas == null || m_datalen < 3)
            {
                return false;
            }

            Point[] pts = new Point[m_datalen];
            int nlen = UpRelationPoints(ref pts);
            if (nlen > 3)
            {
                WaveCrest[] wavecrest = new WaveCrest[nlen];
                int nwavenum = GetWaveCrests(pts, nlen, ref wavecrest);

                if (nwavenum > 0)
                {
                    // Each crest contributes its Xin and Xout relation points in that order, so
                    // three crests give six points.
                    eptlen = nwavenum * 2;
                    epts = new Point[eptlen];
                    for (int i = 0; i < nwavenum; ++i)
                    {
                        epts[2 * i].X = (int)pts[wavecrest[i].Xin].X;
                        epts[2 * i].Y = pts[wavecrest[i].Xin].Y;
                        epts[2 * i + 1].X = (int)pts[wavecrest[i].Xout].X;
                        epts[2 * i + 1].Y = pts[wavecrest[i].Xout].Y;
                    }
                }
                wavecrest = null;
            }
            else
            {
                nlen = 0;
            }

            pts = null;
            if (nlen <= 0)
            {
                return false;
            }

            return true;
        }
    }
}
