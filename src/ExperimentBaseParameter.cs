/*
 * Holds the base parameters of an experiment and converts them to and from a fixed binary record.
 * Initialized reads a 130-byte record, or a 200-byte record for file versions after
 * FILE_SOURCE_TWO, whose bytes 130 to 135 carry the direction and compass fields. GetBytes always
 * writes the 200-byte layout with the same offsets. OriginDeep and Distance raise PropertyChanged
 * when their value changes, and so does loading them from bytes; the other properties set their
 * fields without notification. CheckParaVaild checks Distance against the hole depth.
 */
using System;
using System.Text;
using System.ComponentModel;


namespace GarroRa
{
    public class ExperimentBaseParameter :INotifyPropertyChanged
    {
        /// <summary>
        /// Size of the base record, which ends with the 80-byte test-standard text at offset 50;
        /// the extended layout adds 70 bytes after it.
        /// </summary>
        const int _segmentlength = 130;
        float    _holedeep = 30.0f;//孔深
        int      _holediameter = 1300;
        float    _orgdeep = 40.0f;//起始位移
        float    _elevation = 40; //相对高程
        byte     _pipenum;
        float    _distance = 24.0f;//测管之间的距离
        int      _deviateangle;
        byte     _collectmode = 0;
        byte     _isfilter = 0;
        float    _recoupslop;
        byte     _isenhancewave = 0;
        byte     _adjustformat;
        float    _amplitudepara;
        float    _variance;
        float    _basicfrq;
        int      _beginpos;
        byte     _fwformat;
        string   _teststandard = "GB50007-2011";

        /// <summary>
        /// These fields exist only in the extended record and stay 0 when an older record is
        /// loaded.
        /// </summary>
        byte     _collectDirect = 0;     //采集测量方位 0: 向下 1：向上
        byte     _isAdjustCompass = 0;   //是否做了方位角调正
        float    _compassBaseAzimuth = 0; //方位角调正基础值

        public ExperimentBaseParameter()
        {
            
        }

        public void Initialized( byte[] bytes,int nFileVersion = 1)
        {
            // Example: a version above FILE_SOURCE_TWO needs 130 + 70 = 200 bytes, and any other
            // version needs 130.
            int length = _segmentlength;
            if (nFileVersion > (int)eFileVersion.FILE_SOURCE_TWO)
            {
                length += 70;//新版本参数长度为200
            }
            // A buffer that is too short is ignored without error, so every field keeps its
            // previous or default value.
            if (Buffer.ByteLength(bytes) < length) return;

            _holedeep       = BitConverter.ToSingle(bytes, 0);
            _holediameter   = BitConverter.ToInt32(bytes, 4);
            // OriginDeep and Distance are set through their properties so that bound views receive
            // PropertyChanged; the remaining fields are written directly and raise nothing.
            OriginDeep      = BitConverter.ToSingle(bytes, 8);
            _elevation      = BitConverter.ToSingle(bytes, 12);
            _pipenum        = bytes[16];
            // Values are packed with no padding, so this float starts at the odd offset 17, right
            // after the one-byte pipe count at 16.
            Distance        = BitConverter.ToSingle(bytes, 17);
            _deviateangle   = BitConverter.ToInt32(bytes, 21);
            _collectmode    = bytes[25];
            _isfilter       = bytes[26];
            _recoupslop     = BitConverter.ToSingle(bytes, 27);
            _isenhancewave  = bytes[31];
            _adjustformat   = bytes[32];
            _amplitudepara  = BitConverter.ToSingle(bytes, 33);
            _variance       = BitConverter.ToSingle(bytes, 37);
            _basicfrq       = BitConverter.ToSingle(bytes, 41);
            _beginpos       = BitConverter.ToInt32(bytes, 45);
            _fwformat       = bytes[49];
            // Bytes 50 to 129 hold UTF-8 text; trailing NUL padding is trimmed, so the zero fill
            // written by GetBytes yields the bare string.
            _teststandard = System.Text.Encoding.UTF8.GetString(bytes, 50, 80).TrimEnd('\0');

            // Compass fields: byte 130 is direction, byte 131 is the adjust flag, and bytes 132 to
            // 135 are the base azimuth float.
            if (nFileVersion > (int)eFileVersion.FILE_SOURCE_TWO)//新版本新加的字段
            {
                _collectDirect = bytes[_segmentlength];//130个字节以后是新加的字段
                _isAdjustCompass = bytes[131];
                _compassBaseAzimuth = BitConverter.ToSingle(bytes, 132);
            }
            else
            { 
                // Older records reset the extended fields to 0 rather than keep values from an
                // earlier load.
                _collectDirect = 0;
                _isAdjustCompass = 0;
                _compassBaseAzimuth = 0;
            }
        }

