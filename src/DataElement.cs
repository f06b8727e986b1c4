/*
 * Holds one recorded waveform trace with its acquisition header, and processes the samples in
 * place. The byte-array constructor reads a header and 16-bit samples and shifts each sample up by
 * _baseValue. It keeps a copy in _pdataorg, then runs myComplexFFT (spectrum, samples-per-cycle
 * estimate, Hilbert transform) and AdjustVoiceA. AutoGain, GainRange, HandleExpAmplify, timeAmend
 * and the filter routine rewrite _pdatas; GainSamples also scales _penvelope. Restore rebuilds
 * _pdatas from _pdataorg and recomputes the derived arrays. GetBytes writes the record back in the
 * 73-byte-header layout, and elements compare and order by DeepValue alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarroRa
{
    /// <summary>
    /// IComparable lets lists of traces sort by DeepValue; see CompareTo for how equal depths and
    /// null are handled.
    /// </summary>
    public class DataElement : IComparable<DataElement>
    {
        #region 属性
        private byte _chnnnum; 
        private float _deepvalue;
        private float _voicetime;
        private float _mudvoicespeed;
        private int _radius;
        private float _gainamplitude;
        private float _delaytime;
        private float _azimuth;
        private float _gainvoicetime;
        private float[] _pdataNoise;
        /// <summary>
        /// Working samples, each held as the signed acquired value plus _baseValue, so 2048 is the
        /// zero line; gain, filter and shift methods rewrite this array in place.
        /// </summary>
        private short[] _pdatas;
        /// <summary>
        /// Samples as loaded, already shifted by _baseValue; Restore copies this back over _pdatas
        /// to undo all processing.
        /// </summary>
        private short[] _pdataorg;
        private int _offsetDistance;
        private int _iJCNoiceGear;
        private ushort _usTestTimeSpan;

        private int _number; 
        private bool _isvaild; 
        private float _span;
        private float _amplitudeT;
        private float[] _pFFTdata;
        private float _voiceA;
        /// <summary>
        /// Per-sample cumulative gain factor: AutoGain resets every entry to 1, and GainSamples
        /// multiplies each entry by the ratio actually applied to that sample after clipping.
        /// </summary>
        private float[] _penvelope;
        /// <summary>
        /// -1 is also what the constructor assigns when the record has no extended header fields.
        /// </summary>
        private int _adjustDirect = -1;
        private double _equilibriumfactor = 1;
        private int _autogaincount; 
        /// <summary>
        /// Estimated number of samples per cycle of the dominant frequency, set by CalulateMainTb
        /// and passed to envelope detection in AutoGain; Empty sets it to 4.
        /// </summary>
        private int _maintb = 2;
        /// <summary>
        /// Hilbert transform of the baseline-removed samples, one entry per sample, filled by
        /// getHilbotEnvelope.
        /// </summary>
        private double[] _philbthDatas;
        private int _ihilbthDataCount;
        #endregion 属性
        #region 属性get set方法
        public byte ChnnNum
        {
            set { this._chnnnum = value; }
            get { return _chnnnum; }
        }
        public float DeepValue
        {
            set { this._deepvalue = value; }
            get { return _deepvalue; }
        }
        public float VoiceTime
        {
            set { this._voicetime = value; }
            get { return this._voicetime; }
        }
        public float MudVoiceSpeed
        {
            set { this._mudvoicespeed = value; }
            get { return this._mudvoicespeed; }
        }
        public int Radius
        {
            set { this._radius = value; }
            get { return this._radius; }
        }
        public float GainAmplitude
        {
            set { this._gainamplitude = value; }
            get { return this._gainamplitude; }
        }
        public float DelayTime
        {
            set { this._delaytime = value; }
            get { return this._delaytime; }
        }
        public float Azimuth
        {
            set { this._azimuth = value; }
            get { return this._azimuth; }
        }
        public float GainVoiceTime
        {
            set { this._gainvoicetime = value; }
            get { return this._gainvoicetime; }
        }
        public float[] pDatasNoise
        {
            set { this._pdataNoise = value; }
            get { return this._pdataNoise; }
        }
        public short[] pDatas
        {
            set { this._pdatas = value; }
            get { return this._pdatas; }
        }
        public short[] pDataOrg
        {
            set { this._pdataorg = value; }
            get { return this._pdataorg; }
        }
        public int OffsetDistance
        {
            set { this._offsetDistance = value; }
            get { return this._offsetDistance; }
        }
        public int AdjustDirect
        {
            set { this._adjustDirect = value; }
            get { return this._adjustDirect; }
        }
        public int JCNoticeGear
        {
            set
            {
                if (_iJCNoiceGear != value)
                {
                    _iJCNoiceGear = value;
                }
            }
            get { return this._iJCNoiceGear; }
        }
        public ushort TestTimeSpan
        {
            set { _usTestTimeSpan = value; }
            get { return _usTestTimeSpan; }
        }

        public int Number
        {
            set { this._number = value; }
            get { return this._number; }
        }
        public bool IsVaild
        {
            set { this._isvaild = value; }
            get { return this._isvaild; }
        }
        public float MidSpan
        {
            set { this._span = value; }
            get { return this._span; }
        }
        public float AmplitudeT
        {
            set { this._amplitudeT = value; }
            get { return this._amplitudeT; }
        }
        public float[] pFFTData
        {
            set { this._pFFTdata = value; }
            get { return this._pFFTdata; }
        }
        public float VoiceA
        {
            set { this._voiceA = value; }
            get { return this._voiceA; }
        }
        public float[] pEnvelope
        {
            set { this._penvelope = value; }
            get { return this._penvelope; }
        }
        public double EquilibriumFactor
        {
            set { this._equilibriumfactor = value; }
            get { return this._equilibriumfactor; }
        }
        public int AutoGainCount
        {
            set { this._autogaincount = value; }
            get { return this._autogaincount; }
        }
        public int MainTb
        {
            set { this._maintb = value; }
            get { return this._maintb; }
        }
        public float PositiveDelay
        {
            get { return this._delaytime; }
        }
        //hilbth Datas
        public double[] pHilbthDatas
        {
            set { this._philbthDatas = value; }
            get { return this._philbthDatas; }
        }
        public int HilbthDataCount
        {
            get { return this._ihilbthDataCount; }
        }
        #endregion 属性get set方法
        #region 构造函数
        /// <summary>
        /// Produces an invalid element with no arrays. Because Empty runs here, MainTb is 4 rather
        /// than the field default of 2, and ChnnNum is then forced to Byte.MaxValue.
        /// </summary>
        public DataElement()
        {
            Empty();
            _chnnnum = Byte.MaxValue;
        }
        public DataElement(byte[] bytes, int _samplen, float deepstep, int posbyzero, int iFileType, float fInitHeight, bool bUp, float interval)
        {
            // Minimum record size is 33 header bytes plus two bytes per sample. For example, 512
            // samples need 1057 bytes. When iFileType is above 2, another 40 header bytes precede
            // the samples, so they start at offset 73.
            int a = 33 + _samplen * 2;
            if (iFileType > 2)//多了一个偏差值
            {
                a += 40;
            }
            if (Buffer.ByteLength(bytes) < a)
            {
                // A short buffer leaves every field at its default: IsVaild false, no sample
                // arrays, AdjustDirect -1, MainTb 2 and EquilibriumFactor 1.
                return;
            }
            this._chnnnum = bytes[0];
            
            // Fixed header offsets: channel byte at 0, then 4-byte fields from offset 1 to 29, all
            // floats except Radius, which is an Int32 at 13.
            this._deepvalue = BitConverter.ToSingle(bytes, 1);
            this._voicetime = BitConverter.ToSingle(bytes, 5);
            this._mudvoicespeed = BitConverter.ToSingle(bytes, 9);
            this._radius = BitConverter.ToInt32(bytes, 13);
            this._gainamplitude = BitConverter.ToSingle(bytes, 17);
            this._delaytime = BitConverter.ToSingle(bytes, 21);
            this._azimuth = BitConverter.ToSingle(bytes, 25);
            this._gainvoicetime = BitConverter.ToSingle(bytes, 29);
            if (iFileType > 2)
            {
                // Extended fields occupy offsets 33 to 46. Offsets 47 to 72 are not read here, and
                // GetBytes writes them as zeros.
                _offsetDistance = BitConverter.ToInt32(bytes, 33);
                _adjustDirect = BitConverter.ToInt32(bytes, 37);

                _iJCNoiceGear = BitConverter.ToInt32(bytes, 41);
                _usTestTimeSpan = BitConverter.ToUInt16(bytes, 45);
            }
            else
            {
                // Older layouts carry none of these fields, so they fall back to neutral values;
                // -1 matches the field initializer of _adjustDirect.
                _offsetDistance = 0;
                _adjustDirect = -1;

                _iJCNoiceGear = 0;
                _usTestTimeSpan = 0;
            }
            _pdatas = null;
            _pdataorg = null;
            _pFFTdata = null;
            _penvelope = null;

            this._pdatas = new short[_samplen];
            this._pdataorg = new short[_samplen];
            // Raw samples are signed 16-bit values copied straight from the data start (33 or 73);
            // _samplen * 2 bytes must be present, which the size check above guarantees.
            Buffer.BlockCopy(bytes, iFileType > 2 ? 73 : 33, this._pdatas, 0, _samplen * sizeof(short));
            for (int i = 0; i < _samplen; i++)
            {
                // Shifting by _baseValue makes a raw 0 become 2048. The Int16 cast wraps any raw
                // value above 30719, because 30719 + 2048 = 32767.
                this._pdatas[i] = (Int16)(this._pdatas[i] + _baseValue);
                this._pdataorg[i] = this._pdatas[i];
            }
            //record path
            string str = System.Environment.CurrentDirectory;

            // Number is the depth index. Going down with deepstep 100 and DeepValue 12.345: 12345
            // / 100 + 0.5 = 123.95, truncated to 123. Going up from fInitHeight 20: 200 -
            // (int)(76.55 + 0.5) = 200 - 77 = 123, the same index. With deepstep 0 the caller's
            // posbyzero is used as is.
            if (deepstep != 0)
            {
                if (bUp)
                {
                    _number = (int)(fInitHeight * 1000 / deepstep + 0.5) - (int)((fInitHeight - this._deepvalue) * 1000 / deepstep + 0.5f);
                }
                else
                {
                    _number = (int)(_deepvalue * 1000 / deepstep + 0.5);
                }
            }
            else
            {
                _number = posbyzero;
            }
            // VoiceTime is kept relative to the delay from here on; GetBytes adds DelayTime back
            // when writing.
            this._voicetime -= DelayTime;
            this._isvaild = true;
            // IsVaild must already be true, because myComplexFFT ends in getHilbotEnvelope, which
            // does nothing on an invalid element.
            myComplexFFT(interval);
            AdjustVoiceA(interval);
        }
        #endregion 构造函数
        #region 基础功能函数
        /// <summary>
        /// 自动增益，利用包络检波算法
        /// </summary>
        /// <param name="interval"></param>
        /// <param name="Nt"></param>
        /// <param name="VaildLen"></param>
        public void AutoGain(float interval, int Nt, int VaildLen)
        {
            try
            {
                // Invalid or sample-less elements are left untouched, including _penvelope and
                // _autogaincount.
                if (this._pdatas == null || !this._isvaild)
                {
                    return;
                }

                //清除包络线的值为1
                int i = 0;
                int len = Buffer.ByteLength(this._pdatas) / 2;
                // The envelope restarts at all ones on each call, so it records only the gain
                // applied by this pass and later GainSamples calls, not by earlier AutoGain
                // passes.
                this._penvelope = null;
                this._penvelope = new float[len];
                for (i = 0; i < len; i++)
                {
                    _penvelope[i] = 1f;
                }
                //根据电缆的速度进行包络线的获取
                EnvelopeDetection en = new EnvelopeDetection();
                // Detection uses the current MainTb estimate, mud velocity and delay, so
                // myComplexFFT should have run first to set _maintb from the spectrum.
                en.Init(_pdatas, len, interval, _maintb, Nt, VaildLen, _mudvoicespeed, this._delaytime, true, 2048);
                //回波范围内按衰减比增益，同GainRange
                int x1 = 0, x2 = 0;
                double ae = 1;
                // x2 is treated as inclusive, hence x2 + 1 as the exclusive end for GainSamples.
                // _autogaincount grows only when a range is found.
                if (en.get_AutoGainRange(ref x1, ref x2, ref ae))
                {
                    GainSamples(x1, x2 + 1, (float)ae);
                    _autogaincount++;
                }
                en.Release();
            }
            catch (System.Exception ex)
            {
                // Any exception is only written to the console; the samples keep whatever gain was
                // already applied before the failure.
                System.Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// 获取Up or down ,目前默认是使用了极小值。数据源s -->序列 d 数据源
        /// </summary>
        /// <param name="lst_s"></param>
        /// <param name="lst_d"></param>
        /// <param name="bUp"></param>
        /// <returns> 返回包络点Count </returns>
        private int GetExtremum(List<EnvelopePoint> lst_s, ref List<EnvelopePoint> lst_d, bool bUp, int nSamplelen = 512)
        {
            int LenS = lst_s.Count;
            // Two or fewer points give no extrema and leave lst_d unchanged. From three points on,
            // the first and last points use their own neighbour rules.
            if (LenS <= 2)
            {
                return 0;
            }
            //根据点，获取左右区间
            int LenD = 0;
            lst_d.Clear();
            float tF = 0f;
            float tB = 0f;
            for (int i = 0; i < LenS; i++)
            {
                if (i == 0)
                {
                    // The first point counts as a peak if the curve drops right after it, or as a
                    // trough if the curve rises.
                    tF = lst_s[i + 1].Y - lst_s[i].Y;
                    if (bUp && tF < 0)
                    {
                        lst_d.Add(new EnvelopePoint(lst_s[i].X, lst_s[i].Y));
                        LenD++;
                    }
                    else if (!bUp && tF > 0)
                    {
                        lst_d.Add(new EnvelopePoint(lst_s[i].X, lst_s[i].Y));
                        LenD++;
                    }
                }
                else if (i == LenS - 1)
                {
                    // The last point must lie strictly above (or below) both of the two points
                    // before it to count.
                    tF = lst_s[i].Y - lst_s[i - 2].Y;
                    tB = lst_s[i].Y - lst_s[i - 1].Y;
                    if (bUp && tF > 0 && tB > 0)
                    {
                        lst_d.Add(new EnvelopePoint(lst_s[i].X, lst_s[i].Y));
                        LenD++;
                    }
                    else if (!bUp && tF < 0 && tB < 0)
                    {
                        lst_d.Add(new EnvelopePoint(lst_s[i].X, lst_s[i].Y));
                        LenD++;
                    }
                }
                else
                {
                    tF = lst_s[i].Y - lst_s[i - 1].Y;
                    tB = lst_s[i + 1].Y - lst_s[i].Y;

                    // Equal neighbours make tF or tB zero, so flat tops and flat bottoms never
                    // produce a point.
                    if (bUp && tF > 0 && tB < 0)
                    {
                        lst_d.Add(new EnvelopePoint(lst_s[i].X, lst_s[i].Y));
                        LenD++;
                    }
                    else if (!bUp && tF < 0 && tB > 0)
                    {
                        lst_d.Add(new EnvelopePoint(lst_s[i].X, lst_s[i].Y));
                        LenD++;
                    }
                }
            }
            return LenD;
        }
        /// <summary>
        /// 获取后面的正负半站的区域，源码化改写
        /// </summary>
        /// <param name="pdatas"></param>
        /// <param name="N"></param>
        /// <param name="lst_e">Up or down</param>
        /// <param name="lst_d"></param>
        /// <returns></returns>
        private int GetNearestZero(Int16[] pdatas, int len, int N, List<EnvelopePoint> lst_e, ref List<ExtremumRange> lst_d)
        {
            // lst_d is appended to, not cleared, so the returned count includes any ranges already
            // in the list.
            if (pdatas == null || len == 0)
            {
                return 0;
            }
            if (lst_e == null || lst_e.Count <= 2)
            {
                return 0;
            }
            // For each extremum, a bracketing range is built that runs from a near-zero sample on
            // its left to one on its right. The search is limited by the neighbouring extrema
            // (lastI, nextI) and by the step N.
            int Len = lst_e.Count, LI = 0, RI = 0, curI = 0, lastI = 0, nextI = 0;
            for (int i = 0; i < Len; i++)
            {
                // Extrema on the first or last sample are skipped, because the zero search needs a
                // neighbour on both sides.
                if (lst_e[i].X < 1 || lst_e[i].X >= len - 1)
                {
                    continue;
                }
                curI = lst_e[i].X;
                if (i == 0)
                {
                    lastI = 0;
                }
                else
                {
                    lastI = lst_e[i - 1].X;
                }
                if (i < Len - 1)
                {
                    nextI = lst_e[i + 1].X;
                }
                else
                {
                    nextI = len;
                }

                // The fallback bounds are one step N either side, clipped at 0 on the left. On the
                // right, curI itself is used when curI + N passes len. CalculateNearestZero
                // overwrites these values only when it finds a better sample.
                LI = (curI < N ? 0 : curI - N);
                RI = (curI + N > len ? curI : curI + N);
                CalculateNearestZero(pdatas, len, N, curI, lastI, nextI, ref LI, ref RI);
                // The first range is always widened to start at sample 0.
                if (i == 0)
                {
                    LI = 0;
                }
                lst_d.Add(new ExtremumRange(LI, RI));
            }
            return lst_d.Count;
        }
        /// <summary>
        /// Looks for the sample closest to the baseline on each side of curI. It first searches
        /// within one step N next to curI (FindCycleZero), then walks outward in steps of N. It
        /// stops before reaching N samples from lastI or nextI, or after about 10·N samples. LI and
        /// RI keep their incoming values if no step is taken.
        /// </summary>
        private void CalculateNearestZero(Int16[] pData, int len, int N, int curI, int lastI, int nextI, ref int LI, ref int RI)
        {
            // The best-deviation trackers start at 2048, so any sample nearer the baseline than
            // full scale replaces the incoming bound.
            int fmin = _baseValue;
            int temin = _baseValue;
            int LTemp = FindCycleZero(pData, len, curI, N, true);
            // If no nearby crossing is found (-1), the search starts one sample away from curI.
            LTemp = (LTemp != -1 ? LTemp : curI - 1);
            for (int i = LTemp; i >= 0 && i > lastI + N; i = i - N)
            {
                i = (i < 0 ? 0 : i);
                // Caps the walk at ten steps of N from the starting point, taking the current
                // position as the bound.
                if (LTemp - i > 10 * N)
                {
                    LI = i;
                    break;
                }
                int t1 = Math.Abs(pData[i] - _baseValue);
                if (t1 < fmin)
                {
                    LI = i;
                    fmin = t1;
                }
                if (LI - i > 10 * N)
                {
                    break;
                }
            }
            // The right side mirrors the left, bounded by len and by nextI - N.
            LTemp = FindCycleZero(pData, len, curI, N, false);
            LTemp = (LTemp != -1 ? LTemp : curI + 1);
            for (int i = LTemp; i < len && i < nextI - N; i = i + N)
            {
                i = (i >= len ? len - 1 : i);
                if (i - LTemp > 10 * N)
                {
                    RI = i;
                    break;
                }
                int t1 = Math.Abs(pData[i] - _baseValue);
                if (t1 < temin)
                {
                    RI = i;
                    temin = t1;
                }
                // The right walk also stops once the best bound lies more than 10·N samples past
                // the extremum.
                if (RI - curI > 10 * N)
                {
                    RI = i;
                    break;
                }
            }
        }
        /// <summary>
        /// Returns the index closest to the baseline within N - 1 samples before maxI (bReserve
        /// true) or after it (false). Ties keep the index nearest maxI, because only a strictly
        /// smaller deviation replaces the best one.
        /// </summary>
        private int FindCycleZero(Int16[] pData, int len, int maxI, int N, bool bReserve)
        {
            // -1 tells callers no search was possible: maxI outside the data, a window wider than
            // the data, empty data, or N of 1 or less.
            if (maxI < 0 || maxI >= len || N > len)
            {
                return -1;
            }
            if (len == 0 || N <= 1)
            {
                return -1;
            }

            // At either end in the search direction there is nothing to scan, so the end index
            // itself is returned.
            if (maxI == 0)
            {
                if (bReserve)
                {
                    return 0;
                }
            }
            if (maxI == (len - 1))
            {
                if (!bReserve)
                {
                    return (len - 1);
                }
            }
            float vb = 0, minb = 0;
            int minBI = 0;
            if (bReserve)
            {
                // The search starts next to maxI, so maxI itself is never returned from a scan.
                minBI = maxI - 1;

                minb = Math.Abs(pData[minBI] - _baseValue);
                for (int i = maxI - 1; i >= 0 && i > maxI - N; i--)
                {
                    vb = Math.Abs(pData[i] - _baseValue);
                    if (minb > vb)
                    {
                        minBI = i;
                        minb = vb;
                    }
                }
            }
            else
            {
                minBI = maxI + 1;
                minb = Math.Abs(pData[minBI] - _baseValue);

                for (int i = maxI + 1; i < len && i < (maxI + N); i++)
                {
                    vb = Math.Abs(pData[i] - _baseValue);
                    if (minb > vb)
                    {
                        minBI = i;
                        minb = vb;
                    }
                }
            }

            return minBI;
        }

        /// <summary>
        /// Rebuilds the derived data from the current samples, in this order: spectrum, then the
        /// MainTb estimate that reads the spectrum, then the Hilbert transform.
        /// </summary>
        public void myComplexFFT(float interval)
        {
            if (pDatas == null) return;
            int length = Buffer.ByteLength(this.pDatas) / sizeof(Int16);
            if (pFFTData != null)
            {
                pFFTData = null;
            }
            pFFTData = new float[length];

            // direct = 1 selects the transform direction expected by CAlgorithm.ComplexFFT; the
            // result is written into _pFFTdata by reference.
            int direct = 1;
            float[] fdata = new float[length];
            for (int i = 0; i < length; i++)
            {
                // The baseline is removed before transforming, so the spectrum reflects the signal
                // around zero.
                fdata[i] = (float)(this.pDatas[i] - _baseValue);
            }

            CAlgorithm.ComplexFFT(fdata, length, length, direct, ref _pFFTdata);
            fdata = null;
            CalulateMainTb(interval);
            getHilbotEnvelope();
        }

        /// <summary>
        /// 标定主频
        /// </summary>
        public void CalulateMainTb(float interval)
        {
            // Falls back to the sample-rate estimate when there is no usable spectrum, and to 2
            // when interval is 0.
            _maintb = 2;
            if (interval == 0)
            {
                return;
            }
            // 1e6 / interval gives samples per second when interval is in microseconds, as the
            // filter calls' division by 1e6 implies. For example, interval 4 gives 250000, and
            // 250000 / 80000 + 0.5 = 3.625, truncated to 3 samples per cycle.
            float f = 1e6f / interval;
            _maintb = (int)(f / 8e4f + 0.5);
            if (_pFFTdata == null)
            {
                return;
            }
            int len = (Buffer.ByteLength(_pFFTdata) / sizeof(float));
            if (len == 0)
            {
                return;
            }
            float max = _pFFTdata[0];
            int I = 0;
            for (int i = 0; i < (len / 2); i++)
            {

                if (max < _pFFTdata[i])
                {
                    max = _pFFTdata[i];
                    I = i;
                }
            }
            if (I != 0)
            {
                // Samples per cycle equals the spectrum length divided by the peak bin. For
                // example, len 512 with the peak at bin 128 gives 4.
                _maintb = (int)(len * 1.0 / I + 0.5);
            }
            else
            {
                _maintb = (int)(f / 8e4f + 0.5);
            }
        }
        /// <summary>
        /// 标定聚焦图的物理频率
        /// </summary>
        public float CalulateMainFq(float fs)
        {
            // Without a spectrum, 80000 Hz is returned.
            if (_pFFTdata == null)
            {
                return 80000f;//default fq 80,000
            }
            int len = (Buffer.ByteLength(_pFFTdata) / sizeof(float));
            if (len == 0)
            {
                return 80000f;
            }
            float max = _pFFTdata[0];
            int I = 0;
            // Same lower-half peak search as CalulateMainTb, so the two always agree on the peak
            // bin.
            for (int i = 0; i < (len / 2); i++)
            {

                if (max < _pFFTdata[i])
                {
                    max = _pFFTdata[i];
                    I = i;
                }
            }
            return I * fs / len;
        }
        public void GainRange(int nGainI)
        {
            if (!IsVaild || this._pdatas == null)
            {
                return;
            }
            // The sample rate comes from the application-wide Interval, not from the interval used
            // when this element was built.
            float tempf = (1e6f / App.myAppFile.Machinepara.Interval);
            float mainfq = CalulateMainFq(tempf);
            // tb is half a dominant cycle in samples, at least 1. For example, 250000 / 80000 / 2
            // = 1.5625, which rounds up to 2, so the gain window is nGainI ± 20 samples.
            int tb = (int)Math.Ceiling(tempf / mainfq / 2);
            if (tb < 1)
            {
                tb = 1;
            }
            int len = Buffer.ByteLength(this._pdatas) / sizeof(Int16);
            int startI = nGainI - (10 * tb);
            startI = (startI < 0 ? 0 : startI);
            int endI = nGainI + (10 * tb);
            endI = (endI >= len ? len - 1 : endI);

            int LI = startI, RI = endI;
            CalculateNearestZero(this._pdatas, len, tb, nGainI, startI, endI, ref LI, ref RI);

            // A fixed 1.2 gain is applied from startI up to endI, exclusive, clipped at the data
            // ends.
            GainSamples(startI, endI, 1.2f);
        }

        /// <summary>
        /// startI 到 endI（不含）的采样乘以 fRadio，限幅于 ±2048；包络乘以实际的倍数
        /// </summary>
        private void GainSamples(int startI, int endI, float fRadio)
        {
            // Applies the gain to each sample around the baseline and clips to ±_baseValue.
            // Indices below 0 are skipped, and the range is cut at len.
            int len = Buffer.ByteLength(this._pdatas) / sizeof(Int16);
            float changeradio = 1;
            for (int i = startI; i < len && i < endI; i++)
            {
                if (i < 0)
                {
                    continue;
                }
                changeradio = fRadio;
                float v = (_pdatas[i] - _baseValue) * changeradio;
                // Clipping changes the effective gain. For example, a deviation of 1900 times 1.2
                // is 2280, which is clipped to 2048, so this sample's true ratio is about 1.078.
                if (v > _baseValue)
                {
                    v = _baseValue;
                }
                if (v < -1 * _baseValue)
                {
                    v = -1 * _baseValue;
                }
                // Zero-deviation samples keep the requested ratio in the envelope, since their
                // real ratio cannot be computed.
                if (_pdatas[i] - _baseValue != 0)
                {
                    changeradio = v * 1.0f / (_pdatas[i] - _baseValue);
                }
                if (_penvelope != null)
                {
                    _penvelope[i] *= changeradio;
                }

                // The stored value can reach 4096, which still fits in a short.
                _pdatas[i] = (short)(v + _baseValue);
            }
        }
        /// <summary>
        /// Optionally low-pass and/or high-pass filters the samples. A synthetic lead-in of L
        /// samples is placed before the data so the filters have samples ahead of the first real
        /// one. The lead-in is then dropped, results below VOLTAGE_LOWBOUND are clamped, and the
        /// baseline is restored.
        /// </summary>
        public void SpecialDatProcessForAutoRead(float tmpST, bool IsFiltH, float FiltH, bool IsFiltL, float FiltL)
        {
            if (pDatas == null) return;
            int ILength = Buffer.ByteLength(pDatas) / 2;
            float[] templist = null;
            int L;//Start Index 

            int headlen = 0, tailen = 0;
            float k = 0f, b = 0f;
            int ActualCenter = 0;
            float[] src = new float[ILength];
            float[] temp = new float[ILength];

            //获取调整斜率的点数
            //25个点即100us
            if (IsFiltL || IsFiltH)
            {
                // Lead-in sizing: 10 / tmpST, clamped to 8–32 points. For example, tmpST 0.5 gives
                // 20, so L = 80; tmpST 4 gives 2, raised to 8, so L = 32. With no filter selected,
                // tailen and L stay 0 and no lead-in is built.
                tailen = (int)((float)10 / tmpST);
                if (tailen > 32)
                {
                    tailen = 32;
                }
                else if (tailen < 8)
                {
                    tailen = 8;
                }
            }
            //降低了2.04V - 2.06V，有效数字最多是：4096 - 25
            for (int j = 0; j < ILength; j++)
            {
                // Works on baseline-removed values so the filters see a signal centred on zero.
                temp[j] = pDatas[j] * 1.0f - _baseValue;
            }
            for (int j = 0; j < tailen; j++)
            {
                src[j] = temp[j];
            }

            // The value returned from a least-squares fit over the first tailen samples is used as
            // the slope k of the lead-in ramp.
            k = CAlgorithm.MinSqrMethod_Sng(src, 0, tailen - 1, k, b);
            L = 4 * tailen;
            templist = new float[ILength + L];
            if ((ActualCenter - L * k) > VOLTAGE_UPBOUND)
            {
                k = (ActualCenter - VOLTAGE_UPBOUND) * 1.0f / CAlgorithm.COMPARE_ZERO(L);
            }
            else if (ActualCenter - L * k < VOLTAGE_LOWBOUND)
            {
                k = (ActualCenter + _baseValue) * 1.0f / CAlgorithm.COMPARE_ZERO(L);
            }
            ActualCenter = CAlgorithm.VBint(temp[0]);
            // The ramp runs from ActualCenter - L·k up to ActualCenter - k, ending one step before
            // the first real sample, which is rounded into ActualCenter.
            for (int j = 0; j < L; j++)
            {
                templist[j] = CAlgorithm.VBint(ActualCenter - (L - j) * k);
            }
            for (int j = 0; j < ILength; j++)
            {
                templist[j + L] = temp[j];
            }

            if (IsFiltL)
            {
                // Both filters run in place over the lead-in plus the data. tmpST is divided by
                // 1e6 to give the sample period the filter routines take.
                CAlgorithm.LowpassFilter(templist, templist, ILength + L, tmpST / 1e6f, FiltL);
            }
            if (IsFiltH)
            {
                // FiltH is truncated to a whole number before scaling by 0.1. For example, 25.7
                // becomes 25, and 2.5 is passed.
                long dt = (long)(FiltH);
                CAlgorithm.HighpassFilter(templist, templist, ILength + L, tmpST / 1e6f, dt * 0.1f);
            }
            for (int j = 0; j < ILength; j++)
            {
                if (templist[j + L] < VOLTAGE_LOWBOUND)
                {
                    templist[j + L] = VOLTAGE_LOWBOUND;
                }
            }
            for (int j = 0; j < ILength; j++)
            {
                // Only the part after the lead-in is written back, re-offset by _baseValue.
                pDatas[j] = (Int16)(templist[j + L] + _baseValue);
            }
            templist = null;
            temp = null;
            src = null;
        }
        #endregion 基础功能函数
        #region GET\SET 函数
        /// <summary>
        /// return the length of DataElement ByTes
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public int GetBytes(ref byte[] bytes)
        {
            // samplen is a byte count (two per sample). The buffer must hold 73 header bytes plus
            // those bytes, or nothing is written and 0 is returned. pDatas must be non-null.
            int samplen = Buffer.ByteLength(pDatas);
            if (Buffer.ByteLength(bytes) < (73 + samplen))
            {
                return 0;
            }
            // Clearing first leaves offsets 47 to 72 zero, since no field is written there.
            Array.Clear(bytes, 0, samplen + 73);
            bytes[0] = this._chnnnum;
            MyBitConvert.SingleInBytes(_deepvalue, bytes, 1);
            // DelayTime is added back to undo the subtraction made when the record was read, so a
            // write after a read preserves the stored voice time.
            MyBitConvert.SingleInBytes(_voicetime + DelayTime, bytes, 5);
            MyBitConvert.SingleInBytes(MudVoiceSpeed, bytes, 9);
            MyBitConvert.Int32InBytes(_radius, bytes, 13);
            MyBitConvert.SingleInBytes(_gainamplitude, bytes, 17);
            MyBitConvert.SingleInBytes(_delaytime, bytes, 21);
            MyBitConvert.SingleInBytes(_azimuth, bytes, 25);
            MyBitConvert.SingleInBytes(_gainvoicetime, bytes, 29);
            MyBitConvert.Int32InBytes(_offsetDistance, bytes, 33);
            MyBitConvert.Int32InBytes(_adjustDirect, bytes, 37);

            MyBitConvert.Int32InBytes(_iJCNoiceGear, bytes, 41);
            MyBitConvert.UInt16InBytes(_usTestTimeSpan, bytes, 45);
            // Samples are written in the signed on-disk form (baseline removed) through a
            // temporary copy, so _pdatas keeps its offset values.
            if (samplen > 0)
            {
                int len = samplen / 2;
                short[] tempArrays = new short[len];
                Buffer.BlockCopy(_pdatas, 0, tempArrays, 0, samplen);
                for (int i = 0; i < len; i++)
                {
                    tempArrays[i] -= _baseValue;
                }
                Buffer.BlockCopy(tempArrays, 0, bytes, 73, samplen);
                tempArrays = null;
            }
            return (samplen + 73);
        }
        /// <summary>
        /// 根据深度获取在电缆中反射的大小
        /// 20lg |Amax/A0|
        /// </summary>
        /// <param name="posbyzero">数据索引</param>
        public float GetAbyDeepIndex(int posbyzero)
        {
            if (pDatas == null)
            {
                return 0;
            }
            // Returns the amplitude at one sample in decibels relative to A0_CONST. Out-of-range
            // indices and missing data return 0.
            int len = Buffer.ByteLength(this.pDatas) / 2;

            if (posbyzero >= len || posbyzero < 0)
            {
                return 0;
            }
            short dat = pDatas[posbyzero];
            float afterCalculate = 0;
            if ((int)(this._gainamplitude) == 0)
            {
                // With no gain recorded, the offset sample is rescaled with integer arithmetic.
                // For example, 3072 gives 1024·4000 / 4095 = 1000 after truncation.
                afterCalculate = (dat + VOLTAGE_LOWBOUND) * 4000 / VOLTAGE_RANGE;
            }
            else
            {
                // Otherwise the deviation is normalised to full scale and divided by the gain. For
                // example, sample 3072 with gain 2 gives 2·1024 / 2048 / 2 = 0.5, then 500 after
                // the ×1000.
                afterCalculate = 2 * (dat - 2048) / 2048f / this._gainamplitude;
                afterCalculate *= 1000;
            }
            float res = 0;
            //phycis:
            res = (float)(20 * Math.Log10(Math.Abs(afterCalculate / A0_CONST)));
            // Values under 0.01 in magnitude are raised to ±0.01 so the logarithm stays finite; a
            // zero deviation therefore maps to the dB value of 0.01.
            if (Math.Abs(afterCalculate) < 1e-2)
            {
                afterCalculate = afterCalculate >= 0 ? 0.01f : -0.01f;
                res = (float)(20 * Math.Log10(Math.Abs(afterCalculate / A0_CONST)));
            }
            return res;
        }
        /// <summary>
        /// 指数放大
        /// </summary>
        /// <param name="startTI">Index of data 开始放大时间</param>
        /// <param name="iExp">放大上限</param>
        public void HandleExpAmplify(int startTI, int iExp)
        {
            if (!IsVaild || pDatas == null)
            {
                return;
            }
            // A negative start or limit leaves the data unchanged.
            if (startTI < 0 || iExp < 0)
            {
                return;
            }
            int len = Buffer.ByteLength(pDatas) / 2;

            // The gain rises exponentially from just above 1 at startTI to exactly iExp at the
            // last sample. For example, iExp 8, len 512 and startTI 256 give a gain of about 2.83
            // at x = 128 and 8 at x = 256.
            float b = (float)Math.Log(iExp) / (len - startTI);

            for (int i = startTI; i < len; i++)
            {
                int x = i - startTI + 1;
                float t = (float)Math.Exp(b * x);
                float res = (pDatas[i] - _baseValue) * t + 0.5f;
                // Results beyond ±_baseValue are pinned to ±2047, so stored values stay within 1
                // to 4095.
                if (Math.Abs(res) > _baseValue)
                {
                    if (res > 0)
                    {
                        res = 1 * (_baseValue - 1);
                    }
                    else
                    {
                        res = -1 * (_baseValue - 1);
                    }
                }
                pDatas[i] = Convert.ToInt16(res);
                pDatas[i] += _baseValue;
            }
        }
        /// <summary>
        /// 析构函数
        /// </summary>
        public void Clear()
        {
            // Drops the sample and derived arrays but keeps the header values and IsVaild.
            // _philbthDatas is not released here.
            this._pdatas = null;
            this._pdataorg = null;
            this._pFFTdata = null;
            this._penvelope = null;
        }
        /// <summary>
        /// copy 一个DataElement
        /// </summary>
        /// <returns></returns>
        public DataElement CloneTo()
        {
            if (this == null)
            {
                return null;
            }
            // A fresh element starts invalid with MainTb 4, so every header value, including
            // MainTb, is copied explicitly afterwards.
            DataElement pDataEle = new DataElement();

            pDataEle.ChnnNum = this.ChnnNum;
            pDataEle.DeepValue = this._deepvalue;
            pDataEle.VoiceTime = this._voicetime;
            pDataEle.MudVoiceSpeed = this._mudvoicespeed;
            pDataEle.Radius = this._radius;
            pDataEle.GainAmplitude = this._gainamplitude;
            pDataEle.DelayTime = _delaytime;
            pDataEle.Azimuth = this._azimuth;
            pDataEle.GainVoiceTime = this._gainvoicetime;

            pDataEle.Number = this._number;
            pDataEle.IsVaild = this._isvaild;
            pDataEle.MidSpan = this._span;
            pDataEle.AmplitudeT = this._amplitudeT;
            pDataEle.VoiceA = this._voiceA;
            pDataEle.EquilibriumFactor = this._equilibriumfactor;
            pDataEle.AutoGainCount = this._autogaincount;

            pDataEle.OffsetDistance = this._offsetDistance;
            pDataEle.AdjustDirect = this._adjustDirect;
            pDataEle.JCNoticeGear = this._iJCNoiceGear;
            pDataEle.TestTimeSpan = this._usTestTimeSpan;

            pDataEle.pDatas = null;
            pDataEle.pFFTData = null;
            pDataEle.pDataOrg = null;
            pDataEle.pEnvelope = null;

            pDataEle._philbthDatas = null;

            pDataEle.MainTb = this._maintb;

            // Each array is copied into a new array of the same length, so changes to the clone's
            // samples do not affect this element.
            int len = 0;
            if (this._pdataorg != null)
            {
                len = Buffer.ByteLength(this._pdataorg) / sizeof(Int16);
                pDataEle.pDataOrg = new short[len];
                Buffer.BlockCopy(this._pdataorg, 0, pDataEle.pDataOrg, 0, len * sizeof(Int16));
            }
            if (this._pdatas != null)
            {
                len = Buffer.ByteLength(this._pdatas) / sizeof(Int16);
                pDataEle.pDatas = new short[len];
                Buffer.BlockCopy(this._pdatas, 0, pDataEle.pDatas, 0, len * sizeof(Int16));
            }
            if (this._pFFTdata != null)
            {
                len = Buffer.ByteLength(this._pFFTdata) / sizeof(float);
                pDataEle.pFFTData = new float[len];
                Buffer.BlockCopy(this._pFFTdata, 0, pDataEle.pFFTData, 0, len * sizeof(float));
            }
            if (this._penvelope != null)
            {
                len = Buffer.ByteLength(this._penvelope) / sizeof(float);
                pDataEle.pEnvelope = new float[len];
                Buffer.BlockCopy(this._penvelope, 0, pDataEle.pEnvelope, 0, len * sizeof(float));
            }
            if (this._philbthDatas != null)
            {
                len = Buffer.ByteLength(this._philbthDatas) / sizeof(double);
                pDataEle.pHilbthDatas = new double[len];
                Buffer.BlockCopy(this._philbthDatas, 0, pDataEle.pHilbthDatas, 0, len * sizeof(double));
            }
            return pDataEle;
        }
        /// <summary>
        /// 把数据从一个DataElement复制到另一个
        /// </summary>
        /// <param name="DataEle"></param>
        public void Copy(DataElement DataEle)
        {
            // A null source leaves this element unchanged. Otherwise every header value is
            // overwritten and each array is replaced by a new copy, or set to null when the source
            // has none.
            if (DataEle == null) return;

            this._chnnnum = DataEle.ChnnNum;
            this._deepvalue = DataEle.DeepValue;
            this._voicetime = DataEle.VoiceTime;
            this._mudvoicespeed = DataEle.MudVoiceSpeed;
            this._radius = DataEle.Radius;
            this._gainamplitude = DataEle.GainAmplitude;
            this._delaytime = DataEle.DelayTime;
            this._azimuth = DataEle.Azimuth;
            this._gainvoicetime = DataEle.GainVoiceTime;

            this._number = DataEle.Number;
            this._isvaild = DataEle.IsVaild;
            this._span = DataEle.MidSpan;
            this._amplitudeT = DataEle.AmplitudeT;
            this._voiceA = DataEle.VoiceA;
            this._equilibriumfactor = DataEle.EquilibriumFactor;
            this._autogaincount = DataEle.AutoGainCount;
            this._maintb = DataEle.MainTb;

            this._offsetDistance = DataEle.OffsetDistance;
            this._adjustDirect = DataEle.AdjustDirect;
            this._iJCNoiceGear = DataEle.JCNoticeGear;
            this._usTestTimeSpan = DataEle._usTestTimeSpan;

            int len = 0;
            this._pdataorg = null;
            if (DataEle.pDataOrg != null)
            {
                len = Buffer.ByteLength(DataEle.pDataOrg) / sizeof(Int16);
                this._pdataorg = new short[len];
                Buffer.BlockCopy(DataEle.pDataOrg, 0, this._pdataorg, 0, len * sizeof(Int16));
            }
            this._pdatas = null;
            if (DataEle.pDatas != null)
            {
                len = Buffer.ByteLength(DataEle.pDatas) / sizeof(Int16);
                this._pdatas = new short[len];
                Buffer.BlockCopy(DataEle.pDatas, 0, this._pdatas, 0, len * sizeof(Int16));
            }
            this._pFFTdata = null;
            if (DataEle.pFFTData != null)
            {
                len = Buffer.ByteLength(DataEle.pFFTData) / sizeof(float);
                this._pFFTdata = new float[len];
                Buffer.BlockCopy(DataEle.pFFTData, 0, this._pFFTdata, 0, len * sizeof(float));
            }
            this._penvelope = null;
            if (DataEle.pEnvelope != null)
            {
                len = Buffer.ByteLength(DataEle.pEnvelope) / sizeof(float);
                this._penvelope = new float[len];
                Buffer.BlockCopy(DataEle.pEnvelope, 0, this._penvelope, 0, len * sizeof(float));
            }
            this._philbthDatas = null;
            if (DataEle.pHilbthDatas != null)
            {
                len = Buffer.ByteLength(DataEle.pHilbthDatas) / sizeof(double);
                this._philbthDatas = new double[len];
                Buffer.BlockCopy(DataEle.pHilbthDatas, 0, this._philbthDatas, 0, len * sizeof(double));
            }
        }
        /// <summary>
        /// 将VoiceTime的时间向前或者向后调整
        /// </summary>
        /// <param name="newVoiceTI">新的时间索引</param>
        /// <param name="fRadioSpeed">背景介质速度比</param>
        public int AdjustVoiceT(int newVoiceTI, float fRadioSpeed)
        {
            // A zero speed ratio is treated as 1, so the index converts directly to time.
            if (MyMath.Equal(fRadioSpeed, 0))
            {
                fRadioSpeed = 1f;
            }
            float interval = App.myAppFile.Machinepara.Interval;
            // The index is converted with the application-wide sample interval, then divided by
            // the medium speed ratio. For example, index 100 with interval 4 and ratio 2 gives
            // VoiceTime 200.
            this.VoiceTime = newVoiceTI * interval / fRadioSpeed;
            if (App.WaveHandleHelper.IsTJoinA)//在调整时间的时候调整幅值
            {
                AdjustVoiceA(interval);
            }
            // Returns VoiceA as a sample index. VoiceA is updated only when IsTJoinA is set;
            // otherwise this returns the index of the previous VoiceA.
            return (int)(VoiceA / interval);
        }
        /// <summary>
        /// Moves VoiceA to the first local peak of the dB curve at or after the sample nearest
        /// VoiceTime. If no peak is found, VoiceA equals VoiceTime.
        /// </summary>
        private void AdjustVoiceA(float interval)
        {
            if (interval == 0 || _pdatas == null)
            {
                return;
            }
            int I = (int)(this.VoiceTime / interval + 0.5);
            int len = Buffer.ByteLength(this.pDatas) / 2;
            // A VoiceTime at or past the last sample is pulled back to the last sample, and VoiceA
            // follows it.
            if (I >= len - 1)
            {
                VoiceTime = (len - 1) * interval;
                VoiceA = VoiceTime;
                return;
            }
            if (I < 0)
            {
                I = 0;
            }
            this.VoiceA = this.VoiceTime;
            float[] temp = new float[len];
            for (int i = 0; i < len; i++)
            {
                temp[i] = GetAbyDeepIndex(i);
            }
            float vLeft = temp[I];
            for (int i = I; i < len - 1; i++)
            {
                float v = temp[i];
                float vRight = temp[i + 1];
                // A peak needs a value no lower than both neighbours and neighbours that differ,
                // so a perfectly flat run does not count as a peak.
                if (vLeft <= v && v >= vRight && vLeft != vRight)
                {
                    VoiceA = i * interval;
                    return;
                }
                vLeft = v;
            }
        }
        /// <summary>
        /// 将DataElement的除了深度、装置常数的值置为0，PData置为null
        /// </summary>
        public void Empty()
        {
            // DeepValue, ChnnNum, Number, offset/adjust fields, EquilibriumFactor and
            // AutoGainCount are kept. MainTb becomes 4.
            this._voicetime = 0;
            this._mudvoicespeed = 0;
            this._radius = 0;
            this._gainamplitude = 0;
            this._delaytime = 0;
            this._azimuth = 0;
            this._gainvoicetime = 0;
            this._isvaild = false;
            this._span = 0;
            this._amplitudeT = 0;
            this._voiceA = 0;

            this._pdatas = null;
            this._pdataorg = null;
            this._pFFTdata = null;
            this._penvelope = null;
            this._philbthDatas = null;
            this._maintb = 4;

            _iJCNoiceGear = 0;
            _usTestTimeSpan = 0;
        }
        /// <summary>
        /// 将数据恢复到原始状态
        /// </summary>
        /// <param name="interval"></param>
        public void Restore(float interval)
        {
            // Invalid elements or elements without original data are left untouched.
            if (!IsVaild || pDataOrg == null)
            {
                return;
            }

            // Every gain, filter and shift is discarded, and the spectrum, MainTb and Hilbert data
            // are rebuilt. _penvelope is not reset.
            this._pdatas = null;
            int len = Buffer.ByteLength(this._pdataorg) / sizeof(Int16);
            this._pdatas = new short[len];
            Buffer.BlockCopy(this._pdataorg, 0, this._pdatas, 0, len * sizeof(Int16));
            myComplexFFT(interval);
        }


        /// <summary>
        /// 对数据本身数据时间统一
        /// </summary>
        /// <param name="moveCount">偏移点数</param>
        /// <param name="interval">采样间隔</param>
        public void timeAmend(int moveCount, float interval)
        {
            if (pDatas == null) return;
            int len = Buffer.ByteLength(this.pDatas) / 2;
            // A positive moveCount shifts samples toward index 0 and fills the last moveCount
            // samples with the baseline. For example, with 3, pDatas[0] takes pDatas[3].
            if (moveCount > 0)
            {
                for (int i = 0; i < len; i++)
                {
                    if (i < len - moveCount)
                    {
                        pDatas[i] = pDatas[i + moveCount];
                    }
                    else
                    {
                        pDatas[i] = _baseValue;
                    }
                }
            }
            else if (moveCount < 0)
            {
                // A negative shift walks from the end so that each source sample is read before it
                // is overwritten; the first |moveCount| samples become the baseline.
                for (int i = len - 1; i >= 0; i--)
                {
                    if (i >= -1 * moveCount)
                    {
                        pDatas[i] = pDatas[i + moveCount];
                    }
                    else
                    {
                        pDatas[i] = _baseValue;
                    }
                }
            }
            // Voice times move with the samples and are clamped to the trace. A value past
            // len·interval becomes the last sample's time.
            VoiceTime -= moveCount * interval;
            if (VoiceTime < 0)
            {
                VoiceTime = 0;
            }
            if (VoiceTime > len * interval)
            {
                VoiceTime = (len - 1) * interval;
            }
            VoiceA -= moveCount * interval;
            if (VoiceA < 0)
            {
                VoiceA = 0;
            }
            if (VoiceA > len * interval)
            {
                VoiceA = (len - 1) * interval;
            }
            // The spectrum and Hilbert data are recomputed for the shifted samples.
            myComplexFFT(interval);
        }
        /// <summary>
        /// 根据范围range，取最大值
        /// </summary>
        public void AutoJudgeByMaxValue(float rangelen, float interval)
        {
            // Searches about ±rangelen around the current voice time for the largest stored sample
            // and makes it the new voice time.
            if (!_isvaild || _pdatas == null || interval == 0)
            {
                return;
            }
            int len = Buffer.ByteLength(_pdatas) / 2;
            int iV = (int)(_voicetime / interval + 0.5);
            if (iV >= len)
            {
                iV = len - 1;
            }
            if (iV < 0)
            {
                iV = 0;
            }
            // The window is [iV - offlen, iV + offlen), clipped to the data. If clipping empties
            // it, nothing changes.
            int offlen = (int)(rangelen / interval + 0.5);
            int ti = iV;
            float maxValue = _pdatas[iV];
            int lI = iV - offlen;
            lI = lI < 0 ? 0 : lI;
            int rI = iV + offlen;
            rI = rI >= len ? len - 1 : rI;
            if (lI >= rI)
            {
                return;
            }
            for (int i = lI; i >= 0 && i < len && i < rI; i++)
            {
                // Stored values carry the 2048 offset, so the largest value is the highest
                // positive excursion. A strictly larger value is needed, so the earliest of equal
                // peaks wins.
                if (maxValue < _pdatas[i])
                {
                    ti = i;
                    maxValue = _pdatas[i];
                }
            }
            // GainVoiceTime is set to the absolute time, that is, the voice time plus the delay.
            _voicetime = ti * interval;
            _gainvoicetime = _voicetime + _delaytime;

            // AdjustVoiceT then recomputes VoiceTime from the index using the application-wide
            // interval, and may move VoiceA.
            AdjustVoiceT(ti, 1);
        }
        #endregion GET SET 函数
        #region HilbolMothed
        /// <summary>
        /// obtain Hilbt Envelope
        /// </summary>
        private void getHilbotEnvelope()
        {
            // Needs a valid element with samples; otherwise the previous Hilbert data stays in
            // place.
            if (!_isvaild || _pdatas == null)
            {
                return;
            }
            int len = Buffer.ByteLength(_pdatas) / 2;
            _philbthDatas = null;
            _philbthDatas = new double[len];
            // The transform works on a buffer of the length CAlgorithm.GetSampleRate returns for
            // len. Entries past len stay zero, and only the first len results are kept.
            int tlen = CAlgorithm.GetSampleRate(len);
            double[] temp = new double[tlen];
            for (int i = 0; i < tlen; i++)
            {
                if (i < len)
                {
                    temp[i] = (double)(_pdatas[i] - _baseValue);
                    _philbthDatas[i] = temp[i];
                }
            }

            // hilbth replaces the buffer contents in place.
            CAlgorithm.hilbth(ref temp, tlen);

            for (int i = 0; i < len; i++)
            {
                _philbthDatas[i] = temp[i];
            }
            temp = null;
        }
        /// <summary>
        /// 1/cos (secta)
        /// </summary>
        /// <param name="pHilbths"></param>
        /// <param name="len"></param>
        /// <param name="bph"></param>
        public void GetIdealHilbthArray(out double[] pHilbths, out int len, bool bph = false)
        {
            // Outputs zero length and null when no Hilbert data exists. Otherwise one value per
            // sample is produced.
            len = 0;
            pHilbths = null;
            if (_philbthDatas == null)
            {
                return;
            }
            int tlen = Buffer.ByteLength(this._philbthDatas) / sizeof(double);
            len = (tlen < len ? len : tlen);
            pHilbths = new double[len];
            double[] cosSecta = new double[tlen];
            double[] humDatas = new double[tlen];
            double prevSecta = 0;

            // For each sample, the phase is atan(h/x) and the amplitude is sqrt(x² + h²), where x
            // is the baseline-removed sample and h its Hilbert value. The phases are then
            // differenced, so cosSecta holds phase change per sample.
            for (int i = 0; i < tlen; i++)
            {
                short val = (short)(_pdatas[i] - _baseValue);
                if (val == 0)
                {
                    // A zero sample would divide by zero, so the phase is taken as +π/2 or -π/2
                    // from the sign of the Hilbert value.
                    cosSecta[i] = (_philbthDatas[i] > 0 ? 1 : -1) * Math.PI / 2;
                }
                else
                {
                    cosSecta[i] = Math.Atan(_philbthDatas[i] / val);
                }
                double secta = cosSecta[i];
                if (i > 0)
                {
                    cosSecta[i] -= prevSecta;
                }
                prevSecta = secta;
                humDatas[i] = Math.Sqrt(val * val + _philbthDatas[i] * _philbthDatas[i]);
            }
            // The first entry has no predecessor, so it copies the second phase difference.
            cosSecta[0] = cosSecta[1];

            int templen = CAlgorithm.GetSampleRate(tlen);
            double[] ddata = new double[templen];
            for (int i = 0; i < templen; i++)
            {
                ddata[i] = (i < tlen) ? cosSecta[i] : 0;
            }
            // The phase-change series is zero-padded to the GetSampleRate length and
            // Hilbert-transformed in place.
            CAlgorithm.hilbth(ref ddata, templen);

            for (int i = 0; i < tlen; i++)
            {
                // cosSecta becomes the envelope magnitude of the phase-change series.
                cosSecta[i] = Math.Sqrt(ddata[i] * ddata[i] + cosSecta[i] * cosSecta[i]);
            }
            ddata = null;
            double maxvalue = ShareElement.GetAbsMaxValue(cosSecta, tlen, 0);
            for (int qi = 0; qi < len; qi++)
            {
                if (qi < tlen)
                {
                    if (bph)
                    {
                        pHilbths[qi] = cosSecta[qi];
                    }
                    else
                    {
                        // The envelope is normalised by its largest absolute value into 0 to 1, so
                        // each amplitude is boosted by a factor between 1 and 10 (10^m). With bph
                        // the envelope itself is returned instead.
                        double m = Math.Abs(cosSecta[qi] / maxvalue);//0 -- 1之间
                        pHilbths[qi] = humDatas[qi] * Math.Pow(10, m);
                    }
                }
                else
                {
                    pHilbths[qi] = 0;
                }
            }
            cosSecta = null;
            humDatas = null;
        }
        #endregion HilbolMothed

        #region 接口函数
        /// <summary>
        /// Orders by ascending DeepValue. Equal depths compare as 0 through Equals, and a null
        /// other also returns 0.
        /// </summary>
        public int CompareTo(DataElement other)
        {
            if (this.Equals(other))
                return 0;
            else if ((this!=null)&&(other!=null)) 
            {
                if (other.DeepValue > this.DeepValue)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
            return 0;
        }
        /// <summary>
        /// Two elements are equal when their depths match exactly as floats; the samples and other
        /// header values are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            DataElement objdataelement = obj as DataElement;
            if (objdataelement == null) return false;
            else return this.DeepValue == objdataelement.DeepValue;
        }
        public bool Equals(DataElement DataEle)
        {
            if (DataEle == null) return false;
            return (this.DeepValue == DataEle.DeepValue);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion 接口函数
        /// <summary>
        /// 双通道采集程序中偏移量的值
        /// </summary>
        public static readonly Int16 _baseValue = 2048;

        private const int VOLTAGE_RANGE = 4095;//12位有效数字
        /// <summary>
        /// Signed sample range around the baseline: at most 2047 above and 2048 below.
        /// </summary>
        private const int VOLTAGE_UPBOUND = 1024 * 2 - 1;
        private const int VOLTAGE_LOWBOUND = -1024 * 2;
        /// <summary>
        /// Reference amplitude for the 20·log10 ratio in GetAbyDeepIndex.
        /// </summary>
        private const float A0_CONST = 0.000025f;
    }
}
