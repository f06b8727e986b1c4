/*
 * Holds the readings of one run as a fixed list of profile collections, each bound to a channel
 * number, in which every element is one depth position. Initialized must run first, because it
 * sets the step, sample length, start height and direction that new elements and gap filling read.
 * Byte packets are routed by their first byte to the collection bound to that channel, or else to
 * the first collection still marked 255. After each append the gap before the newest element is
 * filled with placeholder elements marked invalid. Later passes sort the lists, compare invalid
 * head and tail counts, merge opposite channels and blend the four profiles by compass heading,
 * all in place on the shared sample arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarroRa
{
    /// <summary>
    /// 实验数据集合，包含有完整实验信息
    /// </summary>
    public class ExperimentalData
    {
        /// <summary>
        /// Set from the wave count passed to Initialized and exposed through DeepCount; the element
        /// lists are not sized from it.
        /// </summary>
        int _deepcount;  //探头处于此集合中的深度数。
        /// <summary>
        /// Starts at 5 in the constructor and is capped at 5 by Initialized, matching the five
        /// collections that exist.
        /// </summary>
        int _profilecount;  // 剖面数。不能大于4.
        /// <summary>
        /// Indexes 0–3 are the four directional profiles that the merge, compass and noise passes
        /// work on, and index 4 is the extra collection that ImproveErrorCorrection leaves out;
        /// Clear(true) sets this to null, after which most methods return early.
        /// </summary>
        List<ProfileDataCollections> _profileDatalst;
        /// <summary>
        /// Start height of the acquisition; MakeDataEleSeriesUnit uses it as the reference for
        /// filled heights when collecting upward and as their upper bound.
        /// </summary>
        float _fInitHeight;
      
        /// <summary>
        /// 某个波长的数据集合
        /// </summary>
        public ExperimentalData()
        {
            _profileDatalst = null;
            _profileDatalst = new List<ProfileDataCollections>();

            _profilecount = 5;

            // Five collections are always created, so indexes 0–4 exist before Initialized runs
            // and both AddDataElelment overloads can search the whole list.
            for (int i = 0; i < 5; i++)
            {
                _profileDatalst.Add(new ProfileDataCollections());
            }
        }
        /// <summary>
        /// Byte length of one sample record; Initialized replaces this default.
        /// </summary>
        int _profiledatabyte = 2081;

        /// <summary>
        /// Passed to every new DataElement and used by MakeDataEleSeriesUnit to choose the height
        /// formula for filled gaps.
        /// </summary>
        bool _bUp = true;    // 从下往上采集，默认是 true

        /// <summary>
        /// 实验数据集合的初始化动作
        /// </summary>
        /// <param name="_wavenum">此实验数据集合中有效的波形数量</param>
        /// <param name="_cbyte">一个采样数据的长度，以字节计</param>
        /// <param name="_chnncount" >通道数</param>
        /// <param name="_len">此集合中，单个波形的采样个数</param>
        /// <param name="_interval">步长，默认为3.4mm</param>
        /// <param name="fInitHeight">采集开始的高度</param>
        /// <param name="bUp">从下往上采集，FAlse为从上往下采集</param>
        public void Initialized(int _wavenum, int _cbyte,int _chnncount,int _len,float _interval, float fInitHeight, bool bUp)
        {
            _deepcount = _wavenum;
            _profiledatabyte = _cbyte;

             // Clamped because only five collections exist: 7 channels become 5, while 0 or a
             // negative count leaves every collection untouched.
             _chnncount = (_chnncount > 5 )? 5:_chnncount;
            _profilecount = _chnncount;
            _fInitHeight = fInitHeight;
            _bUp = bUp;

            for(int i=0;i<_chnncount && i<5;i++)
            {
                // Each active collection is reset and its element and hole-line lists are emptied,
                // so a second run starts from nothing instead of appending to the old depths.
                _profileDatalst[i].Default();
                _profileDatalst[i].Interval = _interval;
                _profileDatalst[i].SampleLen = _len;
                _profileDatalst[i].DataElementLst.Clear();
                _profileDatalst[i].HoleLineLst.Clear();
                // Only the first four collections are switched to shown; the fifth keeps whatever
                // Show state Default left.
                if(i<4)
                {
                    _profileDatalst[i].Show = true;
                }
            }
        }


        #region 属性
        public int DeepCount
        {
            get { return _deepcount;}
            set { _deepcount = value;}
        }

        public int ProfileDataByte
        {
            get { return _profiledatabyte; }
            set { _profiledatabyte = value; }
        }

        public List<ProfileDataCollections> ProfileDataLst
        {
            get { return _profileDatalst; }
            set { _profileDatalst = null; _profileDatalst = value; }
        }

        public float InitHeight
        {
            get{ return _fInitHeight; }
            set { _fInitHeight = value; }
        }

        public bool IsUp
        {
            get{ return _bUp; }
            set { _bUp = value; }
        }
        
        #endregion

        /// <summary>
        /// 将数据包添加到数据集合中
        /// </summary>
        /// <param name="bytes">一个数据单元</param>
        /// <param name="deepstep">单元的步长</param>
        public void AddDataElelment(byte[] bytes, float deepstep,int ifileType)
        {
            // The first pass looks for the collection already bound to channel bytes[0]; the
            // second binds the first collection still marked 255. If neither matches, the packet
            // is dropped without notice. Example: when all are 255, a first packet for channel 2
            // goes to collection 0 and binds it to 2. bytes must hold at least one byte.
            foreach (ProfileDataCollections pcs in _profileDatalst)
            {
                if (pcs.DataElementLst != null && bytes[0] == pcs.Chnnnum)
                {
                   PushBackElementToCollections(pcs,bytes,deepstep,ifileType);
                    return;
                }
            }
            foreach (ProfileDataCollections pcs in _profileDatalst)
            {
                if (pcs.DataElementLst != null && 255 == (pcs.Chnnnum))
                {
                    pcs.Chnnnum = bytes[0];
                    PushBackElementToCollections(pcs, bytes, deepstep, ifileType);
                    return;
                }
            }
        }

        private void PushBackElementToCollections(ProfileDataCollections item,byte[] bytes, float deepstep, int ifileType)
        {
         // The element's number is the list count before the add, so numbers follow arrival order;
         // tail mode then checks only the last two numbers for a gap.
         DataElement element1 = new DataElement(bytes, item.SampleLen, deepstep, item.DataElementLst.Count, ifileType,_fInitHeight,_bUp, item.Interval);
         item.DataElementLst.Add(element1);
         MakeDataEleSeries(item.DataElementLst, deepstep,2);
        }

        public void AddDataElelment(DataElement _dataelement)
        {
            // One pass tests each collection for a matching channel and then for 255 before moving
            // on, so an unbound collection that comes before the matching one receives the element
            // and is bound to its channel.
            foreach (ProfileDataCollections pcs in _profileDatalst)
            {
                // Count before the add is the index the new element lands at; its Number is
                // overwritten with that index.
                int tempcount = pcs.DataElementLst.Count;
                if (pcs.Chnnnum == _dataelement.ChnnNum)
                {
                    pcs.DataElementLst.Add(_dataelement);
                    pcs.DataElementLst[tempcount].Number = tempcount;
                    return;
                }
                else if (pcs.Chnnnum == 255)
                {
                    pcs.Chnnnum = _dataelement.ChnnNum;
                    pcs.DataElementLst.Add(_dataelement);
                    pcs.DataElementLst[tempcount].Number = tempcount;
                    return;
                }
            }
        }

        /// <summary>
        /// Empties every collection; with isDetroy the list itself is dropped as well, so later
        /// calls see null (GetDeepDataCount returns 0, the indexer returns null).
        /// </summary>
        public void Clear(bool isDetroy)
        {
            if (_profileDatalst != null)
            {
                foreach (ProfileDataCollections pcs in _profileDatalst)
                {
                    pcs.Clear(isDetroy);
                }

            }

            if (isDetroy && _profileDatalst != null)
            {
                _profileDatalst.Clear();
                _profileDatalst = null;
            }
        }

        /// <summary>
        /// 获得实际到深度数据数，也就是实际波形数
        /// </summary>
        /// <returns></returns>
        public int GetDeepDataCount(bool blstcount = false)
        {
            int retVal = 0;

            if (_profileDatalst == null)
            {
                return retVal;
            }

            double fStepLength = (double)App.myAppFile.Experimentpara.Distance; //单位为mm

            ProfileDataCollections pcs = null;

            // Reads the first non-null collection, which is index 0 for the list built by the
            // constructor.
            pcs = FirstValidItem();
            if(blstcount)
            {
                return pcs.DeepCount;
            }
            // Inclusive span of the crop indices: HeadIndex 10 and TailIndex 59 give 50 depths.
            retVal = Math.Abs(pcs.TailIndex - pcs.HeadIndex + 1);

            return retVal;
        }

        /// <summary>
        /// 获得起始的深度下标
        /// </summary>
        /// <returns></returns>
        public int GetStartDeepNumber()
        {
            if (_profileDatalst == null)
            {
                return -1;
            }
            // Starts at 0 and only moves to a lower first-element Number, so the result is 0
            // unless some list begins with a negative number; -1 means the list was destroyed.
            int iOrg = 0;
            double fStepLength = (double)App.myAppFile.Experimentpara.Distance; //单位为mm

            foreach (ProfileDataCollections pcs in _profileDatalst)
            {
                if (pcs != null && pcs.DataElementLst != null && pcs.DataElementLst.Count > 0 && iOrg > pcs.DataElementLst[0].Number)
                {
                    iOrg = pcs.DataElementLst[0].Number;
                }
            }

            return iOrg;
        }
        /// <summary>
        /// 调整实验数据集合的中的数据，使其按数据编号顺序排列
        /// </summary>
        /// <param name="totaldeep">探头下井深度</param>
        public void AdjustDeepData(float totaldeep,float _deepstep)
        {
            if (_profileDatalst == null)
            {
                return;
            }
            //理论下深度个数
            int itotaldeep = (int)(totaldeep * 1000.0f / _deepstep);

            foreach (ProfileDataCollections pcs in _profileDatalst)
            {
                if (pcs != null && pcs.DataElementLst != null && pcs.DataElementLst.Count > 0)
                {
                    // Uses DataElement's own comparison, which the summary says orders by number;
                    // null or empty lists are skipped.
                    pcs.DataElementLst.Sort();
                }               
            }
        }
        /// <summary>
        /// 使得数据集合连续
        /// </summary>
        /// <param name="DataEleLst"></param>
        /// <param name="checkpos">检查哪端0：开头；1：中间；2：尾部</param>
        /// <returns></returns>
        public void MakeDataEleSeries(List<DataElement> DataEleLst,float deepstep,int checkpos = 2)
        {
            // Gap checks compare neighbouring numbers, so fewer than two elements leaves the list
            // as it is.
            if (DataEleLst == null || DataEleLst.Count < 2)
            {
                return;
            }
            // deepstep arrives in mm and is scaled by 0.001 here, so the recursive call below
            // multiplies it back by 1000 before passing it on.
            deepstep = deepstep * 0.001f;
            Int32 datacount = DataEleLst.Count;
            Int32 nextDeepNum = 0;
            Int32 preDeepNum = 0;

            // Tail mode is run after every append: if the last two numbers are 4 and 7, the gap is
            // 3 and numbers 5 and 6 are inserted at position datacount-1, giving 4, 5, 6, 7.
            if (checkpos == 2)   //从尾部
            {
                nextDeepNum = DataEleLst[datacount - 1].Number;
                preDeepNum = DataEleLst[datacount - 2].Number;
                MakeDataEleSeriesUnit(DataEleLst, deepstep, preDeepNum, nextDeepNum, (datacount - 1));
            }
            else if (checkpos == 1)
            {
                //中间
                for (int i = 0; i < datacount - 1; i++)
                {
                    preDeepNum = DataEleLst[i].Number;
                    nextDeepNum = DataEleLst[i + 1].Number;
                    // Only neighbours whose numbers differ by more than one are filled.
                    if (Math.Abs(DataEleLst[i].Number - DataEleLst[i + 1].Number) > 1)
                    {
                        int insertedNum = MakeDataEleSeriesUnit(DataEleLst, deepstep, preDeepNum, nextDeepNum, i + 1);
                        // The list grew, so datacount and i are advanced by the number inserted
                        // to move past it.
                        datacount = datacount + insertedNum;
                        i = i + insertedNum;
                    }
                }

                // After the middle pass the head is padded as well; the step is multiplied by 1000
                // because that call scales it by 0.001 again.
                MakeDataEleSeries(DataEleLst, deepstep * 1000, 0);
            }
            else
            {
                // Direction comes from the first two numbers. An ascending list that does not
                // start at 0 is padded at the front: preDeepNum -1 and a first number of 3 insert
                // 0, 1 and 2 at index 0. A descending list is padded from its last element, with
                // nextDeepNum -1 as the end.
                bool blarger = true;
                if (DataEleLst[0].Number > DataEleLst[1].Number)
                {
                    blarger = false;
                }
                if ((blarger && DataEleLst[0].Number != 0) || (blarger == false && DataEleLst[datacount - 1].Number != 0))
                {
                    if (blarger)
                    {
                        preDeepNum = -1;
                        nextDeepNum = DataEleLst[0].Number;
                        MakeDataEleSeriesUnit(DataEleLst, deepstep, preDeepNum, nextDeepNum, 0);
                    }
                    else
                    {
                        preDeepNum = DataEleLst[datacount - 1].Number;
                        nextDeepNum = -1;
                        MakeDataEleSeriesUnit(DataEleLst, deepstep, preDeepNum, nextDeepNum, datacount);
                    }
                }
            }


        }
        /// <summary>
        /// 过滤单元,找到数据断层的地方，插值
        /// </summary>
        /// <param name="DataEleLst">波形数据集合</param>
        /// <param name="deepstep">深度步长</param>
        /// <param name="preDeepNum">检查点之前序列的深度数下标</param>
        /// <param name="nextDeepNum">检查点之后序列的深度数下标</param>
        /// <param name="nextpos_zero">检查点线性插值下标</param>
        private int MakeDataEleSeriesUnit(List<DataElement> DataEleLst, float deepstep, Int32 preDeepNum, Int32 nextDeepNum, Int32 nextpos_zero)
        {
            float addheight = 0.0f;
            Int32 firstpos = nextpos_zero;
            // Gap between the two numbers; only a gap above 1 produces elements, otherwise 0 is
            // returned and nothing is inserted.
            Int32 interval = Math.Abs(preDeepNum - nextDeepNum);
            if (interval > 1)  //相差距离大于1
            {
                Boolean blarger = true;
                if (preDeepNum > nextDeepNum)
                {
                    blarger = false;
                }
                // Produces the gap-1 numbers between the two ends, counting up from preDeepNum
                // when it is the smaller number and down otherwise.
                for (int i = 1; i < interval; i++)
                {
                    if (blarger)
                    {
                        if (_bUp)
                        {
                            // When collecting upward the height is measured back from the start
                            // height: with fInitHeight 10 and step 0.5 the start index is 20, so
                            // number 18 gets 10 - (20 - 18) * 0.5 = 9.
                            addheight = _fInitHeight - ((int)(_fInitHeight / deepstep + 0.5) - (preDeepNum + i)) * deepstep;
                        }
                        else
                        {
                            // When collecting downward the height is the number times the step,
                            // e.g. 18 * 0.5 = 9.
                            addheight = (preDeepNum + i) * deepstep;
                        }  
                    }
                    else
                    {
                        if (_bUp)
                        {
                            addheight = _fInitHeight - ((int)(_fInitHeight / deepstep + 0.5) - (preDeepNum - i)) * deepstep;
                        }
                        else
                        {
                            addheight = (preDeepNum - i) * deepstep;
                        }
                    }
                    // Filling stops at the first height outside the range: above the start height,
                    // or below the step when the step is negative; negative heights are clamped to
                    // 0.
                    if(deepstep<0f && addheight < deepstep )
                    {
                        break;
                    }
                    if(addheight > _fInitHeight)
                    {
                        break;
                    }
                    addheight = (addheight < 0f)?0f:addheight;
                    // The placeholder carries the list's channel, its height and number, and
                    // IsVaild false, and gets no samples, so the prefix/suffix counts, the merge
                    // and the compass pass all skip it.
                    DataElement de = new DataElement();
                    de.ChnnNum = DataEleLst[0].ChnnNum;
                    de.DeepValue = addheight;
                    de.Number = (blarger) ? (preDeepNum + i) : (preDeepNum - i);
                    de.IsVaild = false;

                    // Inserting at a position that advances by one keeps the filled numbers in
                    // counting order.
                    DataEleLst.Insert(nextpos_zero, de);
                    nextpos_zero++;
                }
                // Returns the number of elements inserted.
                return nextpos_zero - firstpos;
            }
            return 0;
        }

        /// <summary>
        /// 大修正出问题是进一步的误差修正
        /// </summary>
        /// <returns></returns>
        public bool ImproveErrorCorrection(float testDeep,float modifyDeep)
        {
            //求出所有剖面的头部无效信号点数 尾部无效信息点数 
            int profilecount = ProfileDataLst.Count - 1;  //最后一个是圆通剖面

            // The counts are per profile: leading and trailing elements that are invalid or have
            // no samples. With five collections, profiles 0–3 are checked and the last one is left
            // out.
            int[] iprefixNumLst = new int[profilecount];
            int[] iSuffixNumLst = new int[profilecount];

            for (int i = 0; i < profilecount; i++)
            {
                iprefixNumLst[i] = 0;
                iSuffixNumLst[i] = 0;
                
                if (ProfileDataLst[i] != null)
                {
                    List<DataElement> lstEle = ProfileDataLst[i].DataElementLst;
                    if (lstEle !=null && lstEle.Count != 0)
                    {
                        // A list with no valid element counts every element in both its prefix and
                        // its suffix.
                        for (int j = 0; j < lstEle.Count; j++)
                        {
                            if (!lstEle[j].IsVaild || lstEle[j].pDatas == null)
                            {
                                iprefixNumLst[i]++;
                            }
                            else if (lstEle[j].IsVaild || lstEle[j].pDatas != null)
                            {
                                break;
                            }
                        }
                        for (int j = lstEle.Count - 1; j >= 0 ; j--)
                        {
                            if (!lstEle[j].IsVaild || lstEle[j].pDatas == null)
                            {
                                iSuffixNumLst[i]++;
                            }
                            else if (lstEle[j].IsVaild || lstEle[j].pDatas != null)
                            {
                                break;
                            }

                        }
                    }
                }
            }
            //如果再大修正中修改了，剖面对应符合条件则不继续进一步修正了。

            for (int i = 0; i < profilecount; i++)
            {
                if (ProfileDataLst[i] != null)
                {
                    // Returns true only when every profile has the same leading and trailing
                    // counts; prefixes 2, 2, 2, 3 give false.
                    for(int j=i;j<profilecount;j++)
                    {
                        if ((iprefixNumLst[i] != iprefixNumLst[j] || iSuffixNumLst[i] != iSuffixNumLst[j]))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        #region 采用两个对面的通道，对剖面数据进行重构
        /// <summary>
        /// 2,3通道剖面数据重构
        /// </summary>
        public void MergeReferenceProfile()
        {
            if (ProfileDataLst.Count < 4)
            {
                return;
            }
            // The smallest list length across profiles 0–3 keeps every index j valid in all four;
            // any empty profile ends the merge without changes.
            int minElementCount = Int32.MaxValue; //选择四个通道中的数目最小的
            for (int i = 0; i < 4; i++)
            {
                if (minElementCount > ProfileDataLst[i].DataElementLst.Count)
                {
                    minElementCount = ProfileDataLst[i].DataElementLst.Count;
                }             
            }
            if (minElementCount == 0)
            {
                return;
            }

            int mindatalen = 1024;
            int middleValue = 0;
            // Pairs profile 0 with 2 and 1 with 3 as opposite channels.
            for (int i = 0; i < 2; i++)
            {
                List<DataElement> DataEles1 = ProfileDataLst[i].DataElementLst;
                List<DataElement> DataEles2 = ProfileDataLst[i + 2].DataElementLst;
                // The shorter sample length of the pair is used so both arrays can be indexed.
                mindatalen = (ProfileDataLst[i].SampleLen < ProfileDataLst[i + 2].SampleLen) ? ProfileDataLst[i].SampleLen : ProfileDataLst[i + 2].SampleLen;
                for (int j = 0; j < minElementCount; j++)
                {
                    if (DataEles1[j].pDatas != null && DataEles1[j].IsVaild &&
                        DataEles2[j].pDatas != null && DataEles2[j].IsVaild)
                    {
                        for (int k = 0; k < mindatalen; k++)
                        {
                            short absVal1 = Math.Abs(DataEles1[j].pDatas[k]);
                            short absVal2 = Math.Abs(DataEles2[j].pDatas[k]);
                            // The sample with the larger magnitude wins and keeps its sign, and
                            // both channels take it: -300 and 200 both become -300.
                            middleValue = absVal1 > absVal2 ? DataEles1[j].pDatas[k] : DataEles2[j].pDatas[k];

                            DataEles1[j].pDatas[k] = (short)middleValue;
                            DataEles2[j].pDatas[k] = (short)middleValue;
                        }
                    }
                }
            }
            return;
        }
        #endregion

        #region 指南针校正
        /// <summary>
        /// 根据指南针的值校正
        /// </summary>
        public bool ModifyByCompass(ref float baseArgSP, bool isHaveArgSP = false, bool bFromTop = true)
        {
            // All four directional profiles are needed for the blend.
            if (_profileDatalst == null || _profileDatalst.Count < 4)
            {
                return false;
            }
            List<DataElement> DataEles1 = _profileDatalst[0].DataElementLst;

            if (DataEles1 == null || DataEles1.Count <= 1)
            {
                return false;
            }
            int mindatalen = 1024;
            int nElementCount = DataEles1.Count;
            // baseArgSP works both ways: when isHaveArgSP is false the reference is taken from the
            // first (or, with bFromTop false, the last) valid element of profile 0 and written
            // back, so later calls can pass it in and reuse the same reference.
            float baseArg = baseArgSP; //以第一个点为基础角
            if (!isHaveArgSP)
            {
                baseArg = CalcBaseArg(DataEles1, bFromTop);
                baseArgSP = baseArg;  //记录下参考点
            }
            //以第一个点的偏量为基础角
            float fdiffArg = baseArg;
            float fOffAlpha = 0.0f;
            float fOffRate = 0.0f;
            // Copy length comes from the machine parameters, not from each profile's SampleLen, so
            // every sample array must be at least this long.
            mindatalen = App.myAppFile.Machinepara.SampleLen;
            // Scratch copies hold the original readings, so each profile is blended from unchanged
            // data rather than from profiles already rewritten at this depth. Slot order is
            // profile 0, 2, 1, 3, which the comments below call north, east, south and west.
            short[][] pArrData = new short[4][];
            pArrData[0] = new short[mindatalen];
            pArrData[1] = new short[mindatalen]; ;
            pArrData[2] = new short[mindatalen]; ;
            pArrData[3] = new short[mindatalen];
            // The element at the reference end is skipped: index 0 when working from the top, the
            // last index otherwise.
            int inDataBeg = bFromTop ? 1 : 0;
            int endnum = bFromTop ? nElementCount : (nElementCount - 1);
            float temp = 0.0f;
            for (int j = inDataBeg; j < endnum; j++)
            {
                fdiffArg = DataEles1[j].Azimuth;
                temp = fdiffArg;
                // A heading below the base is wrapped by 360 so the offset stays non-negative:
                // base 350 and heading 20 give 380 - 350 = 30.
                if (temp < (baseArg - 1e-6))
                {
                    temp = temp + 360.0f;
                }
                fOffAlpha = temp - baseArg;

                // A depth is blended only when all four profiles have valid samples there.
                if (GetSampleData(0, j, mindatalen, pArrData[0]) &&
                    GetSampleData(2, j, mindatalen, pArrData[1]) &&
                    GetSampleData(1, j, mindatalen, pArrData[2]) &&
                    GetSampleData(3, j, mindatalen, pArrData[3]))
                {

                    // The quadrant of the offset picks which two neighbouring copies are blended,
                    // and fOffRate is the fraction within that quadrant. Offset 30 gives a rate of
                    // 1/3, so profile 0 becomes 2/3 of its own copy plus 1/3 of the west copy.
                    if (fOffAlpha > 0 && fOffAlpha <= 90)
                    {
                        fOffRate = fOffAlpha / 90.0f;
                        //从北面1，对应从东面2，对应从南面3，对应从西面4
                        CalcData(ProfileDataLst[0].DataElementLst[j].pDatas, pArrData[0], pArrData[3], fOffRate, mindatalen); //1和4线性拟合
                        CalcData(ProfileDataLst[2].DataElementLst[j].pDatas, pArrData[1], pArrData[0], fOffRate, mindatalen); //2和1线性拟合
                        CalcData(ProfileDataLst[1].DataElementLst[j].pDatas, pArrData[2], pArrData[1], fOffRate, mindatalen); //3和2线性拟合
                        CalcData(ProfileDataLst[3].DataElementLst[j].pDatas, pArrData[3], pArrData[2], fOffRate, mindatalen); //4和3线性拟合
                    }
                    else if (fOffAlpha > 90 && fOffAlpha <= 180)
                    {
                        fOffRate = (fOffAlpha - 90) / 90.0f;
                        //从北面1，对应从东面2，对应从南面3，对应从西面4
                        CalcData(ProfileDataLst[0].DataElementLst[j].pDatas, pArrData[3], pArrData[2], fOffRate, mindatalen);
                        CalcData(ProfileDataLst[2].DataElementLst[j].pDatas, pArrData[0], pArrData[3], fOffRate, mindatalen);
                        CalcData(ProfileDataLst[1].DataElementLst[j].pDatas, pArrData[1], pArrData[0], fOffRate, mindatalen);
                        CalcData(ProfileDataLst[3].DataElementLst[j].pDatas, pArrData[2], pArrData[1], fOffRate, mindatalen);
                    }
                    else if (fOffAlpha > 180 && fOffAlpha <= 270)
                    {
                        fOffRate = (fOffAlpha - 180) / 90.0f;
                        //从北面1，对应从东面2，对应从南面3，对应从西面4
                        CalcData(ProfileDataLst[0].DataElementLst[j].pDatas, pArrData[2], pArrData[1], fOffRate, mindatalen);
                        CalcData(ProfileDataLst[2].DataElementLst[j].pDatas, pArrData[3], pArrData[2], fOffRate, mindatalen);
                        CalcData(ProfileDataLst[1].DataElementLst[j].pDatas, pArrData[0], pArrData[3], fOffRate, mindatalen);
                        CalcData(ProfileDataLst[3].DataElementLst[j].pDatas, pArrData[1], pArrData[0], fOffRate, mindatalen);
                    }
                    else  //(fOffAlpha >= 270 && fOffAlpha <= 360)
                    {
                        // An offset of exactly 0 lands in this branch; its rate is forced to 1, so
                        // each profile takes back its own copy and the depth is unchanged.
                        fOffRate = (fOffAlpha - 270) / 90.0f;
                        if (0.0f == fOffAlpha)
                        {
                            fOffRate = 1.0f;
                        }

                        //从北面1，对应从东面2，对应从南面3，对应从西面4
                        CalcData(ProfileDataLst[0].DataElementLst[j].pDatas, pArrData[1], pArrData[0], fOffRate, mindatalen);
                        CalcData(ProfileDataLst[2].DataElementLst[j].pDatas, pArrData[2], pArrData[1], fOffRate, mindatalen);
                        CalcData(ProfileDataLst[1].DataElementLst[j].pDatas, pArrData[3], pArrData[2], fOffRate, mindatalen);
                        CalcData(ProfileDataLst[3].DataElementLst[j].pDatas, pArrData[0], pArrData[3], fOffRate, mindatalen);
                    }
                }
                else
                {
                    // Depths where any profile lacks valid data keep their readings.
                    continue;
                }
            }
            pArrData[0] = null;
            pArrData[1] = null;
            pArrData[2] = null;
            pArrData[3] = null;
            pArrData = null;
            return true;
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="nProfileI">第n个通道</param>
        /// <param name="nDeepNum">第n个深度</param>
        /// <param name="nDataLen">数据长度</param>
        /// <param name="pDatas">数据</param>
        /// <returns></returns>
        private bool GetSampleData(int nProfileI, int nDeepNum, int nDataLen, short[] pDatas)
        {
            if (ProfileDataLst[nProfileI] == null ||
                ProfileDataLst[nProfileI].DataElementLst == null)
            {
                return false;
            }
            List<DataElement> DataEles1 = ProfileDataLst[nProfileI].DataElementLst;
            if (DataEles1.Count <= nDeepNum ||
                DataEles1[nDeepNum] == null ||
                DataEles1[nDeepNum].pDatas == null ||
                DataEles1[nDeepNum].IsVaild == false)
            {
                return false;
            }
            // BlockCopy counts bytes, so nDataLen shorts take nDataLen * 2 bytes; either array
            // being shorter than nDataLen throws ArgumentException.
            Buffer.BlockCopy(DataEles1[nDeepNum].pDatas, 0, pDatas, 0, nDataLen * 2);

            return true;
        }

        /// <summary>
        /// 计算数据
        /// </summary>
        /// <param name="pDatas">计算后的数据</param>
        /// <param name="pCH1Datas">通道1值</param>
        /// <param name="pCH2Datas">通道2值</param>
        /// <param name="fWeight">比重值</param>
        /// <param name="nLen">数据长度</param>
        private void CalcData(short[] pDatas, short[] pCH1Datas, short[] pCH2Datas, float fWeight, int nLen)
        {
            if (pDatas == null ||
                pCH1Datas == null ||
                pCH2Datas == null ||
                nLen <= 0)
            {
                return;
            }
            for (int i = 0; i < nLen; i++)
            {
                // Weighted blend, pCH2Datas * w + pCH1Datas * (1 - w): 100 and 200 with w 0.25
                // give 125. Convert.ToInt16 rounds to the nearest value with ties to even, and a
                // weight between 0 and 1 keeps the result inside the short range.
                pDatas[i] = Convert.ToInt16(pCH2Datas[i] * fWeight + pCH1Datas[i] * (1 - fWeight));
            }
        }

        //更新参考角公共接口
        /// <summary>
        /// 重新寻找基准角数据，需要遍历
        /// </summary>
        /// <param name="DataEles1">源数据</param>
        /// <returns></returns>
        private float CalcBaseArg(List<DataElement> DataEles1, bool bFromTop)
        {
            if (DataEles1 == null)
            {
                return 0.0f;
            }
            float baseArg = 0.0f;
            int datacount = DataEles1.Count;

            // Takes the heading of the first valid element from the chosen end; 0 is returned when
            // no element is valid.
            if (bFromTop)
            {
                for (int i = 0; i < datacount; i++)
                {
                    if (DataEles1[i].pDatas != null && DataEles1[i].IsVaild)
                    {
                        baseArg = DataEles1[i].Azimuth;
                        break;
                    }
                }
            }
            else
            {
                for (int i = datacount - 1; i >= 0; i--)
                {
                    if (DataEles1[i].pDatas != null && DataEles1[i].IsVaild)
                    {
                        baseArg = DataEles1[i].Azimuth;
                        break;
                    }
                }
            }

            return baseArg;
        }

        /// <summary>
        /// Sets every heading in every collection to 0; afterwards the base angle is also 0, so
        /// ModifyByCompass gets offset 0 and leaves every depth unchanged.
        /// </summary>
        private void NormalizedAzimuth()
        {
            if (_profileDatalst == null || _profileDatalst.Count == 0)
            {
                return;
            }
            for (int i = 0; i < _profileDatalst.Count; i++)
            {
                if (_profileDatalst[i] != null && _profileDatalst[i].DataElementLst != null)
                {
                    for (int j = 0; j < _profileDatalst[i].DataElementLst.Count; j++)
                    {
                        _profileDatalst[i].DataElementLst[j].Azimuth = 0.0f; ;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 屏蔽泥浆噪音噪声
        /// </summary>
        public void CutMudNoise()
        {
            if (_profileDatalst == null || _profileDatalst.Count == 0)
            {
                return;
            }
            // Only the four directional profiles are processed; the fifth collection is left as it
            // is.
            for (int i = 0; i < _profileDatalst.Count && i < 4; i++)
            {
                _profileDatalst[i].CutMudNoise();
            }
        }

        public void AutoJudgeByMaxValue(int _judgeVoiceT)
        {
            if (_profileDatalst == null || _profileDatalst.Count == 0)
            {
                return;
            }
            // The threshold is handed to each of the first four profiles, which do the judging
            // themselves.
            for (int i = 0; i < _profileDatalst.Count && i < 4; i++)
            {
                _profileDatalst[i].AutoJudgeByMaxValue(_judgeVoiceT);
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the index is out of range or the list was
        /// destroyed.
        /// </summary>
        public ProfileDataCollections this[int index]
        {
            get
            {
                if (_profileDatalst == null)
                {
                    return null;
                }
                if (index < 0 || index >= _profileDatalst.Count)
                {
                    return null;
                }
                return _profileDatalst[index];
            }
        }

        /// <summary>
        /// The constructor fills every slot, so this is index 0 unless the list was replaced
        /// through ProfileDataLst.
        /// </summary>
        public ProfileDataCollections FirstValidItem()
        {
            if (_profileDatalst == null)
            {
                return null;
            }
            for(int i=0;i<_profileDatalst.Count;i++)
            {
                if(_profileDatalst[i] != null)
                {
                    return _profileDatalst[i];
                }
            }
            return null;
        }
    }

}
