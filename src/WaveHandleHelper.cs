/*
 * Holds the parameters used when processing and displaying a waveform, as one mutable settings
 * object whose fields start with fixed defaults. It implements INotifyPropertyChanged, but only
 * nine properties raise PropertyChanged: IsSmooth, IsCutData, IsGuanXieOKEnable, IsTJoinA,
 * IsShowCant, DisplayRulerScale, IsShowEccentrity, IsShowDimeter and IsFitingHoleLine. Every other
 * property is a plain field wrapper, so a bound view does not refresh when it changes. No setter
 * checks ranges or relations between values.
 */
using System.ComponentModel;

namespace GarroRa
{
    /// <summary>
    /// 波形处理时常用到的参数
    /// </summary>
    public class WaveHandleHelper : INotifyPropertyChanged
    {
        public bool IsSmooth
        {
            get { return _isSmooth; }
            set
            {
                // The equality guard means assigning the current value raises no event, so
                // listeners only refresh on a real change.
                if (_isSmooth != value)
                {
                    _isSmooth = value;
                    // The string must match the property name exactly, because listeners filter by
                    // name; a mismatch would leave bindings stale with no error.
                    OnPropertyChanged("IsSmooth");
                }
            }
        } 
        /// <summary>
        /// Smoothing is on by default, unlike most flags here, which start false.
        /// </summary>
        private bool _isSmooth=true;

        /// <summary>
        /// 是否截取数据(全局)
        /// </summary>
        public bool IsCutData
        {
            get { return _isCutData; }
            set
            {
                if (_isCutData != value)
                {
                    _isCutData = value;
                    OnPropertyChanged("IsCutData");
                }
            }
        }
        /// <summary>
        /// Defaults to false, so data is not cut until a caller opts in.
        /// </summary>
        private bool _isCutData;

        /// <summary>
        /// 截取起始
        /// </summary>
        public int CutDataBegin
        {
            get { return _cutdataBegin; }
            // Stored without notification or checks, so nothing enforces CutDataBegin <=
            // CutDataEnd; callers must keep the pair consistent.
            set { _cutdataBegin = value; }
        }
        private int _cutdataBegin;

        /// <summary>
        /// 截取结束
        /// </summary>
        public int CutDataEnd
        {
            get { return _cutdataEnd; }
            set { _cutdataEnd = value; }
        }
        private int _cutdataEnd;

        /// <summary>
        /// 是否高截取
        /// </summary>
        public bool IsHighFilter
        {
            get { return _isHigh; }
            set { _isHigh = value; }
        }
        private bool _isHigh;

        /// <summary>
        /// 高截取是深度(百分比)
        /// </summary>
        public int HighFilter
        {
            get { return _highFilter; }
            set { _highFilter = value; }
        }
        /// <summary>
        /// Defaults to 20, read as a percentage per its summary; values outside 0 to 100 are stored
        /// unchanged.
        /// </summary>
        private int _highFilter = 20;

        /// <summary>
        /// 是否低截取
        /// </summary>
        public bool IsLowFilter
        {
            get { return _isLow; }
            set { _isLow = value; }
        }
        private bool _isLow;

        /// <summary>
        /// 低截取深度(百分比)
        /// </summary>
        public int LowFilter
        {
            get { return _lowFilter; }
            set { _lowFilter = value; }
        }
        /// <summary>
        /// Defaults to 60, so with the defaults the low cut depth is above the high cut depth of
        /// 20.
        /// </summary>
        private int _lowFilter = 60;


        /// <summary>
        /// 是否启用放大
        /// </summary>
        public bool IsEnableManigy
        {
            get { return _isenableMagnify; }
            set { _isenableMagnify = value; }
        }
        private bool _isenableMagnify;

        /// <summary>
        /// 是否启用降噪
        /// </summary>
        public bool IsNoiseSuppression
        {
            get { return _isNoiseSuppression; }
            set { _isNoiseSuppression = value; }
        }
        private bool _isNoiseSuppression;

        /// <summary>
        /// 测量范围
        /// </summary>
        private int _curdeepUnitCount = 8;

        /// <summary>
        /// 当前数据的测量刻度数目
        /// </summary>
        public int CurDeepUnitCount
        {
            get { return _curdeepUnitCount; }
            set { _curdeepUnitCount = value; }
        }


        /// <summary>
        /// 是否启用是否剔除异常值
        /// </summary>
        public bool IsShowOutlier
        {
            get { return _isShowOutlier; }
            set { _isShowOutlier = value; }
        }
        private bool _isShowOutlier;


