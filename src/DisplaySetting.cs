/*
 * Holds the display and visualization options bound to the WPF UI. It also defines a validation
 * rule for gray-level text and a converter between the language enum and radio-style booleans.
 * Every DisplaySetting setter compares the new value with the stored one and raises
 * PropertyChanged, with the property's name, only when they differ, so bindings refresh once per
 * real change. ColorValueRule accepts integer text from 0 to 255. LanguageToBoolenConverter
 * compares the language's integer value with the integer passed as ConverterParameter.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Xaml;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Data;

namespace GarroRa
{
    /// <summary>
    /// No property depends on another, and none checks ranges. The string passed to
    /// OnPropertyChanged must match the property name exactly, or bound controls will not refresh.
    /// </summary>
    public class DisplaySetting : INotifyPropertyChanged
    {
        #region common para
        /// <summary>
        /// Starts at the enum's zero value, since no initializer is given.
        /// </summary>
        private SingleWaveMode _singleWaveMode;
        private bool _isReserveWave = false;

        /// <summary>
        /// 可视化设置
        /// </summary>
        private bool _isShowVoice;
        /// <summary>
        /// 是否显示幅值
        /// </summary>
        private bool _isShowAmplitude = false;

        private bool _isOnlyShowOutlier = false;

        /// <summary>
        /// The partial-normalize and exponential-amplify settings start at false or 0 and accept
        /// any int.
        /// </summary>
        private bool _ispartnormalize = false;
        private int _normalizerelativePF;
        private int _partnormalizeST;
        private bool _isExpAmplify = false;
        private int _expamplifyRelativePF;
        private int _expamplifyST;
        private int _expamplifyvalue;
        public SingleWaveMode SingleWaveMode
        {
            get { return _singleWaveMode; }
            set
            {
                // The comparison keeps a binding that writes back an unchanged value from raising
                // another notification.
                if (_singleWaveMode != value)
                {
                    _singleWaveMode = value;
                    OnPropertyChanged("SingleWaveMode");
                }
            }
        }

        /// <summary>
        /// The spectrum index starts at 1.
        /// </summary>
        private double _spectrumIndex = 1;
        /// <summary>
        /// 可视化设置：频谱指数
        /// </summary>
        public double SpectrumIndex
        {
            get { return _spectrumIndex; }
            set
            {
                // This is an exact floating-point comparison, so any difference, however small,
                // counts as a change.
                if (_spectrumIndex != value)
                {
                    _spectrumIndex = value;
                    OnPropertyChanged("SpectrumIndex");
                }
            }
        }

        public bool IsReserveWave
        {
            get { return _isReserveWave; }
            set
            {
                if (_isReserveWave != value)
                {
                    _isReserveWave = value;
                    OnPropertyChanged("IsReserveWave");
                }
            }
        }
        /// <summary>
        /// 可视化设置：显示模式，true：单次显示默认使用背景色
        /// </summary>
        private bool _isSingleWave = true;
        /// <summary>
        /// Starts as true, per the field initializer above.
        /// </summary>
        public bool IsSingleWave
        {
            get { return _isSingleWave; }
            set
            {
                if (_isSingleWave != value)
                {
                    _isSingleWave = value;
                    OnPropertyChanged("IsSingleWave");
                }
            }
        }
        public bool IsShowVoice
        {
            get { return _isShowVoice; }
            set
            {
                if (_isShowVoice != value)
                {
                    _isShowVoice = value;
                    OnPropertyChanged("IsShowVoice");
                }
            }
        }
        public bool IsShowAmplitude
        {
            get { return _isShowAmplitude; }
            set
            {
                if (_isShowAmplitude != value)
                {
                    _isShowAmplitude = value;
                    OnPropertyChanged("IsShowAmplitude");
                }
            }
        }

        /// <summary>
        /// 可视化设置：单次显示时候衰减前灰度，剩余白噪声
        /// </summary>
        private int _startGray = 1;

        /// <summary>
        /// No range check is made; values outside 0 to 255 are stored as given.
        /// </summary>
        public int StartGray
        {
            get { return _startGray; }
            set
            {
                if (_startGray != value)
                {
                    _startGray = value;
                    OnPropertyChanged("StartGray");
                }
            }
        }

        /// <summary>
        /// 可视化设置：单次显示时候衰减后灰度，白噪声
        /// </summary>
        private int _endGray = 255;
        /// <summary>
        /// The defaults 1 and 255 span the gray range used elsewhere for bytes.
        /// </summary>
        public int EndGray
        {
            get { return _endGray; }
            set
            {
                if (_endGray != value)
                {
                    _endGray = value;
                    OnPropertyChanged("EndGray");
                }
            }
        }
        /// <summary>
        /// The gain starts at 2, and the gain area at 1.
        /// </summary>
        private double _gainValue = 2;
        public double GainValue
        {
            get { return _gainValue; }
            set
            {
                // Exact double comparison, as in SpectrumIndex.
                if (_gainValue != value)
                {
                    _gainValue = value;
                    OnPropertyChanged("GainValue");
                }
            }
        }

        private double _gainArea = 1;
        public double GainArea
        {
            get { return _gainArea; }
            set
            {
                if (_gainArea != value)
                {
                    _gainArea = value;
                    OnPropertyChanged("GainArea");
                }
            }
        }

        /// <summary>
        /// 可视化设置：自相关和预测的色彩
        /// </summary>
        private System.Windows.Media.Color _clrVoiceT = System.Windows.Media.Colors.Red;
        /// <summary>
        /// Color is a struct, so != compares channel values, not references.
        /// </summary>
        public System.Windows.Media.Color ClrVoiceT
        {
            get { return _clrVoiceT; }
            set
            {
                if (_clrVoiceT != value)
                {
                    _clrVoiceT = value;
                    OnPropertyChanged("ClrVoiceT");
                }
            }
        }
        private System.Windows.Media.Color _clrVoiceA = System.Windows.Media.Colors.Blue;
        public System.Windows.Media.Color ClrVoiceA
        {
            get { return _clrVoiceA; }
            set
            {
                if (_clrVoiceA != value)
                {
                    _clrVoiceA = value;
                    OnPropertyChanged("ClrVoiceA");
                }
            }
        }
        private System.Windows.Media.Color _clrPSD = System.Windows.Media.Colors.LightBlue;
        public System.Windows.Media.Color ClrPSD
        {
            get { return _clrPSD; }
            set
            {
                if (_clrPSD != value)
                {
                    _clrPSD = value;
                    OnPropertyChanged("ClrPSD");
                }
            }
        }

        /// <summary>
        /// 可视化设置：单次显示时候频谱色彩
        /// </summary>
        private System.Windows.Media.Color _clrVoiceS = System.Windows.Media.Colors.Red;
        /// <summary>
        /// Starts as red, the same default as ClrVoiceT; the two are stored separately.
        /// </summary>
        public System.Windows.Media.Color ClrVoiceS
        {
            get { return _clrVoiceS; }
            set
            {
                if (_clrVoiceS != value)
                {
                    _clrVoiceS = value;
                    OnPropertyChanged("ClrVoiceS");
                }
            }
        }

        /// <summary>
        /// 可视化设置：Deep波显示，1：自相关波，2：预测波，
        /// </summary>
        private int _deepWaveMode = 2;
        /// <summary>
        /// Stored as a plain int, so values other than the two listed are accepted as well.
        /// </summary>
        public int DeepWaveMode
        {
            get { return _deepWaveMode; }
            set
            {
                if (_deepWaveMode != value)
                {
                    _deepWaveMode = value;
                    OnPropertyChanged("DeepWaveMode");
                }
            }
        }

        /// <summary>
        /// Starts in WaveMode.
        /// </summary>
        private DeepWaveShowMode _deepShowMode = DeepWaveShowMode.WaveMode;
        public DeepWaveShowMode DeepShowMode
        {
            get { return _deepShowMode; }
            set
            {
                if (_deepShowMode != value)
                {
                    _deepShowMode = value;
                    OnPropertyChanged("DeepShowMode");
                }
            }
        }

        private double _gainsinglewave = 1;//增益系数=>3D Profile
        /// <summary>
        /// 1次或者单次显示时，增益系数
        /// </summary>
        public double GainSingleWave
        {
            get { return _gainsinglewave; }
            set
            {
                if (_gainsinglewave != value)
                {
                    _gainsinglewave = value;
                    OnPropertyChanged("GainSingleWave");
                }
            }
        }

        /// <summary>
        /// MaxRadiu and RealHoleRadiu both start at 3200 and are independent; setting one leaves
        /// the other unchanged.
        /// </summary>
        private int _maxRadiu = 3200;
        public int MaxRadiu
        {
            get { return _maxRadiu; }
            set
            {
                if (_maxRadiu != value)
                {
                    _maxRadiu = value;
                    OnPropertyChanged("MaxRadiu");
                }
            }
        }

        public bool IsOnlyShowOutlier
        {
            get { return _isOnlyShowOutlier; }
            set
            {
                if (_isOnlyShowOutlier != value)
                {
                    _isOnlyShowOutlier = value;
                    OnPropertyChanged("IsOnlyShowOutlier");
                }
            }
        }
        private float _realHoleRadius = 3200;
        /// <summary>
        /// The notification name is "RealHoleRadiu", matching the property name rather than the
        /// field _realHoleRadius.
        /// </summary>
        public float RealHoleRadiu
        {
            get { return _realHoleRadius; }
            set
            {
                if (_realHoleRadius != value)
                {
                    _realHoleRadius = value;
                    OnPropertyChanged("RealHoleRadiu");
                }
            }
        }

        public bool IsPartNormalize
        {
            get
            {
                return _ispartnormalize;
            }
            set
            {
                if (_ispartnormalize != value)
                {
                    _ispartnormalize = value;
                    OnPropertyChanged("IsPartNormalize");
                }
            }
        }

        /// <summary>
        /// The int settings in this group have no bounds or cross-checks against each other.
        /// </summary>
        public int NormalizeRelativePF
        {
            get
            {
                return _normalizerelativePF;
            }
            set
            {
                if (_normalizerelativePF != value)
                {
                    _normalizerelativePF = value;
                    OnPropertyChanged("NormalizeRelativePF");
                }
            }
        }

        public int PartNormalizeST
        {
            get
            {
                return _partnormalizeST;
            }
            set
            {
                if (_partnormalizeST != value)
                {
                    _partnormalizeST = value;
                    OnPropertyChanged("PartNormalizeST");
                }
            }
        }

        public bool IsExpAmplify
        {
            get
            {
                return _isExpAmplify;
            }
            set
            {
                if (_isExpAmplify != value)
                {
                    _isExpAmplify = value;
                    OnPropertyChanged("IsExpAmplify");
                }
            }
        }

        public int ExpamplifyRelativePF
        {
            get
            {
                return _expamplifyRelativePF;
            }
            set
            {
                if (_expamplifyRelativePF != value)
                {
                    _expamplifyRelativePF = value;
                    OnPropertyChanged("ExpamplifyRelativePF");
                }
            }
        }

        public int ExpamplifyST
        {
            get
            {
                return _expamplifyST;
            }
            set
            {
                if (_expamplifyST != value)
                {
                    _expamplifyST = value;
                    OnPropertyChanged("ExpamplifyST");
                }
            }
        }
        /// <summary>
        /// The property and its notification are both spelled "ExpamlifyValue", which is the name
        /// bindings must use.
        /// </summary>
        public int ExpamlifyValue
        {
            get
            {
                return _expamplifyvalue;
            }
            set
            {
                if (_expamplifyvalue != value)
                {
                    _expamplifyvalue = value;
                    OnPropertyChanged("ExpamlifyValue");
                }
            }
        }

        private int _showProfileNumI = 2;
        /// <summary>
        /// Starts at 2.
        /// </summary>
        public int ShowProfileNumI
        {
            get { return _showProfileNumI; }
            set
            {
                if (_showProfileNumI != value)
                {
                    _showProfileNumI = value;
                    OnPropertyChanged("ShowProfileNumI");
                }
            }
        }

        private ELanguage _language;
        /// <summary>
        /// Starts at the enum's zero value; LanguageToBoolenConverter maps it to and from
        /// radio-style booleans.
        /// </summary>
        public ELanguage Language
        {
            get { return _language; }
            set
            {
                if (_language != value)
                {
                    _language = value;
                    OnPropertyChanged("Language");
                }
            }
        }

        #endregion

        /// <summary>
        /// Raised synchronously on the thread that runs the setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Accepts only integer text from 0 to 255 and returns the same message for every rejection.
    /// </summary>
    public class ColorValueRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // value must be a string or null; any other type fails this cast.
            string str = (string)value;
            if (string.IsNullOrEmpty(str))
                return new ValidationResult(false, "Gray Color is Invalidate");

            int valuenumber;
            // Rejects text that is not a whole number, such as "12.5", or that is outside the int
            // range.
            if (!int.TryParse(str, out valuenumber))
                return new ValidationResult(false, "Gray Color is Invalidate");
            // Bounds are inclusive: "0" and "255" pass, "256" and "-1" fail.
            if (valuenumber < 0 || valuenumber > 255)
            {
                return new ValidationResult(false, "Gray Color is Invalidate");
            }
            else
                return new ValidationResult(true, null);
        }
    }

    /// <summary>
    /// Lets several boolean controls share one ELanguage property, each with its own integer
    /// ConverterParameter.
    /// </summary>
    public class LanguageToBoolenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // parameter must be the integer text of an ELanguage value, and Int32.Parse throws if
            // it is null or not a number. With parameter "1", the result is true only when the
            // language's value is 1.
            return (int)((ELanguage)value) == Int32.Parse(parameter as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only true yields a language; false returns null.
            if (!(bool)value) return null;

            return (ELanguage)Int32.Parse(parameter as string);
        }
    }
}
