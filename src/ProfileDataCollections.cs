/*
 * Keeps, for one receive channel, two depth-ordered lists that are meant to run in parallel:
 * DataElement entries hold each depth's waveform and timing, and HoleLineData entries hold the
 * values derived from them. Envelope detection (AutoCalculateHoleLine) or peak picking
 * (AutoJudgeByMaxValue) sets each element's VoiceTime. UpdateHoleLineInfo then turns that time and
 * the mud speed into the matching hole-line entry. CalcAnalysisData summarises the
 * HeadIndex..TailIndex window into the four VoiceAD slots. Most editing methods index both lists
 * with the same i, so they rely on the two lists being aligned and of equal length. Waveform
 * passes treat Int16 samples as offsets from _baseValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarroRa
{
    public class ProfileDataCollections
    {
        public static readonly int THRESHOLDGRADE = 16;

        /// <summary>
        /// Both the constructor and Clear set this back to 0xFF.
        /// </summary>
        private byte _chnnnum = 0xFF;        // 0表示接收通道1  1表示接收通道2， 255表示通道错误
        private List<DataElement> _dataelementlst; // 一个元素是一个深度中包含的数据
        private int _centerD; // 固有的传感器间距
        private List<HoleLineData> _holelinelst; // 一个元素一个数据点
        private int _samplelen; // 每道的采样点数
        private float _interval; // 采样时间寄存器，采样时间=时间寄存器*机械参数中定义的时间间隔
        private bool _bShow = true; // 图片是否显示
        /// <summary>
        /// Four statistics slots filled by CalcAnalysisData: 0 for mud speed, 1 for HoleLineM (min,
        /// max and average end up divided by 1000), 2 for HolelineT, and 3 for the depth range,
        /// which gets only min, max and average.
        /// </summary>
        private AnalysisData[] _voiceAD;
        /// <summary>
        /// HeadIndex and TailIndex bound the window that CalcAnalysisData, MinDepth, MaxDepth and
        /// HandleIncetertionForSave work on.
        /// </summary>
        private int _headIndex;
        /// <summary>
        /// A stored 0 means "not set": the TailIndex getter then reports the last element index
        /// instead.
        /// </summary>
        private int _tailIndex;
        /// <summary>
        /// Holds the histogram bin index (0..14) that AdpThres picks.
        /// </summary>
        private int _adpthreshod_colorI;
        /// <summary>
        /// Default resets this to 1, while InitalizedProfile(false) sets it to 0.
        /// </summary>
        private int _iThresholdIndex = 1;
        /// <summary>
        /// Once DeepEquilibrium has rescaled the traces it sets this flag, so the rescale is not
        /// applied a second time. Default clears the flag, and CloneTo and Copy carry it over.
        /// </summary>
        private bool _doNormalizedEquilibrium = false;
        /// <summary>
        /// Samples are stored as this baseline plus a signed amplitude. Subtracting it gives the
        /// amplitude, and DeepEquilibrium clamps amplitudes to plus or minus this value.
        /// </summary>
        const Int16 _baseValue = 2048;
        /// <summary>
        /// A time that AutoGain and AutoCalculateHoleLine turn into a sample offset as
        /// round(GrayStartT / Interval / 3). AutoEliminateNearDisturbance sets it, and
        /// AdjustMudSpeed may rescale it.
        /// </summary>
        private double _graystartt;
        /// <summary>
        /// The largest HoleLineM seen so far. UpdateHoleLineInfo only ever raises it;
        /// AdjustMudSpeed recomputes it from the current value.
        /// </summary>
        private float _fMaxRadius;
        
        public ProfileDataCollections()
        {
            _chnnnum = 0xFF;
            _dataelementlst = null;
            _dataelementlst = new List<DataElement>();
            _holelinelst = null;
            _holelinelst = new List<HoleLineData>();
            // Every statistics method writes into _voiceAD[0..3] without a null check, so all four
            // slots must exist.
            _voiceAD = new AnalysisData[4];
            for (int i = 0; i < 4; i++)
                _voiceAD[i] = new AnalysisData();
        }

        public void Default()
        {
            // Only processing state is reset here. The lists, channel, sensor spacing, Show and
            // MaxRadius keep their values. Leaving _tailIndex at 0 makes TailIndex report the last
            // element again.
            _doNormalizedEquilibrium = false;
            _adpthreshod_colorI = 0;
            _graystartt = 0;
            _headIndex = 0;
            _tailIndex = 0;
            _iThresholdIndex = 1;
        }

        /// <summary>
        /// Each element's own Clear runs before the list is emptied. With isDetroy true the lists
        /// and _voiceAD are left null. After that only members that check for null, such as
        /// DeepCount, IsValidIndex, Sort and the indexer, can be called without an exception.
        /// </summary>
        public void Clear(bool isDetroy = false)
        {
            _chnnnum = 0xFF;

            if (_dataelementlst != null)
            {
                foreach (var i in _dataelementlst)
                {
                    if (i != null)
                    {
                        DataElement t = i as DataElement;
                        t.Clear();
                    }
                }
                _dataelementlst.Clear();
            }
            if (_holelinelst != null)
                _holelinelst.Clear();  

            if (isDetroy)
            {
                _dataelementlst = null;
                _holelinelst = null;
                _voiceAD = null;
            }
        }


        // 计算井径泥速
        public void CalcMudSpeed(float _mudadjust)
        {
            // For each element, mud speed is the doubled sensor spacing divided by the travel time
            // net of the element's delay. Elements that are invalid or have a zero VoiceTime get
            // speed 0.
            if (_dataelementlst == null)
                return;

            foreach (DataElement t in _dataelementlst)
            {
                if (t.IsVaild && t.VoiceTime != 0.0f)
                {
                    // Example: _centerD 100, VoiceTime 0.5, DelayTime 0.1 gives 200 / 0.4 = 500.
                    // The integer product 2 * _centerD is promoted to float before the division.
                    t.MudVoiceSpeed = (_centerD * 2) / (t.VoiceTime - t.DelayTime);
                }
                else
                    t.MudVoiceSpeed = 0.0f;
            }
        }


        /// <summary>
        /// Averages MudVoiceSpeed over every element, including invalid ones. Speeds 500, 0 and 400
        /// therefore give 300. An empty list or a null list returns 0.
        /// </summary>
        public float GetAvgSpeed()
        {
            if (_dataelementlst == null)
                return 0.0f;

            float _fspeed = 0.0f;
            int depth = 0;
            foreach (DataElement t in _dataelementlst)
            {
                _fspeed += t.MudVoiceSpeed;
                depth++;
            }

            if (depth == 0)
                return 0.0f;
            else
                return _fspeed / depth;
        }


        /// <summary>
        /// Works in two directions. With IsFromDataEle it derives the hole-line entry from the
        /// element at the same index; otherwise it copies hole-line values back into the element.
        /// In both directions it then raises _fMaxRadius if the entry's HoleLineM is larger.
        /// </summary>
        public void UpdateHoleLineInfo(int nDeepIndex, float interval, bool IsFromDataEle = true, bool IsInitalized = false)
        {
            if (nDeepIndex < 0 || nDeepIndex >= DataElementLst.Count)   // 限定条件判定
                return;

            int nDataEleLength = DataElementLst.Count;
            int nHoleLineLength = HoleLineLst.Count;

            // Unless a new entry is being appended, the two lists must already have the same
            // length; if they do not, the call does nothing and gives no signal.
            if (nDataEleLength != nHoleLineLength && !IsInitalized)     // 为处理完数据的异常判定
                return;

            if (IsFromDataEle)
            {
                if (IsInitalized)   // 这种情形下管理的是新数据
                {
                    // In appending mode the new entry always goes at the end and nDeepIndex is
                    // moved to it. The lists stay aligned only when callers append in element
                    // order, one hole line per element.
                    HoleLineLst.Add(new HoleLineData());
                    nDeepIndex = HoleLineLst.Count - 1;   // 这两行语句看起来舒服点，可读行比较好 
                }

                // HolelineT is a sample index, not a time. For example, VoiceTime 0.3 with
                // interval 0.002 gives 150.
                HoleLineLst[nDeepIndex].HolelineT = DataElementLst[nDeepIndex].VoiceTime / interval;
                HoleLineLst[nDeepIndex].HoleLineTA = DataElementLst[nDeepIndex].VoiceA / interval;

                float vt = DataElementLst[nDeepIndex].VoiceTime; 
                // HoleLineM comes from CAlgorithm.CalcHoleLineM using the element's mud speed, its
                // VoiceTime and the fixed arguments 135 and 120.
                HoleLineLst[nDeepIndex].HoleLineM = CAlgorithm.CalcHoleLineM((float)DataElementLst[nDeepIndex].MudVoiceSpeed,
                    vt, 135f, 120f);

                if (IsInitalized)
                {
                    HoleLineLst[nDeepIndex].DeepValue = DataElementLst[nDeepIndex].DeepValue;
                    HoleLineLst[nDeepIndex].MudVoiceSpeed = DataElementLst[nDeepIndex].MudVoiceSpeed;
                    HoleLineLst[nDeepIndex].IsVaild = DataElementLst[nDeepIndex].IsVaild;
                    HoleLineLst[nDeepIndex].Num = DataElementLst[nDeepIndex].Number;
                    HoleLineLst[nDeepIndex].TestTimeSpan = DataElementLst[nDeepIndex].TestTimeSpan;

                    // The amplitude is read at the truncated sample index (int)HolelineT, so 150.9
                    // reads sample 150.
                    DataElementLst[nDeepIndex].AmplitudeT = DataElementLst[nDeepIndex].GetAbyDeepIndex((int)HoleLineLst[nDeepIndex].HolelineT);
                }
                else
                    CalcAnalysisData(false);

                HoleLineLst[nDeepIndex].Amplitude = DataElementLst[nDeepIndex].AmplitudeT;
            }
            else
            {
                if (nDeepIndex >= nDataEleLength || nDeepIndex >= nHoleLineLength)
                    return;

                // The reverse direction converts sample indices back to times with the Interval
                // property, not with the interval argument.
                DataElementLst[nDeepIndex].VoiceTime = HoleLineLst[nDeepIndex].HolelineT * Interval;
                DataElementLst[nDeepIndex].VoiceA = HoleLineLst[nDeepIndex].HoleLineTA * Interval;
                DataElementLst[nDeepIndex].MidSpan = HoleLineLst[nDeepIndex].HoleLineM;
                DataElementLst[nDeepIndex].AmplitudeT = HoleLineLst[nDeepIndex].Amplitude;
            }

            if (_fMaxRadius < HoleLineLst[nDeepIndex].HoleLineM)
                _fMaxRadius = HoleLineLst[nDeepIndex].HoleLineM;
        }

        // 清除DataElement里面数据为空的点  添加的时候就不添加的
        public void DeleteEmptyData(float _deepStep)
        {
            // Removes null elements and elements with no sample data. The rest are renumbered as
            // round(DeepValue * 1000 / _deepStep); for example, depth 1.25 with step 50 gives 25.
            // HoleLineLst is not touched by this method.
            for (int i = 0; i < _dataelementlst.Count; i++)
            {
                if (_dataelementlst[i] == null || _dataelementlst[i].pDatas == null)
                {
                    _dataelementlst.RemoveAt(i);
                    // Stepping i back makes the loop re-check the element that RemoveAt has just
                    // shifted into slot i.
                    i--;
                }
                else
                    _dataelementlst[i].Number = (int)((_dataelementlst[i].DeepValue * 1000) / _deepStep + 0.5);
            }
        }

        /// <summary>
        /// First, optionally, runs each element's FFT. It then computes min, max, mean, sample
        /// standard deviation and dispersion over HoleLineLst[HeadIndex..TailIndex]. Entries that
        /// are null, or indices past the end of the list, are skipped.
        /// </summary>
        public void CalcAnalysisData(bool IsCalcFFT = true)
        {
            if (this.DataElementLst == null || this.DataElementLst.Count == 0)
                return;

            if (IsCalcFFT)
            {
                for (int i = 0; i < this.DataElementLst.Count; i++)
                {
                    this.DataElementLst[i].myComplexFFT(Interval);
                }
            }
            if (this.HoleLineLst == null || this.HoleLineLst.Count == 0)
                return;


            float speedsum = 0;
            float sdspansum = 0;
            float htsum = 0;
            // Min and max are seeded from the head entry. Because of that, the loop only has to
            // widen them.
            _voiceAD[1].MinValue = _voiceAD[1].MaxValue =
                this.HoleLineLst[this.HeadIndex].HoleLineM;
            _voiceAD[0].MinValue = _voiceAD[0].MaxValue =
                this.HoleLineLst[this.HeadIndex].MudVoiceSpeed;
            _voiceAD[2].MinValue = _voiceAD[2].MaxValue =
                this.HoleLineLst[this.HeadIndex].HolelineT;
            // The depth range is taken directly from the head and tail entries rather than
            // scanned. This gives a true min and max only while the list is sorted ascending by
            // depth.
            _voiceAD[3].MinValue = this.HoleLineLst[this.HeadIndex].DeepValue;
            _voiceAD[3].MaxValue = this.HoleLineLst[this.TailIndex].DeepValue;

            int count = 0;
            HoleLineData t;
            for (int i = this.HeadIndex; i <= this.TailIndex; i++)
            {
                if (i >= this.HoleLineLst.Count)
                    break;

                t = this.HoleLineLst[i] as HoleLineData;
                if (t == null)
                    continue;

                speedsum += t.MudVoiceSpeed;
                sdspansum += t.HoleLineM;
                htsum += t.HolelineT;

                if (_voiceAD[1].MinValue > t.HoleLineM)
                    _voiceAD[1].MinValue = t.HoleLineM;
                if (_voiceAD[1].MaxValue < t.HoleLineM)
                    _voiceAD[1].MaxValue = t.HoleLineM;
                if (_voiceAD[2].MinValue > t.HolelineT)
                    _voiceAD[2].MinValue = t.HolelineT;
                if (_voiceAD[2].MaxValue < t.HolelineT)
                    _voiceAD[2].MaxValue = t.HolelineT;
                if (_voiceAD[0].MinValue > t.MudVoiceSpeed)
                    _voiceAD[0].MinValue = t.MudVoiceSpeed;
                if (_voiceAD[0].MaxValue < t.MudVoiceSpeed)
                    _voiceAD[0].MaxValue = t.MudVoiceSpeed;

                count++;
            }

            _voiceAD[0].AvgValue = speedsum / count;
            _voiceAD[1].AvgValue = sdspansum / count;
            _voiceAD[2].AvgValue = htsum / count;
            _voiceAD[3].AvgValue = (_voiceAD[3].MinValue + _voiceAD[3].MaxValue) / 2;
            speedsum = 0;
            sdspansum = 0;
            htsum = 0;
            for (int i = this.HeadIndex; i <= this.TailIndex; i++)
            {
                if (i >= this.HoleLineLst.Count)
                    break;

                t = this.HoleLineLst[i] as HoleLineData;
                if (t == null)
                    continue;
                
                float df = t.MudVoiceSpeed - _voiceAD[0].AvgValue;
                // Dividing each squared deviation by count - 1 makes DevValue the sample standard
                // deviation. Example: speeds 400, 500 and 600 have mean 500, (10000 + 0 + 10000) /
                // 2 = 10000, so DevValue is 100 and Dispersion is 0.2.
                speedsum = speedsum + df * df / (count - 1);

                df = t.HoleLineM - _voiceAD[1].AvgValue;
                sdspansum = sdspansum + df * df / (count - 1);

                df = t.HolelineT - _voiceAD[2].AvgValue;
                htsum = htsum + df * df / (count - 1);
            }

            _voiceAD[0].DevValue = (float)Math.Sqrt(speedsum);
            _voiceAD[1].DevValue = (float)Math.Sqrt(sdspansum);
            _voiceAD[2].DevValue = (float)Math.Sqrt(htsum);

            // Dispersion (DevValue divided by mean) is set only for slots 0 to 2. A zero mean
            // yields 0 rather than a division.
            for (int i = 0; i < 3; i++)
            {
                if (_voiceAD[i].AvgValue != 0)
                    _voiceAD[i].Dispersion = _voiceAD[i].DevValue / _voiceAD[i].AvgValue;
                else
                    _voiceAD[i].Dispersion = 0;
            }
            // The HoleLineM figures are divided by 1000 only after DevValue and Dispersion are
            // computed. Slot 1's DevValue therefore stays in the original units while its min, max
            // and average are scaled.
            _voiceAD[1].MinValue  = _voiceAD[1].MinValue / 1000;
            _voiceAD[1].MaxValue = _voiceAD[1].MaxValue / 1000;
            _voiceAD[1].AvgValue = _voiceAD[1].AvgValue / 1000;
        }

        public void AutoGain()
        {
            if (DataElementLst == null || DataElementLst.Count <= 0)
                return;

            // Converts GrayStartT into the sample offset passed to each element. Example:
            // GrayStartT 0.6 with Interval 0.002 gives 300 / 3 = 100.
            int nt = (int)((GrayStartT / Interval) / 3.0 + 0.5);
            for (int index = 0; index < DataElementLst.Count; ++index)
            {
                if (DataElementLst[index].IsVaild && DataElementLst[index].pDatas != null)
                    DataElementLst[index].AutoGain(Interval, nt, App.myAppFile.VaildSampleLen);
            }
        }

        /// <summary>
        /// Finds a first-arrival sample index per depth with EnvelopeDetection, then smooths
        /// outliers against their depth neighbours. It writes VoiceTime and GainVoiceTime for each
        /// depth and updates that depth's hole line. It needs at least five depths, and it takes
        /// sample length and interval from App.myAppFile.Machinepara.
        /// </summary>
        public void AutoCalculateHoleLine(int Nt, double Cv)
        {
            if (DataElementLst == null || DataElementLst.Count < 5)
                return;

            int depthNum = DataElementLst.Count;
            int len = App.myAppFile.Machinepara.SampleLen;
            int vlen = App.myAppFile.VaildSampleLen;
            float interval = App.myAppFile.Machinepara.Interval;
            // IdealHoleIndex holds one detected index per depth, with -1 for depths that were
            // skipped. IdealHoleIndex1 collects the squared deviations of processed depths in
            // processing order, with jj as its fill count.
            int[] IdealHoleIndex = new int[depthNum];
            int[] IdealHoleIndex1 = new int[depthNum];
            EnvelopeDetection env = new EnvelopeDetection();
            int i = 0; // 时间方向的索引
            int j = 0; // 深度方向的索引
            int jj = 0; // 自动裁剪点的索引 kj
            int ii = 0;
            int Es = 0;
            int filterWidth = 7;
            int avgI = 0;
            // With filterWidth 7, each depth is compared with the valid indices from three depths
            // above to three depths below it, itself included.
            int eraseIndex = filterWidth / 2;

            // Uses the same GrayStartT-to-samples conversion as AutoGain.
            Nt = (int)(((GrayStartT / Interval) / 3.0) + 0.5);
            for (i = 0; i < depthNum; i++)
            {
                IdealHoleIndex[i] = -1; // 无效或无数据的深度不参与平均
                if (DataElementLst[i].IsVaild && DataElementLst[i].pDatas != null)
                {
                    env.Init(DataElementLst[i].pDatas, len, interval, DataElementLst[i].MainTb, Nt, vlen, Cv, DataElementLst[i].DelayTime, true, 2048);
                    // The result is multiplied by interval further down, so it is handled as a
                    // sample index.
                    IdealHoleIndex[i] = env.get_IdealHoleIndex(); // 得到首波到达的毫秒数
                }
            }

            jj = 0;
            for (i = 0; i < depthNum; i++)
            {
                if (DataElementLst[i].IsVaild && DataElementLst[i].pDatas != null && IdealHoleIndex[i] != -1)
                {
                    Es = 0; ii = 0;
                    j = i - eraseIndex;
                    j = j < 0 ? 0 : j;
                    for (; j <= i + eraseIndex && j < depthNum; j++)
                    {
                        if (IdealHoleIndex[j] != -1)
                        {
                            Es += IdealHoleIndex[j];
                            ii++;
                        }
                    }

                    if (ii > 0)
                    {
                        // avgI is the integer mean of the valid indices in the window. For
                        // neighbours 100, 102, 101, 130, 99, 100 and 101 it is 733 / 7 = 104.
                        avgI = (int)((Es / ii) + 0.5);
                        IdealHoleIndex1[jj++] = (IdealHoleIndex[i] - avgI) * (IdealHoleIndex[i] - avgI);
                        Es = 0;
                        // Once two or more deviations exist, Es becomes the running standard
                        // deviation of all deviations gathered so far along the depth. A depth
                        // that strays from its local mean by more than that is replaced by the
                        // mean. In the example, 130 strays by 26, so with a running deviation of
                        // 10 it becomes 104.
                        if (jj > 1)
                        {
                            for (j = 0; j < jj; j++)
                                Es += IdealHoleIndex1[j];

                            Es = (int)Math.Sqrt((Es * 1.0) / (jj - 1));
                            if (Math.Abs(IdealHoleIndex[i] - avgI) > Es)
                                IdealHoleIndex[i] = avgI;
                        }
                    }
                    avgI = IdealHoleIndex[i];
                    DataElementLst[i].VoiceTime = avgI * interval;
                    // 添加这个解决自动识别不一致的问题
                    DataElementLst[i].GainVoiceTime = avgI * interval + DataElementLst[i].DelayTime;

                    DataElementLst[i].AdjustVoiceT(avgI, 1.0f);
                    // 根据深度下标进行计算
                    UpdateHoleLineInfo(i, interval, true, false);
                }
            }

            env.Release();
            IdealHoleIndex1 = null;
            IdealHoleIndex = null;
        }

        // 该方法只有在两个通道都接受到数据之后才进行调用
        public int AutoEliminateNearDisturbance()
        {
            // Runs EnvelopeDetection on every valid element with a zero offset and averages the
            // CalculateRealNt results. GrayStartT is then set from that average. The average is
            // returned, or 0 when there is no valid element. Unlike AutoCalculateHoleLine, this
            // method uses this object's SampleLen and Interval.
            if (DataElementLst == null || DataElementLst.Count < 1)
                return 0;

            int _vaildSampleLen = App.myAppFile.VaildSampleLen;
            EnvelopeDetection env = new EnvelopeDetection();
            int dstep = DataElementLst.Count;
            int sum_i = 0, sum_j = 0;
            double cv = App.WaveHandleHelper.AdjustSpeed;
            double delaytime = 0;
            for (int i = 0; i < dstep; ++i)
            {
                if (DataElementLst[i].IsVaild && DataElementLst[i].pDatas != null)
                {
                    delaytime = DataElementLst[i].DelayTime;
                    env.Init(DataElementLst[i].pDatas, SampleLen, Interval, DataElementLst[i].MainTb, 0, _vaildSampleLen, cv, delaytime, true, 2048);
                    sum_i += env.CalculateRealNt(delaytime);
                    ++sum_j;
                }
            }
            if (sum_j > 0)
            {
                // Rounds the mean. For example, a total of 205 over 4 depths gives 51.25 + 0.5,
                // which truncates to 51.
                sum_i = (int)((sum_i * 1.0) / sum_j + 0.5);
                // The factor 3 undoes the division by 3 used in AutoGain. delaytime here is the
                // DelayTime of the last valid element. Example: 50 * 0.002 * 3 - 0.05 = 0.25. A
                // negative result is clamped to 0.
                GrayStartT = sum_i * Interval * 3 - delaytime;
                GrayStartT = GrayStartT < 0 ? 0 : GrayStartT;
            }
            env.Release();

            return sum_i;
        }

        /// <summary>
        /// Builds a new collection with the same settings and a per-entry CloneTo copy of both
        /// lists, skipping null entries. ThresholdIndex is not carried over, so the copy has the
        /// constructor's 1.
        /// </summary>
        public ProfileDataCollections CloneTo() 
        {
            ProfileDataCollections ret = new ProfileDataCollections();
            ret.Chnnnum = this.Chnnnum;
            ret.CenterD = this.CenterD;
            ret.SampleLen = this.SampleLen;
            ret.Interval = this.Interval;
            ret.HeadIndex = this.HeadIndex;
            ret.TailIndex = this.TailIndex;
            ret.DoNormalizeEquilibrium = this._doNormalizedEquilibrium;
            ret.AdpThreshod_ClrI = this._adpthreshod_colorI;
            ret.GrayStartT = this._graystartt;
            ret.Show = this._bShow;

            if (ret.DataElementLst == null)
                ret.DataElementLst = new List<DataElement>();
            if (DataElementLst.Count > 0)
            {
                foreach (DataElement p in this.DataElementLst)
                {
                    if (p != null)
                        ret.DataElementLst.Add(p.CloneTo());
                }
            }

            if (ret.HoleLineLst == null)
                ret.HoleLineLst = new List<HoleLineData>();
            if (HoleLineLst.Count > 0)
            {
                foreach (HoleLineData p in this.HoleLineLst)
                {
                    if (p != null)
                        ret.HoleLineLst.Add(p.CloneTo());
                }
            }
            ret.MaxRadius = _fMaxRadius;
            // The copy starts with fresh VoiceAD slots, so its statistics are recomputed here from
            // the copied hole lines, without an FFT.
            ret.CalcAnalysisData(false);
            return ret;
        }


        //按照之前做的  完全的数据拷贝，未做数据的备份
        public void Copy(ProfileDataCollections ProfileData)
        {
            // Overwrites this object with the settings and per-entry clones of another. It does
            // not return a new object. Existing list entries are dropped with List.Clear, without
            // calling each element's own Clear.
            this._chnnnum = ProfileData.Chnnnum;
            this._centerD = ProfileData.CenterD;
            this._samplelen = ProfileData.SampleLen;
            this._interval = ProfileData.Interval;
            this._headIndex = ProfileData.HeadIndex;
            this._tailIndex = ProfileData.TailIndex;
            this._adpthreshod_colorI = ProfileData.AdpThreshod_ClrI;
            this._doNormalizedEquilibrium = ProfileData.DoNormalizeEquilibrium;
            this._graystartt = ProfileData.GrayStartT;
            this._bShow = ProfileData.Show;
            if (this.DataElementLst == null)
            {
                this.DataElementLst = new List<DataElement>();
            }
            else
            {
                this.DataElementLst.Clear();
            }
            if (ProfileData.DataElementLst.Count > 0)
            {
                foreach (DataElement t in ProfileData.DataElementLst)
                {
                    if (t != null)
                        this.DataElementLst.Add(t.CloneTo());
                }
            }

            if (this.HoleLineLst == null)
            {
                this.HoleLineLst = new List<HoleLineData>();
            }
            else
            {
                this.HoleLineLst.Clear();
            }

            if (ProfileData.HoleLineLst.Count > 0)
            {
                foreach (HoleLineData t in ProfileData.HoleLineLst)
                {
                    if (t != null)
                        this.HoleLineLst.Add(t.CloneTo());
                }
            }

            //计算数据的均值
            CalcAnalysisData(false);

            _fMaxRadius = ProfileData.MaxRadius;
        }

        /// <summary>
        /// iType 2 removes invalid entries anywhere. iType 1 trims only the invalid run at the
        /// tail, and any other value trims the run at the head. The two lists are trimmed
        /// independently: elements count as empty when invalid or without samples, hole lines only
        /// when invalid. So they stay aligned only if their empty runs match.
        /// </summary>
        public void DeleteEmptyDeep(int iType)
        {
            int iDepthCount = DataElementLst.Count;//sum
            int iHoleLineCount = HoleLineLst.Count;
            if (iType == 2)
            {
                DataElementLst.RemoveAll(Key => Key.IsVaild == false || Key.pDatas == null);
                HoleLineLst.RemoveAll(Key => Key.IsVaild == false);
            }
            else if (iType == 1)//1表示删除尾部；
            {
                //从尾部遍历到头部，直到遇到空的深度，否则将其删除掉    条件判断添加
                for (int i = iDepthCount - 1; i >= 0; i--)
                {
                    if (DataElementLst[i].IsVaild == false || DataElementLst[i].pDatas == null)
                    {
                        DataElementLst[i].Clear();
                        DataElementLst.RemoveAt(i);
                    }
                    else if (DataElementLst[i].IsVaild && DataElementLst[i].pDatas != null)
                        break;
                }

                for (int i = iHoleLineCount - 1; i >= 0; i--)
                {
                    if (HoleLineLst[i].IsVaild == false)
                        HoleLineLst.RemoveAt(i);
                    else
                        break;
                }
            }
            else//0表示删除首部
            {
                //从头部遍历到尾部，直到遇到空的深度，否则将其删除掉
                for (int i = 0; i < iDepthCount; i++)
                {
                    if (DataElementLst[i].IsVaild == false || DataElementLst[i].pDatas == null)
                    {
                        DataElementLst[i].Clear();
                        DataElementLst.RemoveAt(i);
                        // After a removal, the index and the bound both step back, so the element
                        // now at i is checked next.
                        i--;
                        iDepthCount--;
                    }
                    else if (DataElementLst[i].IsVaild && DataElementLst[i].pDatas != null)
                        break;
                }
                for (int i = 0; i < iHoleLineCount; i++)
                {
                    if (HoleLineLst[i].IsVaild)
                        break;
                    else
                    {
                        HoleLineLst.RemoveAt(i);
                        i--;
                        iHoleLineCount--;
                    }
                }
            }
            return;
        }

        /// <summary>
        /// 删除首部或尾部一个点，主要用于处理HoleLine和Dataele分离时遍历的一个点
        /// 其他的时候尽量不要调用
        /// </summary>
        /// <param name="isHead"></param>
        public void DeleteHeadOrTail(bool isHead = true)
        {
            // Removes one entry from the chosen end of each list that is non-empty, clearing the
            // removed element first. Each list is handled on its own, so if one list is empty only
            // the other shrinks.
            if (DataElementLst.Count > 0)
            {
                int i = isHead ? 0 : DataElementLst.Count - 1;
                DataElementLst[i].Clear();
                DataElementLst.RemoveAt(i);
            }

            if (HoleLineLst.Count > 0)
            {
                int i = isHead ? 0 : HoleLineLst.Count - 1;
                HoleLineLst.RemoveAt(i);
            }
        }

        /// <summary>
        /// Removes count entries from the head or tail of both lists. It throws
        /// InvalidOperationException if count exceeds either length. For the tail, the start index
        /// is computed from DataElementLst and used for HoleLineLst as well, so it matches the tail
        /// of both lists only when they have the same length.
        /// </summary>
        public void DeleteHeadOrTail(int count, bool isHead = true)
        {
            int n1 = DataElementLst.Count;
            int n2 = HoleLineLst.Count;
            if (count > n1 || count > n2)
                throw new InvalidOperationException();

            int i = isHead ? 0 : DataElementLst.Count - count;
            if (i < 0)
                return;
            DataElementLst.RemoveRange(i, count);
            HoleLineLst.RemoveRange(i, count);
        }

        /// <summary>
        /// Shifts every depth in both lists by addValue, clamps at 0 and recomputes each index
        /// number. Example with fInitHeight 10 and moveDistance 0.5: initdepth is 20. When moving
        /// up, depth 8 gives 20 - round(2 / 0.5) = 16. When moving down it gives round(8 / 0.5) =
        /// 16.
        /// </summary>
        public void AddValue(float addValue, float moveDistance, float fInitHeight, bool bUp)
        {
            if (DataElementLst == null || DataElementLst.Count <= 0)
                return;

            int n1 = DataElementLst.Count;
            int n2 = HoleLineLst.Count;
            int nMax = Math.Max(n1, n2);
            int initdepth = (int)((fInitHeight / moveDistance) + 0.5f);
            for (int i = 0; i < nMax; ++i)
            {
                if (i < n1)
                {
                    DataElementLst[i].DeepValue += addValue;
                    if (DataElementLst[i].DeepValue < 0)
                        DataElementLst[i].DeepValue = 0;

                    if (bUp)
                    {
                        DataElementLst[i].Number = (int)(((fInitHeight - DataElementLst[i].DeepValue) / moveDistance) + 0.5f);
                        // Counting up, the number is measured back from the starting height's
                        // index rather than from depth 0.
                        DataElementLst[i].Number = initdepth - DataElementLst[i].Number;
                    }
                    else
                        DataElementLst[i].Number = (int)((DataElementLst[i].DeepValue / moveDistance) + 0.5);
                }

                if (i < n2)
                {
                    HoleLineLst[i].DeepValue += addValue;
                    if (HoleLineLst[i].DeepValue < 0)
                        HoleLineLst[i].DeepValue = 0;

                    if (bUp)
                    {
                        // This is the same up-direction formula as for elements, with initdepth
                        // written out inline.
                        HoleLineLst[i].Num = (int)((fInitHeight / moveDistance) + 0.5f)
                            - (int)(((fInitHeight - HoleLineLst[i].DeepValue) / moveDistance) + 0.5f);
                    }
                    else
                        HoleLineLst[i].Num = (int)((HoleLineLst[i].DeepValue / moveDistance) + 0.5f);
                }
            }
        }

        /// <summary>
        /// Rebuilds depths backwards from endI, stepping by Deepstep from endValue and clamping at
        /// 0. It writes the same depth and number into both lists at each index, so both need
        /// entries up to endI. Example: endI 10, endValue 5, step 0.5; at i = 8 the depth is 4 and
        /// the number is 8 in either direction.
        /// </summary>
        public void AdjustDeepValue(float Deepstep, int startI, float startValue, int endI, float endValue, bool bUp)
        {
            float fdepth = 0; // 当前深度
            int DeepIndexValue = 0; // 当前这个深度的号码
            for (int i = endI; i >= startI; i--)
            {
                fdepth = endValue - (endI - i) * Deepstep;
                if (fdepth < 0)
                    fdepth = 0;

                if (bUp)
                    DeepIndexValue = endI - (int)(((endValue - fdepth) / Deepstep) + 0.5f);
                else
                    DeepIndexValue = (int)((fdepth / Deepstep) + 0.5);

                DataElementLst[i].DeepValue = fdepth;
                DataElementLst[i].Number = DeepIndexValue;
                HoleLineLst[i].DeepValue = fdepth;
                HoleLineLst[i].Num = DeepIndexValue;
            }
        }

        /// <summary>
        /// For indices startI up to, but not including, endI, subtracts deepAdjust and startValue
        /// from each element's depth, clamps at 0, and copies the result into the hole line at the
        /// same index. Example: 12.0 - 0.3 - 2.0 = 9.7. Index numbers are left unchanged.
        /// </summary>
        public void AdjustDeepValue(int startI, int endI, float startValue, float deepAdjust)
        {
            float t;
            for (int i = startI; i < endI; i++)
            {
                t = DataElementLst[i].DeepValue - deepAdjust - startValue; // biased - alpha - startdeepvalue
                if (t < 0)
                    t = 0;
                DataElementLst[i].DeepValue = t;
                HoleLineLst[i].DeepValue = t;
            }
        }

        public float GetDeepValueByIndex(int DeepIndex)
        {
            // An index outside the list returns 0, which cannot be told apart from a real depth of
            // 0.
            if ((DeepIndex < 0) || (DeepIndex >= DataElementLst.Count))
                return 0;

            return DataElementLst[DeepIndex].DeepValue;
        }

        /// <summary>
        /// Adds count invalid placeholder entries to both lists. Both lists must be non-empty,
        /// since the first or last entry is read.
        /// </summary>
        public void AddDeepToHeadOrTail(float moveDistance, int count, float fInitHeight, bool bUp, bool isHead = true)
        {
            float t1 = 0, t2 = 0;
            int n = 0;

            if (isHead == false) // 添加到尾部
            {
                // At the tail, each list continues from its own last depth in moveDistance steps,
                // and numbers come from the same formulas as AddValue.
                t1 = DataElementLst[DataElementLst.Count - 1].DeepValue; // 最后一个的深度
                t2 = HoleLineLst[HoleLineLst.Count - 1].DeepValue;
                for (int i = 0; i < count; i++)
                {
                    t1 += moveDistance;
                    t2 += moveDistance;

                    if (bUp)
                        n = (int)((fInitHeight / moveDistance) + 0.5)
                            - (int)(((fInitHeight - t1) / moveDistance) + 0.5f);
                    else
                        n = (int)((t1 / moveDistance) + 0.5);

                    DataElementLst.Add(new DataElement()
                    {
                        DeepValue = t1,
                        Number = n,
                        IsVaild = false
                    });

                    if (bUp)
                        n = (int)((fInitHeight / moveDistance) + 0.5)
                            - (int)(((fInitHeight - t2) / moveDistance) + 0.5f);
                    else
                        n = (int)((t2 / moveDistance) + 0.5);
                    
                    HoleLineLst.Add(new HoleLineData()
                    {
                        DeepValue = t2,
                        Num = n,
                        IsVaild = false
                    });
                }
            }
            else
            {
                // At the head, depths step down and clamp at 0, and numbers count down from each
                // list's first number. An entry is inserted only while its number stays at 0 or
                // above. Example: a first Number of 2 with count 5 inserts only numbers 1 and 0.
                // The two lists are checked separately.
                t1 = DataElementLst[0].DeepValue;
                t2 = HoleLineLst[0].DeepValue;
                int n2 = DataElementLst[0].Number;
                int n3 = HoleLineLst[0].Num;
                for (int i = 0; i < count; ++i)
                {
                    t1 -= moveDistance;
                    t2 -= moveDistance;
                    --n2;
                    --n3;
                    if (t1 < 0)
                        t1 = 0;
                    if (t2 < 0)
                        t2 = 0;

                    if (n2 >= 0)
                    {
                        DataElementLst.Insert(0, new DataElement()
                        {
                            DeepValue = t1,
                            Number = n2,
                            IsVaild = false
                        });
                    }

                    if (n3 >= 0)
                    {
                        HoleLineLst.Insert(0, new HoleLineData()
                        {
                            DeepValue = t2,
                            Num = n3,
                            IsVaild = false
                        });
                    }
                }
            }
        }

        public void Deletepoint(float pilen, float height)
        {
            // Removes every entry deeper than pilen from both lists. The height argument is not
            // read.
            DataElementLst.RemoveAll(Key => Key.DeepValue > pilen);
            HoleLineLst.RemoveAll(Key => Key.DeepValue > pilen);
        }

        /// <summary>
        /// Returns true only when each list has at least one valid entry; an element must also have
        /// sample data to count.
        /// </summary>
        public bool TestListNullCount()
        {
            int dataElementLstLength = DataElementLst.Count;
            int holeLineLstLength = HoleLineLst.Count;
            int nMax = Math.Max(dataElementLstLength, holeLineLstLength);
            int c1 = 0, c2 = 0;
            for (int i = 0; i < nMax; i++)
            {
                if (i < dataElementLstLength && DataElementLst[i].IsVaild && DataElementLst[i].pDatas != null)
                    ++c1;

                if (i < holeLineLstLength && HoleLineLst[i].IsVaild)
                    ++c2;
            }
            if (c1 > 0 && c2 > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Assigns depths backwards from each list's own last entry, so that the last entry equals
        /// HoleDepth and each earlier one is moveDistance shallower, clamped at 0. Example: four
        /// entries, HoleDepth 10 and step 0.5 give 8.5, 9, 9.5, 10.
        /// </summary>
        public void AdjustDeepValueByHoleDepth(float HoleDepth, float moveDistance)
        {
            int n1 = DataElementLst.Count;
            int n2 = HoleLineLst.Count;

            for (int i = Math.Max(n1, n2) - 1; i >= 0; --i)
            {
                if (i < n1)
                {
                    DataElementLst[i].DeepValue = HoleDepth - (n1 - 1 - i) * moveDistance;
                    if (DataElementLst[i].DeepValue < 0)
                        DataElementLst[i].DeepValue = 0;
                }

                if (i < n2)
                {
                    HoleLineLst[i].DeepValue = HoleDepth - (n2 - 1 - i) * moveDistance;
                    if (HoleLineLst[i].DeepValue < 0)
                        HoleLineLst[i].DeepValue = 0;
                }
            }
        }

        public float GetDeepDifference(int tailI, int headI)
        {
            int n1 = DataElementLst.Count;
            // Returns 0 when headI is negative, when tailI is past the end, or when headI is
            // greater than tailI. Otherwise it returns tail depth minus head depth.
            if (headI < 0 || tailI > n1 - 1 || headI > tailI)
                return 0;

            return DataElementLst[tailI].DeepValue - DataElementLst[headI].DeepValue;
        }

        public int InitalizedProfile(bool isOnlyHeadAnTail = true)
        {
            // Resets the window to the whole element list. The value returned goes through the
            // TailIndex getter. An empty list stores -1.
            HeadIndex = 0; // 头指针
            TailIndex = DataElementLst.Count - 1; // 尾指针
            if (!isOnlyHeadAnTail)
            {
                // 恢复阈值下标
                ThresholdIndex = 0;
            }
            return TailIndex;
        }

        /// <summary>
        /// 计算头一个元素和尾部的深度为非空数据的数量
        /// </summary>
        /// <param name="HeadNullCount"></param>
        /// <param name="TailNullCount"></param>
        public void GetHeadAnTailNullCount(ref int HeadNullCount, ref int TailNullCount)
        {
            // Counts the empty elements (invalid or without samples) before the first usable one
            // and after the last usable one. If every element is empty, both counts equal the list
            // length.
            HeadNullCount = 0;
            TailNullCount = 0;
            for (int i = 0; i < DataElementLst.Count; i++)
            {
                if (DataElementLst[i].IsVaild == false || DataElementLst[i].pDatas == null)
                    ++HeadNullCount;
                else if (DataElementLst[i].IsVaild && DataElementLst[i].pDatas != null)
                    break;
            }

            for (int i = DataElementLst.Count - 1; i >= 0; i--)
            {
                if (DataElementLst[i].IsVaild == false || DataElementLst[i].pDatas == null)
                    ++TailNullCount;
                else if (DataElementLst[i].IsVaild && DataElementLst[i].pDatas != null)
                    break;
            }
        }

        public int GetCutDeepCount()
        {
            // Gives the number of depths in the window, counting both ends. Head 3 and Tail 7 give
            // 5. A reversed window gives 0.
            if (TailIndex >= HeadIndex)
                return TailIndex - HeadIndex + 1;
            else
                return 0;
        }

        public void Sort(bool IsASC = true)
        {
            // Each list is sorted separately by DeepValue. List.Sort is not stable, so entries
            // with equal depths may end up in different orders in the two lists.
            if (_dataelementlst != null && _dataelementlst.Count > 0)
                _dataelementlst.Sort(new Comparison<DataElement>((lv, rv) => 
                { return IsASC ? lv.DeepValue.CompareTo(rv.DeepValue) : rv.DeepValue.CompareTo(lv.DeepValue); }));
               
            if (_holelinelst != null && _holelinelst.Count > 0)
                _holelinelst.Sort(new Comparison<HoleLineData>((lv, rv) =>
                { return IsASC ? lv.DeepValue.CompareTo(rv.DeepValue) : rv.DeepValue.CompareTo(lv.DeepValue); }));
        }

        /// <summary>
        /// Adds to HoleLineM a shift that grows linearly with depth from beginI up to, but not
        /// including, endI. Entries from endI onward get the full shift endV - beginV, unless endI
        /// is the last entry, in which case nothing from endI on changes. Example: values 100 and
        /// 120 at depths 10 and 12 give rate 10. Depth 11 gains 10, and entries from endI on gain
        /// 20.
        /// </summary>
        public void Guanxie(int beginI, int endI)
        {
            if (HoleLineLst == null || HoleLineLst.Count <= 0)
                return;

            if (beginI > endI || beginI < 0 || endI >= HoleLineLst.Count)
                return;

            float beginV = HoleLineLst[beginI].HoleLineM;
            float endV = HoleLineLst[endI].HoleLineM;
            float beginD = HoleLineLst[beginI].DeepValue;
            float endD = HoleLineLst[endI].DeepValue;

            // Equal begin and end depths would make the rate a division by zero, so the method
            // stops here.
            if (endD == beginD)
                return;

            float rate = (endV - beginV) / (endD - beginD);

            for (int i = beginI; i < endI; ++i)
                HoleLineLst[i].HoleLineM = HoleLineLst[i].HoleLineM + rate * (HoleLineLst[i].DeepValue - beginD);

            if (endI == HoleLineLst.Count - 1)
                return;

            float ss = rate * (endD - beginD);
            for (int i = endI; i < HoleLineLst.Count; ++i)
                HoleLineLst[i].HoleLineM += ss;
        }

        // 时间校正，主要针对自动测井中有阶跃值的数据进行校正
        // 对于0点开始阶跃，是到那个位置变换回来了，就进行对应的计算
        public void timeAmend(int moveCount, float interval)
        {
            // Passes the shift to each element that is valid and has samples. Other elements are
            // skipped.
            foreach (DataElement i in DataElementLst)
            {
                if (!(i.IsVaild && i.pDatas != null))
                    continue;
                else
                    i.timeAmend(moveCount, interval);
            }
        }

        /// <summary>
        /// Applies one mud speed to every valid element in the clamped range. It recomputes the
        /// hole-line time, HoleLineM (capped at 3200) and amplitude, then raises and returns the
        /// maximum radius. If the range is empty it returns _fMaxRadius unchanged.
        /// </summary>
        public float AdjustMudSpeed(float fSpeed, float deepstep, float interval, int startIndex, float endIndex)
        {
            if (startIndex >= endIndex)
                return _fMaxRadius;

            float fspeed = 0;
            float depth = 0;

            int dataEleCount = DataElementLst.Count;
            int holeLinCount = HoleLineLst.Count;
            float d1, d2;
            float maxRadius = _fMaxRadius;

            startIndex = startIndex < 0 ? 0 : startIndex;
            // The end index is clamped to the last index that exists in both lists.
            endIndex = endIndex >= dataEleCount ? dataEleCount - 1 : endIndex;
            endIndex = endIndex >= holeLinCount ? holeLinCount - 1 : endIndex;

            for (int i = startIndex; i <= endIndex; ++i)
            {
                if (DataElementLst[i].IsVaild)
                {
                    HoleLineLst[i].MudVoiceSpeed = fSpeed;
                    d1 = DataElementLst[i].VoiceTime / interval;
                    HoleLineLst[i].HolelineT = d1;
                    HoleLineLst[i].HoleLineTA = d1;
                    d2 = CAlgorithm.CalcHoleLineM(fSpeed, DataElementLst[i].VoiceTime, 135f, 120f);
                    if (d2 > 3200)
                        d2 = 3200;
                    HoleLineLst[i].HoleLineM = d2;
                    HoleLineLst[i].Amplitude = DataElementLst[i].GetAbyDeepIndex((int)d1);

                    DataElementLst[i].MudVoiceSpeed = fSpeed;
                    DataElementLst[i].MidSpan = d2;
                    DataElementLst[i].AmplitudeT = HoleLineLst[i].Amplitude;

                    // The radius candidate uses the full record time plus delay, not the measured
                    // arrival. MaxRadius therefore tracks the largest radius the record could
                    // reach.
                    d2 = CAlgorithm.CalcHoleLineM(fSpeed, SampleLen * Interval + DataElementLst[i].DelayTime, 135f, 120f);
                    if (d2 > maxRadius)
                        maxRadius = d2;

                    fspeed += DataElementLst[i].MudVoiceSpeed;
                    ++depth;
                }
            }

            fspeed /= depth;
            if (fSpeed != 0 && depth > 0)
                GrayStartT *= fspeed / fSpeed;
            _fMaxRadius = maxRadius;
            return maxRadius;
        }

        /**
        @brief 处理数字波
        @param 采样间隔
        @param 是否需要处理低幅度
        @param 低幅度值
        @param 是否需要处理高幅度
        @param 高幅度值
        @param 是否放大
        @param 放大的起始目标
        @param 放大的倍数
        */
        public void HandleDigitalWave(float interval, bool isLow, int low, bool isHigh, int high, bool isExp, int startTI, int Exp)
        {
            // For each usable element, calls Restore, then SpecialDatProcessForAutoRead, then the
            // optional exponential amplification. The high pair is passed before the low pair, the
            // reverse of this method's own parameter order. Samples use the Interval property, not
            // the interval argument.
            if (DataElementLst == null || DataElementLst.Count == 0)
                return;

            int _elementlen = DataElementLst.Count;
            for (int i = 0; i < _elementlen; ++i)
            {
                if (DataElementLst[i] != null && (DataElementLst[i].IsVaild == true) && DataElementLst[i].pDatas != null)
                {
                    //恢复第一行（即sg的原始数据） 
                    DataElementLst[i].Restore(Interval);

                    DataElementLst[i].SpecialDatProcessForAutoRead(Interval, isHigh, high, isLow, low);

                    if (isExp)
                        DataElementLst[i].HandleExpAmplify(startTI, Exp);
                }
            }
        }

        /// <summary>
        /// Treats pDeepDatas as ly rows of at least lx values. For each column it computes the mean
        /// and sample standard deviation over the non-null rows. Values within one deviation of
        /// their column mean are set to 0. Nothing changes unless more than two rows are non-null.
        /// </summary>
        public void DislodgeBack(double[][] pDeepDatas, int lx, int ly)
        {
            if (pDeepDatas == null || lx <= 0 || ly <= 0)
                return;

            double[] _pAvg = new double[lx];
            double[] _pVar = new double[lx];
            int count = 0;
            for (int j = 0; j < lx; ++j)
            {
                _pAvg[j] = 0;
                _pVar[j] = 0;
            }
            for (int i = 0; i < ly; ++i)
            {
                if (pDeepDatas[i] != null)
                {
                    for (int j = 0; j < lx; ++j)
                    {
                        _pAvg[j] += pDeepDatas[i][j];
                    }
                    ++count;
                }
            }
            if (count > 2)
            {
                for (int j = 0; j < lx; ++j)
                {
                    _pAvg[j] /= count;
                }
                for (int i = 0; i < ly; ++i)
                {
                    if (pDeepDatas[i] != null)
                    {
                        for (int j = 0; j < lx; ++j)
                        {
                            _pVar[j] += (pDeepDatas[i][j] - _pAvg[j]) * (pDeepDatas[i][j] - _pAvg[j]);
                        }
                    }
                }
                for (int j = 0; j < lx; ++j)
                {
                    _pVar[j] /= (double)(count - 1);
                    _pVar[j] = Math.Sqrt(_pVar[j]);
                }
                for (int i = 0; i < ly; ++i)
                {
                    if (pDeepDatas[i] != null)
                    {
                        for (int j = 0; j < lx; ++j)
                        {
                            // Example column 10, 12, 50: mean 24, deviation sqrt(1016 / 2) ≈ 22.5.
                            // The values 10 and 12 are zeroed and 50 is kept.
                            if (Math.Abs(pDeepDatas[i][j] - _pAvg[j]) < _pVar[j])
                            {
                                pDeepDatas[i][j] = 0;
                            }
                        }
                    }
                }
            }
            _pAvg = null;
            _pVar = null;
        }

        /// <summary>
        /// Scales every usable trace whose peak is below the largest peak of all traces, so that
        /// its peak matches that largest peak. Zero-peak and full-peak traces get factor 1. Runs
        /// once per reset of _doNormalizedEquilibrium.
        /// </summary>
        public void DeepEquilibrium()
        {
            if (DataElementLst == null || DataElementLst.Count == 0)
                return;

            //判断是否进行了身高均衡处理，如果已经进行过了身高均衡则不再进行
            if (_doNormalizedEquilibrium)
                return;

            int _deepCount = DataElementLst.Count;
            Int16[] _maxVal = new Int16[_deepCount];

            int _singleLen = 0;
            for (int i = 0; i < _deepCount; ++i)
            {
                if ((DataElementLst[i].IsVaild == true) && DataElementLst[i].pDatas != null)
                {
                    // ByteLength divided by sizeof(Int16) is simply the element count of the Int16
                    // sample array.
                    _singleLen = System.Buffer.ByteLength(DataElementLst[i].pDatas) / sizeof(Int16);
                    _maxVal[i] = ShareElement.GetMaxValue(DataElementLst[i].pDatas, _singleLen, 0, true);
                }
                else
                {
                    _maxVal[i] = 0;
                }
            }

            Int16 _maxMax = 0;
            // 计算出来最大值
            ShareElement.GetMaxValue(_maxVal, _deepCount, ref _maxMax);

            // 计算均衡系数
            for (int i = 0; i < _deepCount; ++i)
            {
                if (DataElementLst[i].IsVaild == true && DataElementLst[i].pDatas != null)
                {
                    _singleLen = System.Buffer.ByteLength(DataElementLst[i].pDatas) / sizeof(Int16);
                    if (_maxVal[i] < _maxMax && _maxVal[i] != 0)
                    {
                        // Example: overall peak 1000 with trace peak 500 gives factor 2. Sample
                        // 2248 becomes (200 * 2) + 2048 = 2448.
                        DataElementLst[i].EquilibriumFactor = (_maxMax * 1.0) / _maxVal[i];

                        for (int j = 0; j < _singleLen; j++)
                        {
                            double temp = DataElementLst[i].pDatas[j] - _baseValue;
                            temp *= DataElementLst[i].EquilibriumFactor;
                            // Clamping to plus or minus _baseValue keeps the restored sample
                            // between 0 and 4096, so the cast to Int16 cannot overflow.
                            if (temp > _baseValue)
                                temp = _baseValue;
                            else if (temp < -_baseValue)
                                temp = -_baseValue;

                            DataElementLst[i].pDatas[j] = (Int16)(temp + _baseValue);
                        }
                    }
                    else
                        DataElementLst[i].EquilibriumFactor = 1.0;
                }
            }

            _doNormalizedEquilibrium = true;
        }

        /// <summary>
        /// Picks a threshold bin from a 15-bin amplitude histogram by maximising the Otsu-style
        /// between-class variance (u * w1 - miu1)^2 / (w1 * (1 - w1)). It balances the traces first
        /// if that has not been done.
        /// </summary>
        public void AdpThres()
        {
            if (_doNormalizedEquilibrium == false)
                DeepEquilibrium();

            int color_len = 15;
            double[] seri_histogram = new double[color_len];
            Normalizedhistogram(seri_histogram, color_len);

            double u = 0;
            for (int i = 0; i < color_len; i++)
                u += i * seri_histogram[i];

            double w1, w2, miu1, miu2, T1, T;
            double adp_temp = 0;
            w1 = 0;
            miu1 = 0;
            T = 0;

            Int32 nThreshold = 0;

            for (int i = 0; i < color_len; i++)
            {
                w1 += seri_histogram[i];
                miu1 += i * seri_histogram[i];
                T1 = u * w1 - miu1;

                w2 = w1 * (1 - w1);
                // Splits where either class would be empty (w1 of 0 or 1) are skipped.
                if (w2 <= (double.Epsilon) || w2 == 0)
                    continue;

                T = T1 * T1 / w2;
                // Bin 0 only seeds the best score. Only a later bin with a strictly larger score
                // moves nThreshold, so the result stays 0 if no later bin scores higher.
                if (i == 0)
                {
                    adp_temp = T;
                }
                else
                {
                    if (T > adp_temp)
                    {
                        nThreshold = i;
                        adp_temp = T;
                    }
                }
            }
            _adpthreshod_colorI = nThreshold;
        }

        /// <summary>
        /// Fills hist with the share of samples in each of color_len bins. A sample's bin comes
        /// from its distance to _baseValue relative to its own trace's peak.
        /// </summary>
        private void Normalizedhistogram(double[] hist, int color_len)
        {
            if (hist == null || color_len < 1)
                return;

            if (DataElementLst == null || DataElementLst.Count == 0)
                return;

            int _pointlen;
            double totalsum;
            Int16 _maxVal = 0;

            Int32 _resI = 0; // result

            int _elementlen = DataElementLst.Count;
            for (int i = 0; i < color_len; i++)
                hist[i] = 0;

            totalsum = 0;
            for (int i = 0; i < _elementlen; i++)
            {
                if ((DataElementLst[i].IsVaild == true) && DataElementLst[i].pDatas != null)
                {
                    _pointlen = System.Buffer.ByteLength(DataElementLst[i].pDatas) / sizeof(Int16);
                    _maxVal = ShareElement.GetMaxValue(DataElementLst[i].pDatas, _pointlen, 0, true);

                    for (int j = 0; j < _pointlen; j++)
                    {
                        // Example: peak 300 with a deviation of 100 gives round(100 * 15 / 300) =
                        // 5, which counts into hist[4]. Results are clamped to 1..color_len, so
                        // zero deviations fall into the first bin.
                        _resI = (Int32)Math.Round(Math.Abs(DataElementLst[i].pDatas[j] - _baseValue) * color_len * 1.0 / _maxVal);

                        if (_resI < 1)
                            _resI = 1;
                        if (_resI > color_len)
                            _resI = color_len;

                        hist[_resI - 1]++;

                        totalsum++;
                    }
                }
            }

            for (int i = 0; i < color_len; i++)
            {
                hist[i] = hist[i] / totalsum;
            }
        }

        /// <summary>
        /// Copies each trace into float pDatasNoise as signed amplitudes. It then runs trace
        /// equalisation, two rounds of mud-noise attenuation, a second equalisation and peak
        /// normalisation, and writes the result back into pDatas around _baseValue. Every element
        /// with pDataOrg must also have pDatas at least as long as pDataOrg.
        /// </summary>
        public void CutMudNoise()
        {
            DataElement _dataEle = null;

            for (int i = 0; i < _dataelementlst.Count; ++i)
            {
                _dataEle = _dataelementlst[i];
                if (_dataEle.pDatas != null)
                {
                    _dataEle.pDatasNoise = new float[_dataEle.pDatas.Count<Int16>()];
                    //当两个通道进行切除静态泥浆的干扰是只能操作第一个通道的数据

                    int ilen = System.Buffer.ByteLength(_dataEle.pDataOrg) / sizeof(Int16);//在切除静态噪音的过程中也要保留原始数据 
                    for (int j = 0; j < ilen; ++j)
                    {
                        // 2048 here is the same baseline as _baseValue.
                        _dataEle.pDatasNoise[j] = _dataEle.pDatas[j] - 2048;
                    }
                }
            }

            sProcTraceEqual();
            sProcCutMudNoise();
            // Running the cut twice compounds the attenuation: a sample d steps from the centre
            // ends up scaled by exp(-0.015 * d).
            sProcCutMudNoise();
            sProcTraceEqual();
            sProcAmpNorm();

            for (int i = 0; i < _dataelementlst.Count; ++i)
            {
                _dataEle = _dataelementlst[i];
                if (_dataEle.pDataOrg != null)
                {
                    int ilen = System.Buffer.ByteLength(_dataEle.pDataOrg) / sizeof(Int16);
                    for (int j = 0; j < ilen; ++j)
                    {
                        // The cast truncates toward zero: a normalised value of -1023.5 becomes
                        // 1024.5 and is stored as 1024.
                        Int16 t = (Int16)(_dataEle.pDatasNoise[j] + _baseValue);
                        _dataEle.pDatas[j] = t;
                    }
                }
            }

            sCalS3color();
           
        }

        /// <summary>
        /// Scales each trace so that its mean absolute amplitude equals the mean over all traces.
        /// Example: a global mean of 200 and a trace mean of 50 multiply that trace by 4.
        /// </summary>
        public void sProcTraceEqual()
        {
            float fsum = 0; // 保存每道数据的和值共计

            int ilen = 0;
            for (int i = 0; i < _dataelementlst.Count; ++i)
            {
                DataElement _dataEle = _dataelementlst[i];
                if (_dataEle.pDataOrg != null)
                {
                    ilen = System.Buffer.ByteLength(_dataEle.pDataOrg) / sizeof(Int16);
                    for (int j = 0; j < ilen; ++j)
                        fsum += Math.Abs(_dataEle.pDatasNoise[j]);
                }
            }

            if (fsum > 0 && (_dataelementlst.Count * ilen) > 0)
                fsum /= (_dataelementlst.Count * ilen); // 求平均值

            for (int i = 0; i < _dataelementlst.Count; ++i)
            {
                DataElement _dataEle = _dataelementlst[i];
                if (_dataEle.pDataOrg != null)
                {
                    ilen = System.Buffer.ByteLength(_dataEle.pDataOrg) / sizeof(Int16);
                    float ftemp = 0;
                    for (int j = 0; j < ilen; ++j)
                        ftemp += (float)Math.Abs(_dataEle.pDatasNoise[j]);
                    ftemp /= ilen;

                    // 迭代
                    if (fsum != 0 && ftemp != 0)
                    {
                        float t = fsum / ftemp;
                        for (int j = 0; j < ilen; ++j)
                            _dataEle.pDatasNoise[j] = _dataEle.pDatasNoise[j] * t;
                    }
                }
            }
        }

        /// <summary>
        /// Around a centre sample derived from VoiceTime (rounded sample index plus 9), samples
        /// from centre - 5 to centre + 4 are left as they are. All other samples are multiplied by
        /// exp(-0.0075 * distance). Example: 100 samples away, the factor is exp(-0.75) ≈ 0.47.
        /// </summary>
        public void sProcCutMudNoise()
        {
            int m_speed_diff = 5; // 切除范围 
            float k = -0.0075f; // 斜率

            int ilen = 0;
            for (int i = 0; i < _dataelementlst.Count; ++i)
            {
                DataElement _dataEle = _dataelementlst[i];
                if (_dataEle.pDataOrg != null)
                {
                    ilen = System.Buffer.ByteLength(_dataEle.pDataOrg) / sizeof(Int16);

                    int icirclei = (int)((_dataEle.VoiceTime / Interval) + 0.5) + 9; // 应该使用固有延时再修正一个总的固定值
                    int begin = 0;
                    int end = icirclei - m_speed_diff;
                    if (end < begin)
                        end = begin;

                    int begin1 = icirclei + m_speed_diff;
                    int end1 = ilen - 1;
                    // If the centre lies past the end of the trace, begin1 is pulled back to the
                    // last sample, so the right-hand pass touches only that one sample.
                    if (begin1 > end1)
                        begin1 = end1;
                    //slope1过程
                    for (int j = begin; j < end; j++)
                    {
                        float p = (float)Math.Exp(k * Math.Abs(j - icirclei));
                        _dataEle.pDatasNoise[j] = _dataEle.pDatasNoise[j] * p;
                    }
                    for (int j = begin1; j <= end1; j++)
                    {
                        float p = (float)Math.Exp(k * Math.Abs(j - icirclei));
                        _dataEle.pDatasNoise[j] = _dataEle.pDatasNoise[j] * p;
                    }
                }
            }
        }

        /// <summary>
        /// Scales each trace so that its largest absolute value becomes 2047. Example: peak 500
        /// maps -250 to -1023.5. Traces whose peak is 0 are left as they are, and so are those
        /// below 0.001.
        /// </summary>
        public void sProcAmpNorm()
        {
            int ilen = 0;
            for (int i = 0; i < _dataelementlst.Count; ++i)
            {
                DataElement _dataEle = _dataelementlst[i];
                if (_dataEle.pDataOrg != null)
                {
                    ilen = System.Buffer.ByteLength(_dataEle.pDataOrg) / sizeof(Int16);
                    float _min = System.Linq.Enumerable.Min(_dataEle.pDatasNoise);
                    float _max = System.Linq.Enumerable.Max(_dataEle.pDatasNoise);
                    float _fs = Math.Max(Math.Abs(_min), Math.Abs(_max));
                    if (_fs == 0.0f)
                        continue;

                    if (Math.Abs(_fs - 0) > 0.001f)
                    {       // 幅值归一化
                        for (int j = 0; j < ilen; ++j)
                            _dataEle.pDatasNoise[j] = (_dataEle.pDatasNoise[j] / _fs) * 2047;
                    }
                }
            }
        }

        public void sCalS3color()
        {
        }

        /// <summary>
        /// For each valid element, runs the element's own maximum-based pick with the threshold
        /// converted to float. It then updates that depth's hole line in non-appending mode, which
        /// only works when both lists have the same length.
        /// </summary>
        public void AutoJudgeByMaxValue(int _judgeVoiceT)
        {
            for (int i = 0; i < _dataelementlst.Count; ++i)
            {
                if (_dataelementlst[i] != null && _dataelementlst[i].IsVaild)
                {
                    _dataelementlst[i].AutoJudgeByMaxValue(_judgeVoiceT * 1.0f, _interval);
                    //根据深度下标进行计算
                    UpdateHoleLineInfo(i, _interval, true, false);
                }
            }
        }

        /*global properties*/
        public int DeepCount // 深度总数
        {
            // Returns 0 for a null list rather than throwing.
            get
            {
                if (_dataelementlst == null)
                    return 0;
                return _dataelementlst.Count;
            }
        }

        public float MinDepth
        {
            get 
            {
                // Reads the raw head field. An index outside the list gives depth 0.
                if (!IsValidIndex(_headIndex))
                    return 0.0f;

                return _dataelementlst[_headIndex].DeepValue;
            }
        }

        public float MaxDepth
        {
            get
            {
                // Reads the raw _tailIndex field, not the TailIndex getter. While the field is 0
                // (unset), this returns the first element's depth even though TailIndex reports
                // the last index.
                if (!IsValidIndex(_tailIndex))
                    return 0.0f;
                else
                    return _dataelementlst[_tailIndex].DeepValue;
            }
        }

        public DataElement this[int index]
        {
            get
            {
                // An index outside the list, or a null list, returns null instead of throwing.
                if (!IsValidIndex(index))
                    return null;

                return _dataelementlst[index];
            }
        }

        // 保存之前需要做的处理
        public void HandleIncetertionForSave()
        {
            // The guard reduces to TailIndex + 1 > DeepCount. Entries are then kept by their
            // stored Number or Num rather than by list position. The kept entries are rebased so
            // the first depth is 0, renumbered from 0, and their depths are copied into the hole
            // lines by position. Example: numbers 0 to 9 with window 2..5 and depths 1.0 to 2.5
            // leave depths 0 to 1.5 numbered 0 to 3.
            if (TailIndex - HeadIndex + 1 + HeadIndex > DeepCount)
                return;

            // 移除指定范围之外的Element数据
            _dataelementlst.RemoveAll(ele => (ele.Number < HeadIndex || ele.Number > TailIndex));
            _holelinelst.RemoveAll(line => (line.Num < HeadIndex || line.Num > TailIndex));
            float _firstDepth = _dataelementlst[0].DeepValue;
            int _count = DeepCount;
            for (int i = 0; i < _count; i++)
            {
                _dataelementlst[i].DeepValue -= _firstDepth;
                _dataelementlst[i].Number = i;
                _holelinelst[i].DeepValue = _dataelementlst[i].DeepValue;
                _holelinelst[i].Num = i;
            }
            HeadIndex = 0;
            TailIndex = _count - 1;
        }

        public bool IsValidIndex(int nIndex)
        {
            if (_dataelementlst == null)
                return false;
            // True only for a non-null list and an index from 0 up to Count - 1.
            return 0 <= nIndex && _dataelementlst.Count > nIndex;
        }

        public byte Chnnnum { get { return this._chnnnum; } set { this._chnnnum = value; } }
        public List<DataElement> DataElementLst { get { return this._dataelementlst; } set { this._dataelementlst = null; this._dataelementlst = value; } }
        public int CenterD { get { return this._centerD; } set { this._centerD = value; } }
        public List<HoleLineData> HoleLineLst { get { return this._holelinelst; } set { this._holelinelst = value; } }
        public int SampleLen { get { return this._samplelen; } set { this._samplelen = value; } }
        public float Interval { get { return this._interval; } set { this._interval = value; } }
        public AnalysisData[] VoiceAD { get { return this._voiceAD; } }
        public int HeadIndex { get { return this._headIndex; } set { this._headIndex = value; } }
        public int TailIndex 
        {
            get
            {
                // Because 0 means unset here, a window that really ends at index 0 cannot be
                // stored. For a list longer than one element it reads back as the last index.
                if (_tailIndex == 0)
                    return _dataelementlst != null ? _dataelementlst.Count - 1 : 0;
                else
                    return this._tailIndex; 
            }
            set { this._tailIndex = value; } 
        }
        public int AdpThreshod_ClrI { get { return _adpthreshod_colorI; } set { _adpthreshod_colorI = value; } }
        public bool DoNormalizeEquilibrium { get { return _doNormalizedEquilibrium; } set { _doNormalizedEquilibrium = value; } }
        public double GrayStartT { get { return _graystartt; } set { _graystartt = value; } }
        public bool Show { get { return _bShow; } set { _bShow = value; } }
        public float MaxRadius { get { return _fMaxRadius; } set { _fMaxRadius = value; } }
        public int ThresholdIndex { get { return _iThresholdIndex; } set { _iThresholdIndex = value; } }

        // 自动增益中计算背景噪音的地方，取得最大的延时数据
        public int GetMaxDelayTimeLength(float fInterval)
        {
            // Takes the largest DelayTime over all elements, invalid ones included, divided by
            // fInterval and truncated. Example: 0.09 / 0.002 gives 45. On an empty list, LINQ Max
            // throws InvalidOperationException.
            return (int)(DataElementLst.Max(x => x.DelayTime) / fInterval);
        }
    }
}
