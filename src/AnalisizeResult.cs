/*
 * Keeps the header fields of one hole test. Initialized decodes them from a byte record whose
 * required length depends on the file version. GetBytes encodes them back into a 483-byte segment
 * at the same offsets. Default fills empty text fields with the current date and time and standard
 * values, and it clears the mud-surface and site fields, so Initialized calls it before its
 * version-gated reads. Some properties raise PropertyChanged for bound views, while the rest only
 * set their field. The test shape and profile count share bytes 30-31 with the design-strength
 * text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Text;
using System.ComponentModel;

namespace GarroRa
{
    public class AnalisizeResult : INotifyPropertyChanged
    {
        /// <summary>
        /// Size in bytes of the segment GetBytes writes, and the minimum length Initialized needs
        /// for versions other than the first two. The fields end at offset 400 (396 + 4), so the
        /// last 83 bytes are always zero.
        /// </summary>
        private const int _segmentlength = 483;

		private float _holecresteleva;
		private float _holebottomeleva = 40.0F;
		private float _testlength = 40.0F;
		private string _castdate;
		private string _casttime;
        private string _designstrength = "C35";
        private string _integritylevel = "I";
        private string _entrustunit;
        private string _supervisionunit;
        private string _holeshape;
        private byte _printmode;
        private float _maxradius = 3200.0F;
        private float _minradius = 270.0F;
        private float _avgradius = 1000.0F;
        private float _eccentricity;//偏心距
        private float _sedimentthickness;//沉渣厚度
        private float _verticaldegree = 0.9F;//垂直度偏斜率
        private int _profilebyte = 46;
        private int _ntestshape;//孔形测试类型 0为CUBE分片类型  1为旧柱坐标类型 2为501柱坐标类型
        private float _fDepthAdjust;//测试深度调整深度

        private int _iChnnTotal;
        private float _fVStartDepth;//垂直孔径检测起始深度
        private float _fVEndDepth;//垂直孔径检测结束深度

        private float _fMudSurfaceToPortHole;//液面距传感器盲区高度 单位mm
        private string _strProjectSite = "";//工站编号

        /// <summary>
        /// Stored as one byte at offset 311: 1 for true, 0 for false.
        /// </summary>
        private bool _bIsVelocitySame = true;

        private float _fCriticalDepth;//临界深度
        private float _fAirVelociy;//空气声速
        private float _fMudVelociy;//泥浆声速
        private float _fSourceAirVelociy;//气测时的原始空气声速 20180622

        /// <summary>
        /// Sets the elevations, test length and profile size, then calls Default() with isInit
        /// true, which stamps the current date and time and the standard strength, level and shape.
        /// </summary>
        public AnalisizeResult()
        {
            _holecresteleva = 0.0F;
            _holebottomeleva = 40.0F;
            _testlength = 40.0F;
            _profilebyte = 46;
            Default();
        }

        /// <summary>
        /// _ifilever sets the required length: 275 bytes for FILE_SOURCE_ONE and FILE_ANALIZED_ONE,
        /// 483 otherwise. A shorter array returns at once and leaves every field unchanged. Text
        /// slots are UTF-8 and are trimmed of trailing zero padding, then of trailing spaces.
        /// </summary>
        public void Initialized(byte[] bytes, int _ifilever)
        {
            int _detaillength = 0;
            switch (_ifilever)
            {
                case (int)eFileVersion.FILE_SOURCE_ONE:
                case (int)eFileVersion.FILE_ANALIZED_ONE:
                    _detaillength = 275;
                    break;
                default:
                    _detaillength = _segmentlength;
                    break;
            }
            if (bytes.Length < _detaillength)
            {
                return;
            }

            char _split = ' ';
            // Offsets 0, 4 and 8 hold 4-byte floats. TestLength goes through its property so bound
            // views are notified, while the other fields here are set without events.
            _holecresteleva = BitConverter.ToSingle(bytes, 0);
            _holebottomeleva = BitConverter.ToSingle(bytes, 4);
            TestLength = BitConverter.ToSingle(bytes, 8);
            _castdate = Encoding.UTF8.GetString(bytes, 12, 10).TrimEnd('\0').TrimEnd(_split);
            _casttime = Encoding.UTF8.GetString(bytes, 22, 8).TrimEnd('\0').TrimEnd(_split);
            _designstrength = Encoding.UTF8.GetString(bytes, 30, 10).TrimEnd('\0').TrimEnd(_split);
            // Any 'C' in the decoded text selects test shape 0 and profile count 2; for example,
            // "C35" has 'C' at index 0. Otherwise the same bytes are taken as raw numbers: byte 30
            // is the test shape and byte 31 is the profile count.
            if (_designstrength.IndexOf('C') != -1)//旧版示波器服务端没有此项,设计孔强度字头为C的均为旧版公式 0
            {
                _ntestshape = 0;
                App.DisplaySetting.ShowProfileNumI = 2;//标准样式
            }
            else
            {
                nTestShape = bytes[30];
                App.DisplaySetting.ShowProfileNumI = bytes[31];
            }
            _integritylevel = Encoding.UTF8.GetString(bytes, 40, 10).TrimEnd('\0').TrimEnd(_split);
            _entrustunit = Encoding.UTF8.GetString(bytes, 50, 100).TrimEnd('\0').TrimEnd(_split);
            _supervisionunit = Encoding.UTF8.GetString(bytes, 150, 100).TrimEnd('\0').TrimEnd(_split);
            _holeshape = Encoding.UTF8.GetString(bytes, 250, 20).TrimEnd('\0').TrimEnd(_split);
            _printmode = bytes[270];
			// This call must come here, before the version-gated reads. With isInit false it only
			// fills an empty date, time, strength, level or shape. It always resets the
			// mud-surface height and project site, which the FILE_ANALIZED_FIVE block below
			// reloads.
			Default(false);

            // Versions above FILE_ANALIZED_ONE add radii, eccentricity, sediment, verticality,
            // profile size and velocities at offsets 271-311. For any other version these fields
            // keep the values the object already had.
            if ((int)eFileVersion.FILE_ANALIZED_ONE < _ifilever)
            {
                _maxradius = BitConverter.ToSingle(bytes, 271);
                _minradius = BitConverter.ToSingle(bytes, 275);
                _avgradius = BitConverter.ToSingle(bytes, 279);
                _eccentricity = BitConverter.ToSingle(bytes, 283);
                _sedimentthickness = BitConverter.ToSingle(bytes, 287);                
                _verticaldegree = BitConverter.ToSingle(bytes, 291);
				_profilebyte = BitConverter.ToInt32(bytes, 295);

                _fAirVelociy = BitConverter.ToSingle(bytes, 299); 
                _fMudVelociy = BitConverter.ToSingle(bytes, 303); 
                _fCriticalDepth = BitConverter.ToSingle(bytes, 307); 
                // Only the byte value 1 means true; any other value reads as false.
                _bIsVelocitySame = bytes[311] == 1 ? true : false; 
            }

            // Below FILE_ANALIZED_FIVE these two fields stay at the 0 and empty text that Default
            // just set.
            if ((int)eFileVersion.FILE_ANALIZED_FIVE <= _ifilever)
            {
                _fMudSurfaceToPortHole = BitConverter.ToSingle(bytes, 312);                
                _strProjectSite = Encoding.UTF8.GetString(bytes, 316, 80).TrimEnd('\0').TrimEnd(_split);
            }
            // Below FILE_ANALIZED_SIX this field keeps its previous value, because neither Default
            // nor this method resets it.
            if ((int)eFileVersion.FILE_ANALIZED_SIX <= _ifilever)
            {
                //气测的原始历史空气声速 20180622
                _fSourceAirVelociy = BitConverter.ToSingle(bytes, 396);                
            }            
            _fDepthAdjust = 0;
            //测试深度调整值每次都得重新计算
        }

        /// <summary>
        /// Calls Clear(false), which has no body, so no other field changes; then it stores the
        /// channel count that ChnnTotal exposes.
        /// </summary>
        public void IntializedProfileInfo(int chnnTotal)
        {
            Clear(false);
            _iChnnTotal = chnnTotal;
        }

        public void Clear(bool IsDestroy = false)
        {
            
        }

        /// <summary>
        /// Encodes every field at the offsets Initialized reads, whatever version the values came
        /// from. Returns 483, or returns 0 without writing when the array is shorter than 483. The
        /// array is passed by ref but is never replaced.
        /// </summary>
        public int GetBytes(ref byte[] bytes)
        {
            if (bytes.Length < _segmentlength)
            {
                return 0;
            }
            // Zeroing the segment first makes short strings end in zero padding, which Initialized
            // strips with TrimEnd('\0'). It also leaves bytes 400-482 zero.
            Array.Clear(bytes, 0, _segmentlength);
            MyBitConvert.SingleInBytes(_holecresteleva, bytes, 0);
            MyBitConvert.SingleInBytes(_holebottomeleva, bytes, 4);
            MyBitConvert.SingleInBytes(_testlength, bytes, 8);
            if (!string.IsNullOrEmpty(_castdate))
            {
                // This overload writes the whole string with no slot limit, so the date must fit
                // its 10 bytes. The default "yyyy-MM-dd" form is exactly 10 ASCII bytes, and
                // "HH:mm:ss" below is exactly 8.
                Encoding.UTF8.GetBytes(_castdate, 0, _castdate.Length, bytes, 12);
            }
            if (!string.IsNullOrEmpty(_casttime))
            {
                Encoding.UTF8.GetBytes(_casttime, 0, _casttime.Length, bytes, 22);
            }
            // The design-strength text is never written. Bytes 30 and 31 carry the test shape and
            // profile count instead, and Convert.ToByte throws OverflowException outside 0-255. On
            // reading back, Initialized decodes bytes 30-39 as text and uses these raw bytes only
            // when that text has no 'C'.
            bytes[30] = System.Convert.ToByte(_ntestshape);//旧版示波器服务端没有此项 0
            bytes[31] = System.Convert.ToByte(App.DisplaySetting.ShowProfileNumI);
            if (!string.IsNullOrEmpty(_integritylevel))
            {
                Encoding.UTF8.GetBytes(_integritylevel, 0, _integritylevel.Length, bytes, 40);
            }
            if (!string.IsNullOrEmpty(_entrustunit))
            {
                // StringInBytes is given the 100-byte slot length, unlike the plain
                // Encoding.GetBytes calls.
                MyBitConvert.StringInBytes(_entrustunit, Encoding.UTF8, bytes, 50, 100);
            }
            if (!string.IsNullOrEmpty(_supervisionunit))
            {
                MyBitConvert.StringInBytes(_supervisionunit, Encoding.UTF8, bytes, 150, 100);
            }
            if (!string.IsNullOrEmpty(_holeshape))
            {
                // The default "圆形" is 2 characters but 6 UTF-8 bytes, which fits the 20-byte slot.
                Encoding.UTF8.GetBytes(_holeshape, 0, _holeshape.Length, bytes, 250);
            }
            bytes[270] = _printmode;

            // These are written even when the record came from a version that lacked them. In that
            // case they hold the field defaults or earlier values.
            MyBitConvert.SingleInBytes(_maxradius, bytes, 271);
            MyBitConvert.SingleInBytes(_minradius, bytes, 275);
            MyBitConvert.SingleInBytes(_avgradius, bytes, 279);
            MyBitConvert.SingleInBytes(_eccentricity, bytes, 283);
            MyBitConvert.SingleInBytes(_sedimentthickness, bytes, 287);            
            MyBitConvert.SingleInBytes(_verticaldegree, bytes, 291);
            MyBitConvert.Int32InBytes(_profilebyte, bytes, 295);

            MyBitConvert.SingleInBytes(_fAirVelociy, bytes, 299); 
            MyBitConvert.SingleInBytes(_fMudVelociy, bytes, 303); 
            MyBitConvert.SingleInBytes(_fCriticalDepth, bytes, 307); 
            bytes[311] = (byte)(_bIsVelocitySame ? 1 : 0); 

            MyBitConvert.SingleInBytes(_fMudSurfaceToPortHole, bytes, 312); 
            if (!string.IsNullOrEmpty(_strProjectSite))
            {
                MyBitConvert.StringInBytes(_strProjectSite, Encoding.UTF8, bytes, 316, 80);
            }
            //气测的原始历史空气声速 20180622
            MyBitConvert.SingleInBytes(_fSourceAirVelociy, bytes, 396); 
            return _segmentlength;
        }

        /// <summary>
        /// With isInit true, sets date, time, strength, level and shape to now, "C35", "I" and
        /// "圆形". With false, it replaces only those that are null or empty. The date and time use
        /// the invariant culture, so separators do not follow the system locale. Mud-surface height
        /// and project site are reset in both cases.
        /// </summary>
        public void Default(bool isInit = true)//当前年月日，默认强度，一类桩
        {
            DateTime _datetime = DateTime.Now;
            if (isInit || string.IsNullOrEmpty(_castdate))
                _castdate = _datetime.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            if (isInit || string.IsNullOrEmpty(_casttime))
                _casttime = _datetime.ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            if (isInit || string.IsNullOrEmpty(_designstrength))
                _designstrength = "C35";
            if (isInit || string.IsNullOrEmpty(_integritylevel))
                _integritylevel = "I";
            if (isInit || string.IsNullOrEmpty(_holeshape))
                _holeshape = "圆形";

            _fMudSurfaceToPortHole = 0;
            _strProjectSite = "";
        }

        /// <summary>
        /// 砼顶标高
        /// </summary>
		public float HoleCrestEleva
		{
			get
			{
				return _holecresteleva;
			}
			set
			{
                // Raises the event only when the value differs. The float comparison is exact, so
                // setting NaN counts as a change every time.
                if (_holecresteleva != value)
                {
                    _holecresteleva = value;
                    OnPropertyChanged("HoleCrestEleva");
                }
			}
		}

        /// <summary>
        /// 砼底标高
        /// </summary>
        public float HoleBottomEleva
		{
			get
			{
				return _holebottomeleva;
			}
			set
			{
                if (_holebottomeleva != value)
                {
                    _holebottomeleva = value;
                    OnPropertyChanged("HoleBottomEleva");
                }
			}
		}

        public float TestLength
		{
			get
			{
				return _testlength;
			}
			set
			{
                if (_testlength != value)
                {
                    _testlength = value;
                    OnPropertyChanged("TestLength");
                }
			}
		}

		/// <summary>
		/// This setter and the plain ones after it, through ProfileByte, raise no PropertyChanged.
		/// </summary>
		public string CastDate
		{
			get
			{
				return _castdate;
			}
			set
			{
				_castdate = value;
			}
		}

		public string CastTime
		{
			get
			{
				return _casttime;
			}
			set
			{
				_casttime = value;
			}
		}

		public string DesignStrength
		{
			get
			{
				return _designstrength;
			}
			set
			{
				_designstrength = value;
			}
		}

        public string IntegrityLevel
		{
			get
			{
				return _integritylevel;
			}
			set
			{
				_integritylevel = value;
			}
		}

		public string EntrustUnit
		{
			get
			{
				return _entrustunit;
			}
			set
			{
				_entrustunit = value;
			}
		}

		public string SupervisionUnit
		{
			get
			{
				return _supervisionunit;
			}
			set
			{
				_supervisionunit = value;
			}
		}

        public string HoleShape
		{
			get
			{
				return _holeshape;
			}
			set
			{
				_holeshape = value;
			}
		}
        
		public byte PrintMode
		{
			get
			{
				return _printmode;
			}
			set
			{
				_printmode = value;
			}
		}

		public float MaxRadius
		{
			get
			{
				return _maxradius;
			}
			set
			{
				_maxradius = value;
			}
		}

		public float MinRadius
		{
			get
			{
				return _minradius;
			}
			set
			{
				_minradius = value;
			}
		}

		public float AvgRadius
		{
			get
			{
				return _avgradius;
			}
			set
			{
				_avgradius = value;
			}
		}

		public float Eccentricity
		{
			get
			{
				return _eccentricity;
			}
			set
			{
				_eccentricity = value;
			}
		}

		public float SedimentThickness
		{
			get
			{
				return _sedimentthickness;
			}
			set
			{
				_sedimentthickness = value;
			}
		}

		public float VerticalDegree
		{
			get
			{
				return _verticaldegree;
			}
			set
			{
				_verticaldegree = value;
			}
		}

		public int ProfileByte
		{
			get
			{
                return _profilebyte;
			}
			set
			{
				_profilebyte = value;
			}
		}

        /// <summary>
        /// Unlike the other notifying setters, this one raises nTestShape on every set, even when
        /// the value is unchanged.
        /// </summary>
        public int nTestShape
        {
            get
            {
                return _ntestshape;
            }
            set
            {
                _ntestshape = value;
                OnPropertyChanged("nTestShape");
            }
        }

        /// <summary>
        /// Initialized clears this to 0 on every load, and GetBytes does not store it.
        /// </summary>
        public float DepthAdjust
        {
            get
            {
                return _fDepthAdjust;
            }
            set
            {
                _fDepthAdjust = value;
            }
        }

        /// <summary>
        /// Set directly or through IntializedProfileInfo. Neither this value nor the vertical start
        /// and end depths below are part of the byte record.
        /// </summary>
        public int ChnnTotal
        {
            get
            {
                return _iChnnTotal;
            }
            set
            {
                _iChnnTotal = value;
            }
        }

        public float VStartDepth
        {
            get { return _fVStartDepth; }
            set
            {
                if (_fVStartDepth != value)
                {
                    _fVStartDepth = value;
                    OnPropertyChanged("VStartDepth");
                }
            }
        }

        public float VEndDepth
        {
            get { return _fVEndDepth; }
            set
            {
                if (_fVEndDepth != value)
                {
                    _fVEndDepth = value;
                    OnPropertyChanged("VEndDepth");
                }
            }
        }

        /// <summary>
        /// Loaded only from FILE_ANALIZED_FIVE records or later, reset by Default, and written at
        /// offset 312.
        /// </summary>
        public float MudSurfaceToPortHole
        {
            get { return _fMudSurfaceToPortHole; }
            set { _fMudSurfaceToPortHole = value; }
        }

        public string ProjectSite
        {
            get{return _strProjectSite;}
            set{_strProjectSite = value;}
        }

        public bool IsVelociySame
        {
            get { return _bIsVelocitySame; }
            set 
            {
                if (_bIsVelocitySame != value)
                {
                    _bIsVelocitySame = value;
                    OnPropertyChanged("IsVelociySame");
                }
            }
        }

        public float CriticalDepth
        {
            get { return _fCriticalDepth; }
            set {
                if (_fCriticalDepth != value)
                {
                    _fCriticalDepth = value;
                    OnPropertyChanged("CriticalDepth");
                }
            }
        }

        public float AirVelocity
        {
            get { return _fAirVelociy; }
            set { 
                if (_fAirVelociy != value)
                {
                    _fAirVelociy = value;
                    OnPropertyChanged("AirVelocity");
                }
            }
        }

        public float MudVelocity
        {
            get { return _fMudVelociy; }
            set {
                if (_fMudVelociy != value)
                {
                    _fMudVelociy = value;
                    OnPropertyChanged("MudVelocity");
                }
            }
        }

        /// <summary>
        /// Written at offset 396, the last field, and loaded only from FILE_ANALIZED_SIX records or
        /// later.
        /// </summary>
        public float SourceAirVelocity
        {
            get { return _fSourceAirVelociy; }
            set
            {
                if (_fSourceAirVelociy != value)
                {
                    _fSourceAirVelociy = value;
                    OnPropertyChanged("SourceAirVelocity");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the delegate to a local before the null check, so a subscriber removed on another
        /// thread between the check and the call cannot cause a NullReferenceException.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
