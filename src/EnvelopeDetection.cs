/*
 * Builds an amplitude envelope from one record of raw samples and derives peaks, a decay rate, a
 * hole echo position and a gain range from it. Init removes the base value, passes a copy through
 * CAlgorithm.hilbth, forms the envelope and phase, and then sets m_bAttenuation, the search start
 * m_3Nt and the reference peak m_IdealMaxValue. get_FirstUpExtremumPoints collects envelope
 * maxima, UpExtremumPoints fits a decay rate to them and thins them, and the public queries build
 * on that result. Queries return 0 or false until Init accepts a record.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace GarroRa
{
    /// <summary>
    ///     根据探测数据计算孔洞最优回波包络线
    /// </summary>
    public class EnvelopeDetection//注意类名 避免与DrawStaff 子类重名
    {
        /// <summary>
        /// Leaves m_bvaild false, so the queries return 0 or false until Init is called.
        /// </summary>
        public EnvelopeDetection() { }
        /// <summary> 构造函数 </summary>
        /// <param name="pdatas">为波形采集机实际一次5U超声的原始采集数据</param>
        /// <param name="datalen">数据长度</param>
        /// <param name="interval">采样间隔</param>
        /// <param name="winN">滤波窗长的一半</param>
        /// <param name="Nt">理想起始位置：Cm/interval diameter in pixel</param>
        /// <param name="vaildlen">半孔长度</param>
        /// <param name="Cv">声速，孔洞诊断默认取1.73</param>
        /// <param name="DelayTime">实验延时时间</param>
        /// <param name="issubbase">是否减除零漂</param>
        public EnvelopeDetection(short[] pdatas, int datalen, float interval, int winN, int Nt, int vaildlen, double Cv, double DelayTime, bool issubbase = true, short _basevalue = 2048)
        {
            // All work is done by Init, so an instance can also be reused by calling Init again
            // with a new record.
            Init(pdatas, datalen, interval, winN, Nt, vaildlen, Cv, DelayTime, issubbase, _basevalue);
        }

        /// <summary> 计算检测包络 </summary>
        /// <param name="pdatas">为波形采集机实际一次5U超声的原始采集数据</param>
        /// <param name="datalen">数据长度</param>
        /// <param name="interval">采样间隔</param>
        /// <param name="winN">滤波窗长的一半</param>
        /// <param name="Nt">理想起始位置：Cm/interval diameter in pixel</param>
        /// <param name="vaildlen">半孔长度</param>
        /// <param name="Cv">声速，孔洞诊断默认取1.73</param>
        /// <param name="issubbase">是否减除零漂</param>
        /// <param name="_basevalue">零漂（默认为2048）</param>
        public void Init(short[] pdatas, int datalen, float interval, int winN, int Nt, int vaildlen, double Cv, double DelayTime, bool issubbase = true, short _basevalue = 2048)
        {
            // State is cleared before validation, so a rejected record leaves the object invalid
            // instead of holding the previous record's results.
            m_pdatas = m_porgdatas = null;
            m_bvaild = false;
            m_bAttenuation = false;
            //数据不合规则返回运行失败
            if (pdatas == null || datalen < 3 || winN < 2 || interval == 0.0 || Cv == 0)
                return;

            m_basevalue = _basevalue;
            m_interval = interval;
            m_datalen = datalen;
            // m_WinN is half of winN by integer division, so winN 8 gives 4 and winN 3 gives 1.
            // Because winN below 2 is rejected, m_WinN is at least 1 and the m_a divisor is never
            // zero.
            m_WinN = winN / 2;
            m_Nt = Nt;
            m_VaildLen = vaildlen;
            // 3·Nt is only a starting value; the attenuation checks below may reset it to 0 or
            // replace it.
            m_3Nt = 3 * m_Nt;
            m_Cv = Cv;
            m_DelayTime = DelayTime;

            /* 算法流程：
             * 1、希尔伯特变换，计算包络 
             * 2、加权平均法获得光滑的包络，窗构成起伏的包络
             * 3、选择孔洞波作为投射波，优化包络 
            */
            //step1、希尔伯特变换
            m_pdatas = new double[m_datalen];
            // m_porgdatas keeps the raw values. m_pdatas first holds the samples minus the base
            // value and is then overwritten with the envelope.
            m_porgdatas = new double[m_datalen];
            double[] pImag = new double[m_datalen];
            double[] pReal = new double[m_datalen];
            m_pphs = new double[m_datalen];
            //计算hilbert变换数部 

            for (int i = 0; i < datalen; i++)
            {
                m_porgdatas[i] = (double)pdatas[i];
                m_pdatas[i] = pdatas[i] - _basevalue;
                pReal[i] = (double)m_pdatas[i];
            }
            // hilbth takes pReal by ref, and its contents afterwards are used as the transformed
            // sequence.
            CAlgorithm.hilbth(ref pReal, datalen);

            //m_pdatas初始信号，ppp包络信号，pphs相位
            double MaxData = Double.MinValue;
            for (int i = 0; i < datalen; i++)
            {
                // Phase is atan(transformed/original). When the original sample is 0, it is +π/2
                // if the transformed value is positive and −π/2 otherwise. The envelope is
                // sqrt(original² + transformed²); for example, original 3 (raw 2051 with base
                // 2048) and transformed 4 give an envelope of 5 and a phase of about 0.927.
                pImag[i] = pReal[i];
                //相位计算
                if (m_pdatas[i] != 0)
                    m_pphs[i] = Math.Atan(pImag[i] / m_pdatas[i]);
                else
                    m_pphs[i] = pImag[i] > 0 ? Math.PI / 2.0 : -Math.PI / 2.0;

                //计算AM的信号包络幅值
                m_pdatas[i] = Math.Sqrt(m_pdatas[i] * m_pdatas[i] + pImag[i] * pImag[i]);

                if (m_pdatas[i] > MaxData)
                    MaxData = m_pdatas[i];
            }
            pReal = null;
            pImag = null;
            // The record counts as valid from here on, even on the early returns below.
            m_bvaild = true;
            // For example, interval 1, Cv 1.73 and m_WinN 4 give 1600π/27.68 ≈ 181.6.
            m_a = 1600.0 * Math.PI / (m_interval * Cv * 4 * m_WinN);

            // get_Ideal3Nt returns round(1600/(4·Cv·interval)/(Cv·interval)). With Cv 1.73 and
            // interval 1 that is 231.2/1.73 ≈ 133.6, which rounds to 134, so attenuation below
            // needs datalen of at least 402.
            int Ideal3Nt = get_Ideal3Nt();
            m_bAttenuation = (Ideal3Nt * 3 > m_datalen) ? false : true; //true： 声波衰减 ；false：声波没衰减

            //声波没有衰减时不需要下面的计算估算最大值
            if (!m_bAttenuation)
            {
                // With no attenuation the reference peak is fixed at 2048 and m_3Nt is 0, so peak
                // searches start at the first sample.
                m_IdealMaxValue = 2048;
                m_3Nt = 0;
                return;
            }

            int tmpIdealPos = 0;
            //过滤一次结果
            int tmpIdeal3Nt = (int)(m_DelayTime / m_interval + 0.5);

            //维修探伤技术中圆筒粗算09（但需要考虑响应时间）：
            if (Ideal3Nt < tmpIdeal3Nt)
            {
                m_IdealMaxValue = 2048;
                // When the delay sample count exceeds Ideal3Nt, the search start becomes
                // 3·Ideal3Nt − delay, clamped at 0. For example, Ideal3Nt 20 and delay 25 give 35.
                m_3Nt = Ideal3Nt * 3 - tmpIdeal3Nt;
                m_3Nt = m_3Nt < 0 ? 0 : m_3Nt;
                return;
            }
            int l3Nt = Ideal3Nt * 3 - tmpIdeal3Nt;
            // Searches the envelope from sample 0 up to, but not including, 3·Ideal3Nt − delay.
            // Since 3·Ideal3Nt ≤ datalen here, that bound never passes the data.
            GetMaxValue(m_pdatas, l3Nt, 0, ref tmpIdealPos, ref m_IdealMaxValue);
            // A reference peak below 512 clears attenuation, but m_3Nt is still updated just
            // below.
            if (m_IdealMaxValue < 512)
                m_bAttenuation = false;
            // The candidate start comes from the peak position. For example, a peak at 40 with
            // delay 25 gives 95, which is kept only if it exceeds 3·m_Nt and is less than
            // m_datalen.
            l3Nt = tmpIdealPos * 3 - tmpIdeal3Nt;
            if (l3Nt > 3 * m_Nt && l3Nt < m_datalen)
                m_3Nt = l3Nt;
        }

        /// <summary>
        /// m_bvaild is left unchanged. get_OptimalEnvelope and get_IdealHoleIndex return 0
        /// afterwards because they test m_pdatas.
        /// </summary>
        public void Release()
        {
            m_pdatas = null;
            m_porgdatas = null;
            m_pphs = null;
        }

        //计算理想起始位置,只能整数,但不够精确
        //使用公式： Nt = d*Cm/2.0/V/T
        //d-深度；Cm-最大声速；V-测试对象的声速;T-实验数据筛选信号频率
        private int get_Ideal3Nt()
        {
            //下面代码为定时机械指示方法，并没有按照式子计算，代码可行性不太好。
            double dTd = 1600.0 / (4.0 * m_Cv * m_interval);
            //方法1：根据探测理论计算Nt

            return (int)(dTd / (m_Cv * m_interval) + 0.5);
        }

        /// <summary>
        /// Uses the same ideal position as get_Ideal3Nt without rounding, and returns 0 when three
        /// times that value passes the data or when it is smaller than the delay in samples.
        /// Otherwise it returns the index of the envelope maximum and overwrites m_IdealMaxValue,
        /// which get_EAforAGC later uses as the fit reference.
        /// </summary>
        public int CalculateRealNt(double delaytime)
        {
            double dTd = 1600.0 / (4.0 * m_Cv * m_interval);
            int l3Nt = (int)(delaytime / m_interval + 0.5);

            dTd = dTd / (m_Cv * m_interval);
            if (m_pdatas == null || dTd * 3 > m_datalen || dTd < l3Nt)
                return 0;
            // For example, dTd 133.65 and delay 25 give (int)400.96 − 25 = 375, capped at
            // m_datalen, so samples 0 to 374 are searched.
            int end3Nt = (int)(3 * dTd) - l3Nt;
            end3Nt = end3Nt > m_datalen ? m_datalen : end3Nt;
            int startnI = 0;
            m_IdealMaxValue = Double.MinValue;
            for (int i = 0; i < end3Nt; i++)
            {
                if (m_pdatas[i] > m_IdealMaxValue)
                {
                    m_IdealMaxValue = m_pdatas[i];
                    startnI = i;
                }
            }
            return startnI;
        }

        public int get_OptimalEnvelope(ref Point[] pts)
        {
            // pts is set to null first, so a call on invalid data returns 0 with pts null.
            pts = null;
            if (!m_bvaild || m_pdatas == null || m_datalen == 0)
                return 0;
            //STEP1:搜索找出上升沿的拐点,保存在idata里
            double[] idata = new double[m_datalen];
            double[] idata2 = new double[m_datalen];
            // Each returned point has X equal to a sample index and Y equal to its peak value,
            // decay-corrected when attenuation is on.
            int pointnum = UpExtremumPoints(ref idata, ref idata2);
            pts = new Point[pointnum];
            for (int i = 0; i < pointnum; i++)
            {
                pts[i].X = idata[i];
                pts[i].Y = idata2[i];
            }
            idata = null;
            idata2 = null;
            return pointnum;
        }

        /// <summary>
        /// With attenuation, takes the first thinned peak whose corrected value exceeds 4096, never
        /// the last peak. Otherwise, or when none qualifies, it takes the largest corrected value.
        /// The result is a sample index.
        /// </summary>
        public int get_IdealHoleIndex()
        {
            if (!m_bvaild || m_pdatas == null || m_datalen == 0)
                return 0;

            //1、获取声波衰变数据
            double[] idata = new double[m_datalen];
            double[] idata2 = new double[m_datalen];
            int nIdealHoleI = -1;
            double dValue = double.MinValue;
            int pointnum = UpExtremumPoints(ref idata, ref idata2);
            if (m_bAttenuation)
            {
                //声波正常衰变
                for (int i = 0; i < pointnum - 1; i++)
                {
                    if (idata2[i]> 4096.0)
                    {
                        nIdealHoleI = i;
                        break;
                    }
                }
            }
            if (nIdealHoleI == -1)
            {
                GetMaxValue(idata2, pointnum, 0, ref nIdealHoleI, ref dValue);
            }
            // Converts the peak's position in the list into its sample index. With no peaks,
            // GetMaxValue yields 0 and idata[0] is still 0, so 0 is returned.
            nIdealHoleI = (int)idata[nIdealHoleI];

            idata = null;
            idata2 = null;
            return nIdealHoleI;
        }

        /// <summary>
        ///     探测方法确定声波衰减曲线
        /// </summary>
        /// <param name="x1"></param>
        /// <param name="x2"></param>
        /// <param name="ae"></param>
        /// <returns></returns>
        public bool get_AutoGainRange(ref int x1, ref int x2, ref double ae)
        {
            // Needs both a valid record and attenuation. ae becomes the largest first-pass peak
            // divided by the envelope at the hole sample.
            if (!m_bvaild || !m_bAttenuation || m_pdatas == null)
                return false;
            int inhole = get_IdealHoleIndex();
            Point[] pts = new Point[m_datalen];
            int ptslen = get_FirstUpExtremumPoints(ref pts, m_datalen);
            ae = GetMaxValue(pts, ptslen) / m_pdatas[inhole];
            // Looks for the first-pass peak within one sample of the hole index; if there is none,
            // the method returns false and leaves x1 and x2 unchanged.
            int n3nt_index2 = -1;
            for (int i = 0; i < ptslen; i++)
            {
                if (Math.Abs(pts[i].X - inhole) <= 1)
                {
                    n3nt_index2 = i;
                    break;
                }
            }
            //声波没有被遮挡
            if (n3nt_index2 == -1)
            {
                pts = null;
                return false;
            }
            // Defaults to 2·m_WinN samples before the hole. Walking back, it stops at the first
            // peak that is not more than 20 above the peak before it. For example, Y values 100,
            // 110, 300 with the hole at the third peak give x1 at the second peak, while 100, 150,
            // 300 keep the default.
            x1 = inhole - 2 * m_WinN;
            if (n3nt_index2 > 0)
            {
                for (int i = n3nt_index2 - 1; i > 0; i--)
                {
                    if (TendencyType(pts[i].Y, pts[i - 1].Y) != 0)
                    {
                        x1 = (int)pts[i].X;
                        break;
                    }
                }
            }
            // Walking forward from the hole, it stops at the first peak not more than 20 above the
            // peak after it; otherwise x2 stays 2·m_WinN samples after the hole.
            x2 = inhole + 2 * m_WinN;
            if (n3nt_index2 < (ptslen - 1))
            {
                for (int i = n3nt_index2 + 1; i < ptslen; i++)
                {
                    if (TendencyType(pts[i].Y, pts[i + 1].Y) != 0)
                    {
                        x2 = (int)pts[i].X;
                        break;
                    }
                }
            }
            // Both ends are clamped to valid sample indexes.
            x1 = x1 < 0 ? 0 : x1;
            x2 = x2 >= m_datalen ? m_datalen - 1 : x2;
            return true;
        }
        #region 检测计算函数 函数有重叠，暂时定义
        /// <summary>
        ///     检索超过扩散区的上升沿象限点(j*winn)
        /// </summary>
        /// <param name="pts"></param>
        /// <param name="ptslen"></param>
        /// <returns></returns>
        private int get_FirstUpExtremumPoints(ref Point[] pts, int ptslen)
        {
            // Scans from m_3Nt, or from 0 when m_3Nt exceeds m_VaildLen, up to m_VaildLen − 2,
            // skipping sample 0. It keeps samples at least as large as both neighbours, so a flat
            // top yields each of its samples; for example, 1, 3, 3, 2 gives indexes 1 and 2.
            // Collection stops at ptslen points.
            if (!m_bvaild || m_pdatas == null || pts == null || ptslen == 0)
                return 0;
            int ptslenI = 0;
            for (int i = (m_3Nt > m_VaildLen) ? 0 : m_3Nt; i < m_VaildLen - 1; i++)
            {
                if (i == 0 || i == (m_VaildLen - 1))
                    continue;
                if (m_pdatas[i] >= m_pdatas[i - 1] && m_pdatas[i] >= m_pdatas[i + 1])
                {
                    pts[ptslenI].X = i;
                    pts[ptslenI++].Y = m_pdatas[i];
                    if (ptslenI == ptslen)
                        break;
                }
            }

            return ptslenI;
        }

        /// <summary>
        ///     三点规则法检测上升沿拐点
        /// </summary>
        /// <param name="Xarr"></param>
        /// <param name="Yarr"></param>
        /// <returns></returns>
        private int UpExtremumPoints(ref double[] Xarr, ref double[] Yarr)
        {
            if (Xarr == null || Yarr == null)
                return 0;
            // The first pass fills pts2, and the decay fit uses these unthinned peaks.
            Point[] pts2 = new Point[m_datalen];
            int ptslen = get_FirstUpExtremumPoints(ref pts2, m_datalen);

            // m_ae is reset to −0.5 on every call. get_EAforAGC replaces it only when attenuation
            // is on; otherwise −0.5 remains.
            m_ae = -0.5;
            double dxdy = 0;
            get_EAforAGC(pts2, ptslen, ref m_ae, ref dxdy);
            int dataLen = ptslen;
            Point[] OutData = new Point[dataLen];
            ptslen = dataLen - 2;

            // Repeatedly keeps peaks of peaks while more than 5 points remain. It stops when a
            // pass removes nothing or would leave 5 or fewer, and in that case the previous larger
            // set is kept. For example, 40 peaks become 14, and a pass giving 5 is discarded, so
            // 14 remain.
            while (dataLen > 5 && ptslen > 5)
            {
                ptslen = UpExtremumPoints(pts2, dataLen, ref OutData);
                if (dataLen == ptslen)
                    break;
                if (ptslen > 5)
                {
                    dataLen = ptslen;
                    for (int i = 0; i < dataLen; i++)
                    {
                        pts2[i].X = OutData[i].X;
                        pts2[i].Y = OutData[i].Y;
                    }
                }
            }
            // With attenuation, each Y is divided by exp(m_ae·x) to remove the fitted decay. For
            // example, m_ae −0.01, x 100 and y 500 give about 1359.
            if (dataLen > 0)
            {
                for (int i = 0; i < dataLen; i++)
                {
                    Xarr[i] = pts2[i].X;
                    if (m_bAttenuation)
                        Yarr[i] = EstimateYo(m_ae, pts2[i].X, pts2[i].Y);
                    else
                        Yarr[i] = pts2[i].Y;
                }
            }
            OutData = null;
            return dataLen;
        }
        private double get_AforAGC(Point[] pts, int len)
        {
            if (!m_bAttenuation || pts == null || len < 2)
                return m_a;
            double tdA = m_a;
            double dymin = Double.MaxValue;
            double dy = 0.0, t = 0.0, y2, dytmp;
            if (len > 2)
            {
                for (int i = 0; i < len; i++)
                {
                    t = EstimateA2((int)pts[i].X, pts[i].Y, 2048);
                    dy = 0;
                    dytmp = 0;
                    for (int j = 0; j < len; j++)
                    {
                        y2 = EstimateY2(t, pts[j].X, 2048) - pts[j].Y;
                        dy += y2 * y2;
                        dytmp++;
                    }
                    if (dytmp > 0)
                    {
                        dy = Math.Sqrt(dy / (dytmp - 1));
                        if (dy < dymin)
                        {
                            tdA = t;
                            dymin = dy;
                        }
                    }
                }
            }
            return tdA;
        }
        /// <summary>
        /// Returns false without attenuation or with fewer than 2 points, leaving a and dy as the
        /// caller set them. Otherwise each peak yields a rate whose curve from m_IdealMaxValue
        /// passes through that peak. Each rate is scored by the root of the summed squared
        /// residuals over all peaks divided by len − 1, and a lower score replaces a. For example,
        /// a peak at x 100 with y 500 and a reference of 2048 gives ln(0.244)/100 ≈ −0.0141.
        /// </summary>
        private bool get_EAforAGC(Point[] pts, int len, ref double a, ref double dy)
        {
            if (!m_bAttenuation || pts == null || len < 2)
                return false;
            a = 0.5;
            dy = 0.0;
            double t = 0.0, y2, tempdy = Double.MaxValue;
            double tdA, tmpvalue;
            for (int i = 0; i < len; i++)
            {
                tdA = EstimateA((int)pts[i].X, pts[i].Y, m_IdealMaxValue);
                if (a < tdA)
                    a = tdA;

                t = 0;
                tmpvalue = 0;
                for (int j = 0; j < len; j++)
                {
                    y2 = EstimateY(tdA, pts[j].X, m_IdealMaxValue) - pts[j].Y;
                    t += y2 * y2;
                    tmpvalue++;
                }
                t = Math.Sqrt(t / (tmpvalue - 1));
                if (t < tempdy)
                {
                    a = tdA;
                    tempdy = t;
                }
            }

            // dy reports the best score only when the chosen rate is nonzero; otherwise it stays
            // 0.
            if (a != 0)
                dy = tempdy;
            return true;
        }
        //  估算最小二乘法的值 
        private double EstimateA(int x, double y, double yo)
        {
            // Inverts y = yo·e^(a·x). Peaks from get_FirstUpExtremumPoints never sit at index 0,
            // so x is at least 1 there.
            return Math.Log(y / yo) / x;
        }

        public double EstimateYo(double a, double x, double y)
        {
            // Removes the decay from y, the reverse of EstimateY.
            return y / Math.Exp(a * x);
        }

        public double EstimateY(double a, double x, double yo)
        {
            // Forward decay model: yo scaled by e^(a·x); a negative a makes it shrink with x.
            return yo * Math.Exp(a * x);
        }

        private double EstimateA2(int x, double y, double yo)
        {
            return y * x / yo;
        }

        public double EstimateYo2(double a, double x, double y)
        {
            // The reverse of EstimateY2: passing EstimateY2(a, x, yo) as y returns yo.
            return y * x / a;
        }

        /// <summary>
        /// Model that falls as 1/x, scaled by a.
        /// </summary>
        public double EstimateY2(double a, double x, double yo)
        {
            return yo * a / x;
        }

        /// <summary>
        ///     检测上升沿数据中的象限点
        /// </summary>
        /// <param name="Inpts"></param>
        /// <param name="len"></param>
        /// <param name="Outpts"></param>
        /// <returns></returns>
        private int UpExtremumPoints(Point[] Inpts, int len, ref Point[] Outpts)
        {
            // Keeps points whose Y is at least that of both neighbours; the first and last points
            // are compared only with their single neighbour. Outpts must hold len points. For
            // example, Y values 5, 3, 4, 2, 6 keep 5, 4 and 6.
            if (Inpts == null || len < 3)
                return 0;
            int ptslen = 0;
            for (int i = 0; i < len; i++)
            {
                if (i == 0 && (Inpts[i].Y >= Inpts[i + 1].Y))
                {
                    Outpts[ptslen].X = Inpts[i].X;
                    Outpts[ptslen++].Y = Inpts[i].Y;
                    continue;
                }
                if ((i == (len - 1)) && (Inpts[i].Y >= Inpts[i - 1].Y))
                {
                    Outpts[ptslen].X = Inpts[i].X;
                    Outpts[ptslen++].Y = Inpts[i].Y;
                    continue;
                }

                if (i > 0 && i < (len - 1) && (Inpts[i].Y >= Inpts[i + 1].Y) && (Inpts[i].Y >= Inpts[i - 1].Y))
                {
                    Outpts[ptslen].X = Inpts[i].X;
                    Outpts[ptslen++].Y = Inpts[i].Y;
                }
            }
            return ptslen;
        }

        /// <summary>
        ///     取拐角点
        /// </summary>
        /// <param name="epts"></param>
        /// <param name="inlen"></param>
        /// <param name="outepts"></param>
        /// <returns></returns>
        private int OverLopeTendency(Point[] epts, int inlen, ref Point[] outepts)
        {
            if (inlen == 0)
                return 0;
            int i = 0, outlen = 0;
            if (inlen <= 4)
            {
                for (i = 0; i < inlen; i++)
                {
                    outepts[i].X = epts[i].X;
                    outepts[i].Y = epts[i].Y;
                }
                return inlen;
            }
            int ometype = 0, ntypeA = 1;
            outepts[outlen].X = epts[0].X;
            outepts[outlen++].Y = epts[0].Y;
            ometype = TendencyType(epts[0].Y, epts[1].Y);
            for (i = 1; i < inlen - 1; i++)
            {
                ntypeA = TendencyType(epts[i].Y, epts[i + 1].Y);
                if (ometype != ntypeA)
                {
                    outepts[outlen].X = epts[i].X;
                    outepts[outlen++].Y = epts[i].Y;
                    ometype = ntypeA;
                }
            }
            outepts[outlen].X = epts[i].X;
            outepts[outlen++].Y = epts[i].Y;

            return outlen;
        }

        //  设定突变类型
        private int TendencyType(double Y1, double Y2)
        {
            // Returns 0 when Y1 exceeds Y2 by more than 20, 2 when Y2 exceeds Y1 by more than 20,
            // and 1 otherwise. For example, (100, 70) gives 0, (100, 125) gives 2 and (100, 110)
            // gives 1.
            double temp = Y1 - Y2;
            double dsat = 20;
            if (temp > dsat)
                return 0;
            if (temp < (-1.0 * dsat))
                return 2;
            return 1;
        }

        /// <summary>
        ///     计算数组最大值及其下标
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="len"></param>
        /// <param name="maxI"></param>
        /// <param name="maxValue"></param>
        private void GetMaxValue(double[] datas, int len, int startI, ref int maxI, ref double maxValue)
        {
            // Scans indexes startI to len − 1. An empty range reports index 0 and value 0, and
            // ties keep the earliest index because the comparison is strict.
            if (datas == null || len <= 0 || startI >= len)
            {
                maxI = 0;
                maxValue = 0;
                return;
            }
            maxValue = datas[startI];
            maxI = startI;
            for (int i = startI; i < len; i++)
            {
                if (maxValue < datas[i])
                {
                    maxValue = datas[i];
                    maxI = i;
                }
            }
        }

        /// <summary>
        ///     计算数组最大值及其下标,并小于指定点值（短路过滤算法）
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="len"></param>
        /// <param name="maxI"></param>
        /// <param name="maxValue"></param>
        private void GetMaxValue(double[] datas, int len, int startI, double lowvalue, ref int maxI, ref double maxValue)
        {
            if (datas == null || len <= 0 || startI >= len)
            {
                maxI = 0;
                maxValue = 0;
                return;
            }
            maxValue = double.MinValue;
            maxI = startI;

            for (int i = startI; i < len; i++)
            {
                if (datas[i] < lowvalue && maxValue < datas[i])
                {
                    maxValue = datas[i];
                    maxI = i;
                }
            }
        }

        private void GetMinValue(double[] datas, int len, int startI, ref int minI, ref double minValue)
        {
            if (datas == null || len <= 0)
            {
                minI = 0;
                minValue = 0;
                return;
            }
            minValue = datas[startI];
            minI = startI;
            for (int i = (startI + 1); i < len; i++)
            {
                if (minValue > datas[i])
                {
                    minValue = datas[i];
                    minI = i;
                }
            }
        }

        /// <summary>
        ///     计算point数组中点的最大值
        /// </summary>
        /// <param name="pts"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        private double GetMaxValue(Point[] pts, int len)
        {
            // With no points it returns twice the base value, which is 4096 with the default base.
            if (pts == null || len < 1)
                return m_basevalue * 2;
            double tmaxvalue = pts[0].Y;
            for (int i = 1; i < len; i++)
            {
                if (tmaxvalue < pts[i].Y)
                    tmaxvalue = pts[i].Y;
            }
            return tmaxvalue;
        }
        private int GetEnd(Point[] pts, int len)
        {
            if (pts == null || len <= 3)
                return len;
            int filterlen = len - 1;
            int ntype = 1;
            int ontype = TendencyType(pts[filterlen].Y, pts[filterlen - 1].Y);
            for (; filterlen >= 1; filterlen--)
            {
                ntype = TendencyType(pts[filterlen].Y, pts[filterlen - 1].Y);
                if (ontype != ntype)
                {
                    if (ontype == 0)
                        break;
                    else
                        ontype = ntype;
                }
            }
            if (filterlen <= 0)
                filterlen = len;
            return filterlen;
        }

        #endregion

        #region 成员变量
        private const double Ds = 40.0;
        /// <summary>
        /// 原始采集数据转换成的双精度数据（减零漂）
        /// </summary>
        public double[] m_pDatas
        {
            // Returns the envelope array itself, so changes through it affect every later query;
            // the setter replaces the array without updating m_datalen.
            get { return m_pdatas; }
            set { m_pdatas = value; }
        }
        public double m_A
        {
            // Holds the value computed in Init from interval, Cv and m_WinN, or 1.0 before any
            // successful Init.
            get { return m_a; }
            set { m_a = value; }
        }
        /// <summary>
        ///     采样间隔
        /// </summary>
        private float m_interval = 1.0f;
        /// <summary>
        ///     数据长度
        /// </summary>
        private int m_datalen;
        /// <summary>
        ///     W:检测窗口
        /// </summary>
        private int m_WinN = 2;
        /// <summary>
        ///     响应时间，探测孔洞时建议长度为半孔长度
        /// </summary>
        private int m_VaildLen;
        /// <summary>
        ///     声速
        /// </summary>
        private double m_Cv = 1.8;
        private double m_a = 1.0;
        /// <summary>
        /// Replaced on every UpExtremumPoints call by −0.5 or by the fitted rate.
        /// </summary>
        private double m_ae = -0.002;
        /// <summary>
        /// 理想的延时时间
        /// </summary>
        private double m_DelayTime;
        /// <summary>
        /// 理想初途位置
        /// </summary>
        private int m_Nt;
        /// <summary>
        /// 理想初途位置的3倍
        /// </summary>
        private int m_3Nt;
        /// <summary>
        /// 是否产生衰减
        /// </summary>
        private bool m_bAttenuation;
        /// <summary>
        ///     原始采集数据
        /// </summary>
        private double[] m_porgdatas;
        /// <summary>
        ///     包络数据
        /// </summary>
        private double[] m_pdatas;
        /// <summary>
        ///     PHs
        /// </summary>
        private double[] m_pphs;

        /// <summary>
        ///     最大值超过对应的点值（对m_pdatas而言）
        /// </summary>
        private double m_IdealMaxValue;
        /// <summary>
        ///     有效数值
        /// </summary>
        private bool m_bvaild;

        //辅助字段
        /// <summary>
        /// 零点值
        /// </summary>
        private short m_basevalue = 2048;
        #endregion

    }
}