        /// <summary>
        /// 是否启用贯斜
        /// </summary>
        public bool IsGuanXieOKEnable
        {
            get { return _isGuanXieOkEnable; }
            // Notifies like IsSmooth, so a view bound to this flag updates immediately.
            set
            {
                if (_isGuanXieOkEnable != value)
                {
                    _isGuanXieOkEnable = value;
                    OnPropertyChanged("IsGuanXieOKEnable");
                }
            }
        }
        private bool _isGuanXieOkEnable;

        /// <summary>
        /// 是否启用T向==》A扫的距离判断
        /// </summary>
        public bool IsTJoinA
        {
            get { return _isTJoinA; }
            set 
            {
                if (_isTJoinA != value)
                {
                    _isTJoinA = value;
                    OnPropertyChanged("IsTJoinA");
                }
            }
        }
        /// <summary>
        /// Defaults to true, so the T-to-A distance check is active for a new instance.
        /// </summary>
        private bool _isTJoinA = true;

        /// <summary>
        /// 修正时间
        /// </summary>
        public float AmendTime
        {
            get { return _amendTime; }
            set { _amendTime = value; }
        }
        private float _amendTime;

        /// <summary>
        /// 中心频
        /// </summary>
        public int FreExpect
        {
            get { return _freExpect; }
            set { _freExpect = value; }
        }
        /// <summary>
        /// Defaults to 45 and AdjustSpeed to 200; both change without notification.
        /// </summary>
        private int _freExpect=45;

        /// <summary>
        /// 声压
        /// </summary>
        public float AdjustSpeed
        {
            get { return _adjustSpeed; }
            set { _adjustSpeed = value; }
        }
        private float _adjustSpeed=200;



        /// <summary>
        /// 是否是显示余高
        /// </summary>
        public bool IsShowCant
        {
            get { return _isShowCant; }
            set
            {
                if (_isShowCant != value)
                {
                    _isShowCant = value;
                    OnPropertyChanged("IsShowCant");
                }
            }
        }
        private bool _isShowCant=true;

        /// <summary>
        /// 显示拐点刻度比例（0~10）
        /// </summary>
        public int DisplayRulerScale
        {
            get { return _displayrulerscale; }
            set
            {
                // The setter stores any int, so the 0~10 range in the summary must be kept by
                // callers; for example, 15 is kept as 15.
                if( _displayrulerscale !=value)
                {
                    _displayrulerscale = value;
                    OnPropertyChanged("DisplayRulerScale");
                }
            }
        }
        /// <summary>
        /// Defaults to 6, within the documented 0~10 range.
        /// </summary>
        private int _displayrulerscale = 6;

        /// <summary>
        /// 判废声压
        /// </summary>
        public int JudgeVoiceT
        {
            get { return _judgeVoiceT; }
            set { _judgeVoiceT = value; }
        }
        /// <summary>
        /// Defaults to 50 and has no change event.
        /// </summary>
        private int _judgeVoiceT = 50;

        /// <summary>
        /// 是否显示偏心率
        /// </summary>
        public bool IsShowEccentrity
        {
            get { return _bShowEccentrity; }
            set
            {
                if (_bShowEccentrity != value)
                {
                    _bShowEccentrity = value;
                    OnPropertyChanged("IsShowEccentrity");
                }
            }
        }
        private bool _bShowEccentrity;


        /// <summary>
        /// 是否显示当量伤损计
        /// </summary>
        public bool IsShowDimeter
        {
            get { return _bshowDimemer; }
            set
            {
                if (_bshowDimemer != value)
                {
                    _bshowDimemer = value;
                    OnPropertyChanged("IsShowDimeter");
                }
            }
        }
        private bool _bshowDimemer;

        /// <summary>
        /// 截取开始距离（数字）
        /// </summary>
        public int InterceptionHeadI { get; set; }
        /// <summary>
        /// 截取结束距离（数字）
        /// </summary>
        public int InterceptionTailI { get; set; }


        /// <summary>
        /// Raised only by the notifying setters, and always with this instance as sender.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            // With no subscribers the delegate is null, so the method does nothing.
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 是否拟合缺陷
        /// </summary>
        public bool IsFitingHoleLine
        {
            get { return _bIsFitHoleLine; }
            set
            {
                // Although declared after the event, this property notifies in the same way as the
                // others.
                if (_bIsFitHoleLine != value)
                {
                    _bIsFitHoleLine = value;
                    OnPropertyChanged("IsFitingHoleLine");
                }
            }
        }
        private bool _bIsFitHoleLine;
    }
}