        //写入参数到字节数组
        public int GetBytes(ref byte[] bytes)
        {
            // The buffer must hold the full 200-byte layout whatever file version is involved; a
            // shorter buffer writes nothing and returns 0.
            if (Buffer.ByteLength(bytes) < _segmentlength + 70) return 0;
            // Clearing first leaves unused bytes, including the padding after the test-standard
            // text, as zeros that Initialized trims off.
            Array.Clear(bytes, 0, _segmentlength + 70);
            MyBitConvert.SingleInBytes(_holedeep, bytes, 0);
            MyBitConvert.Int32InBytes(_holediameter, bytes, 4);
            MyBitConvert.SingleInBytes(_orgdeep, bytes, 8);
            MyBitConvert.SingleInBytes(_elevation, bytes, 12);
            bytes[16] = _pipenum;
            MyBitConvert.SingleInBytes(_distance, bytes, 17);
            MyBitConvert.Int32InBytes(_deviateangle, bytes, 21);
            bytes[25] = _collectmode;
            bytes[26] = _isfilter;
            MyBitConvert.SingleInBytes(_recoupslop, bytes, 27);
            bytes[31] = _isenhancewave;
            bytes[32] = _adjustformat;
            MyBitConvert.SingleInBytes(_amplitudepara, bytes, 33);
            MyBitConvert.SingleInBytes(_variance, bytes, 37);
            MyBitConvert.SingleInBytes(_basicfrq, bytes, 41);
            MyBitConvert.Int32InBytes(_beginpos, bytes, 45);
            bytes[49] = _fwformat;
            // A null test standard leaves bytes 50 to 129 zero, which Initialized reads back as an
            // empty string.
            if (_teststandard != null)
            {
                Encoding.UTF8.GetBytes(_teststandard, 0, _teststandard.Length, bytes, 50);
            }
            // The extended fields are always written, so every record produced here has the
            // new-version layout.
            bytes[_segmentlength] = _collectDirect;//130个字节以后是新加的字段
            bytes[131] = _isAdjustCompass;
            MyBitConvert.SingleInBytes(_compassBaseAzimuth, bytes, 132);

            // The length written, always 200 when the buffer is large enough.
            return 200;//返回参数的长度
        }


        public bool CheckParaVaild()
        {
            // Distance must lie between 0 and Holedeep times ConstFactor.Kilo, both ends included;
            // for example, a Holedeep of 30 allows Distance up to 30 times Kilo.
            if ((Distance < 0.0f) || (Distance > Holedeep * (int)ConstFactor.Kilo))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Setting the hole depth raises no PropertyChanged, unlike OriginDeep and Distance.
        /// </summary>
        public float Holedeep
        {
            get { return _holedeep; }
            set { if (_holedeep != value) _holedeep = value; }
        }

        //声幅测管直径  单位:mm
        public int HoleDiameter
        {
            get { return _holediameter; }
            set{_holediameter = value;}
        }

        /// <summary>
        /// Raises PropertyChanged only when the value changes, including when Initialized loads a
        /// different value.
        /// </summary>
        public float OriginDeep
        {
            get { return _orgdeep; }
            set{ 
                if(_orgdeep != value)
                {
                    _orgdeep = value;
                    OnPropertyChanged("OriginDeep");
                }
            }
        }
        public float Elevation
        {
            get { return _elevation; }
            set { _elevation = value; }
        }
        public byte PipeNum
        {
            get { return _pipenum; }
            set { _pipenum = value; }
        }
        /// <summary>
        /// Notifies only on a real change; CheckParaVaild bounds this value by Holedeep.
        /// </summary>
        public float Distance
        {
            get { return _distance; }
            set { if (_distance != value) 
                { 
                    _distance = value;
                    OnPropertyChanged("Distance");
                } 
            }
        }
        public int DeviateAngle
        {
            get { return _deviateangle; }
            set { _deviateangle = value; }
        }
        public byte CollectMode
        {
            get { return _collectmode; }
            set { _collectmode = value; }
        }
        public byte IsFilter
        {
            get { return _isfilter; }
            set { _isfilter = value; }
        }
        public float RecoupSlop
        {
            get { return _recoupslop; }
            set { _recoupslop = value; }
        }
        public byte EnhanceWave
        {
            get { return _isenhancewave; }
            set { _isenhancewave = value; }
        }
        public byte AdjustFormat
        {
            get { return _adjustformat; }
            set { _adjustformat = value; }
        }
        public float AmplitudePara
        {
            get { return _amplitudepara; }
            set { _amplitudepara = value; }
        }
        public float Variance
        {
            get { return _variance; }
            set { _variance = value; }
        }
        public float BasicFrequecy
        {
            get { return _basicfrq; }
            set { _basicfrq = value; }
        }
        public int BeginPos
        {
            get { return _beginpos; }
            set { _beginpos = value; }
        }
        public byte FirWaveFormat
        {
            get { return _fwformat; }
            set { _fwformat = value; }
        }

        public string TestStandard
        {
            get { return _teststandard; }
            set { _teststandard = value; }
        }
        public byte CollectDirect
        {
            get { return _collectDirect;}
            set { _collectDirect = value; }
        }

        //是否做了方位角调正
        public byte IsAdjustCompass
        {
            get { return _isAdjustCompass; }
            set { _isAdjustCompass = value; }
        }

        //方位角调正基础值
        public float CompassBaseAzimuth
        {
            get { return _compassBaseAzimuth; }
            set { _compassBaseAzimuth = value; }
        }
        #region Implementation of INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // The handler is read once into a local before the null check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
