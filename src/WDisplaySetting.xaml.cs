/*
 * Edits the shared App.DisplaySetting in place and undoes those edits unless OK closed the window.
 * On Loaded, every setting is copied into private fields, and then the gray text boxes, gray staff,
 * gain sliders, single-wave mode radios, option boxes, wave-train mode and colour pickers are bound
 * straight to App.DisplaySetting, so changes take effect while the dialog is open. OnClosed writes
 * the copies back when _isPressedOk is false, then maps the amplitude gain to a print clarity index
 * from 0 to 8. The spectrum box snaps typed numbers to powers of two, and a multi-value converter
 * formats one double and splits text back into two.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;
using System.Windows.Shapes;

namespace GarroRa
{
    /// <summary>
    /// WDisplaySetting.xaml 的交互逻辑
    /// </summary>
    public partial class WDisplaySetting : Window
    {
        /// <summary>
        /// The fields down to _clrVoiceS hold the values App.DisplaySetting had when the window
        /// loaded; their initializers only matter until WDisplaySetting_Loaded overwrites them.
        /// </summary>
        private SingleWaveMode _singleWaveMode;

        private double _spectrumIndex = 1;

        private bool _isReserveWave;

        private bool _isSingleWave = true;

        private bool _isShowAmplitude;

        private bool _isShowVoice = true;

        private int _startGray = 1;

        private int _endGray = 255;

        private double _gainValue = 1;

        private double _gainArea = 1;

        private int _deepWaveMode;

        /// <summary>
        /// Only OK_Click sets this, so closing by Cancel, Escape or the title bar all count as
        /// cancelling.
        /// </summary>
        private bool _isPressedOk;

        private Color _clrVoiceT = Colors.Red;

        private Color _clrVoiceA = Colors.Blue;

        private Color _clrPSD = Colors.DeepSkyBlue;

        private Color _clrVoiceS = Colors.Red;



        List<string> waveModeLst = new List<string>();

        public WDisplaySetting()
        {
            InitializeComponent();

            // With IsSnapToTickEnabled in the markup, these ticks keep the amplitude slider on
            // whole numbers from 1 to 100.
            for (int i = 1; i <= 100; i++)
            {
                this.ValueSlider.Ticks.Add(i);
            }
            this.clrPsd.Text = CLanguageHelper.FromResourceDictionary("WDisplaySetting.Color.PSD");
            FillWaveModeComboBox();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // The flag must be set before Close, because Close raises Closed and OnClosed reads
            // it.
            this._isPressedOk = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SpectrumTxtChanged(object sender, TextChangedEventArgs e)
        {
            var txt = sender as TextBox;
            double v;
            if (txt == null || !double.TryParse(txt.Text, out v))
            {
                return;
            }
            // Rounds to the nearest power of two in the log scale and caps it at 32; for example,
            // 5 gives log2 2.32 + 0.5, so expon is 2 and the text becomes "4.0", while 48 gives
            // expon 6, which is 64, capped to "32.0".
            int expon = (int)(Math.Log(v, 2) + 0.5);
            v = Math.Pow(2, (expon * 1.0));
            if (v > 32)
            {
                v = 32;
            }
            // Rewriting the text here raises TextChanged again, and the rewritten value then
            // parses and rounds to itself.
            txt.Text = v.ToString("0.0");
        }



        private void WDisplaySetting_Loaded(object sender, RoutedEventArgs e)
        {
            // The snapshot has to be taken before the bindings below are created, because those
            // bindings write user edits straight into App.DisplaySetting.
            this._singleWaveMode = App.DisplaySetting.SingleWaveMode;
            this._spectrumIndex = App.DisplaySetting.SpectrumIndex;
            this._isReserveWave = App.DisplaySetting.IsReserveWave;
            this._isSingleWave = App.DisplaySetting.IsSingleWave;
            this._isShowVoice = App.DisplaySetting.IsShowVoice;
            this._isShowAmplitude = App.DisplaySetting.IsShowAmplitude;
            this._startGray = App.DisplaySetting.StartGray;
            this._endGray = App.DisplaySetting.EndGray;
            this._gainValue = App.DisplaySetting.GainValue;
            this._gainArea = App.DisplaySetting.GainArea;
            this._deepWaveMode = App.DisplaySetting.DeepWaveMode;
            this._clrVoiceT = App.DisplaySetting.ClrVoiceT;
            this._clrVoiceA = App.DisplaySetting.ClrVoiceA;
            this._clrPSD = App.DisplaySetting.ClrPSD;
            this._clrVoiceS = App.DisplaySetting.ClrVoiceS;

            // 设置显示设置初始值

            // 初始化waveform的灰度边界
            Binding bindTxtGrayS = new Binding("StartGray") { Source = App.DisplaySetting, Converter = new IntToTextConvert() };
            // TextBox.Text binds two-way by default, so a valid gray value typed here goes back to
            // StartGray, and the staff below follows the box text one way.
            bindTxtGrayS.ValidationRules.Add(new ColorValueRule());
            this.txtgrayS.SetBinding(TextBox.TextProperty, bindTxtGrayS);
            //创建绑定            
            Binding bindStartGray = new Binding("Text") { Source = this.txtgrayS, Mode = BindingMode.OneWay, Converter = new Text2Int32Convert() };
            //设置绑定数据源
            BindingOperations.SetBinding(this.grayStaff, GrayColorStaff.StartGrayProperty, bindStartGray);

            // The end gray uses the same pair of bindings as the start gray: the box is linked to
            // EndGray, and the staff's EndGrayProperty follows the box text.
            Binding bindTxtGrayEnd = new Binding("EndGray") { Source = App.DisplaySetting, Converter = new IntToTextConvert() };
            bindTxtGrayEnd.ValidationRules.Add(new ColorValueRule());
            this.txtgrayend.SetBinding(TextBox.TextProperty, bindTxtGrayEnd);
            //创建绑定            
            Binding bindEndGray= new Binding("Text") { Source = this.txtgrayend, Mode = BindingMode.OneWay, Converter = new Text2Int32Convert() };
            //设置绑定数据源
            BindingOperations.SetBinding(this.grayStaff, GrayColorStaff.EndGrayProperty, bindEndGray);


            // 初始化Amplitude Gain
            this.ValueSlider.Value = App.DisplaySetting.GainValue;
            //创建绑定            
            Binding bindSliderValue = new Binding("GainValue") { Source = App.DisplaySetting };
            //设置绑定数据源
            this.ValueSlider.SetBinding(Slider.ValueProperty, bindSliderValue);
             
            //设置Binding对象的值
            Binding bind = new Binding("Value") { Source = this.ValueSlider, Converter = new DoubleToTextInt32Convert()};
            //将Binding对象绑定到对象目标上
            this.txtValueGain.SetBinding(TextBox.TextProperty, bind);
            
            // 初始化 Area Gain             
            Binding bindSliderValue2 = new Binding("GainArea") { Source = App.DisplaySetting };
            //设置绑定数据源
            this.AreaSlider.SetBinding(Slider.ValueProperty, bindSliderValue2);

            // Both gain boxes are read-only in the markup and only mirror their slider values
            // through DoubleToTextInt32Convert.
            Binding bindAreaValue = new Binding("Value") { Source = this.AreaSlider, Converter = new DoubleToTextInt32Convert() };
            //将Binding对象绑定到对象目标上
            this.txtAreaGain.SetBinding(TextBox.TextProperty, bindAreaValue);

            // 单次波显示模式：radio1~radio3 对应 SingleWaveMode 0~2
            RadioButton[] radios = { this.radio1, this.radio2, this.radio3 };
            for (int i = 0; i < radios.Length; i++)
            {
                radios[i].SetBinding(RadioButton.IsCheckedProperty, new Binding("SingleWaveMode")
                { Source = App.DisplaySetting, Converter = new SingleWaveModeToBoolConverter(), ConverterParameter = i });
            }
            this.check1.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsReserveWave") { Source = App.DisplaySetting });
            this.check2.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsSingleWave") { Source = App.DisplaySetting });
            this.check3.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsShowVoice") { Source = App.DisplaySetting });
            this.check4.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsShowAmplitude") { Source = App.DisplaySetting });

            // 波列图模式：下拉项的序号即 DisplayType（1 曲线，2 灰度，3 多值化）
            this.cmbboxwaveMode.SetBinding(ComboBox.SelectedIndexProperty, new Binding("DeepWaveMode") { Source = App.DisplaySetting });

            this.clrPicker1.SetBinding(ColorPicker.SelectedColorProperty, new Binding("ClrVoiceT") { Source = App.DisplaySetting });
            this.clrPicker12.SetBinding(ColorPicker.SelectedColorProperty, new Binding("ClrVoiceA") { Source = App.DisplaySetting });
            this.clrPicker13.SetBinding(ColorPicker.SelectedColorProperty, new Binding("ClrVoiceS") { Source = App.DisplaySetting });
            this.clrPicker4.SetBinding(ColorPicker.SelectedColorProperty, new Binding("ClrPSD") { Source = App.DisplaySetting });
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // Every captured setting is restored one by one, which undoes any edit the bindings
            // already pushed into App.DisplaySetting.
            if (!this._isPressedOk)
            {
                // 没有按确定按钮　恢复以前的值
                App.DisplaySetting.SingleWaveMode = this._singleWaveMode;
                App.DisplaySetting.SpectrumIndex = this._spectrumIndex;
                App.DisplaySetting.IsReserveWave = this._isReserveWave;
                App.DisplaySetting.IsSingleWave = this._isSingleWave;
                App.DisplaySetting.IsShowVoice = this._isShowVoice;
                App.DisplaySetting.IsShowAmplitude = this._isShowAmplitude;
                App.DisplaySetting.StartGray = this._startGray;
                App.DisplaySetting.EndGray = this._endGray;
                App.DisplaySetting.GainValue = this._gainValue;
                App.DisplaySetting.GainArea = this._gainArea;
                App.DisplaySetting.DeepWaveMode = this._deepWaveMode;
                App.DisplaySetting.ClrVoiceT = this._clrVoiceT;
                App.DisplaySetting.ClrVoiceA = this._clrVoiceA;
                App.DisplaySetting.ClrPSD = this._clrPSD;
                App.DisplaySetting.ClrVoiceS = this._clrVoiceS;
            }

            // 记录打印清晰度
            int i = (int)Math.Round(App.DisplaySetting.GainValue) - 1;
            if (i < 0)
            {
                i = 0;
            }
            if (i > 8)
            {
                i = 8;
            }
            App.PrintContentInfo.GrayClarity = i;

            Close();
        }

        private void FillWaveModeComboBox()
        {
            string[] lst = new string[4]{
                "WDisplaySetting.WaterfallWaveMode.Line",
                "WDisplaySetting.WaterfallWaveMode.Curve",
                "WDisplaySetting.WaterfallWaveMode.Gray",
                "WDisplaySetting.WaterfallWaveMode.Color"
            };
            for (int ii = 0; ii < 4; ii++)
            {
                string tmp = CLanguageHelper.FromResourceDictionary(lst[ii]);
                // waveModeLst is never cleared, so each call appends four more entries; the
                // constructor is the only caller.
                waveModeLst.Add(tmp);
            }
            cmbboxwaveMode.ItemsSource = waveModeLst;

        }
    }



    /// <summary>
    /// Convert reads only values[0], which must be a boxed double, and formats it with one decimal,
    /// so 4 becomes "4.0". ConvertBack turns null or empty text into 1 and returns the same number
    /// for both bound sources.
    /// </summary>
    public class DoubleToTextMultiConvert : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((double)values[0]).ToString("0.0");            
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            string strvalue = (string)value;
            double v = 1;
            if (!string.IsNullOrEmpty(strvalue))
            {
                v = System.Convert.ToDouble(strvalue);
            }
            return new object[] { v, v };
        }
    }

    /// <summary>
    /// 单选按钮与 SingleWaveMode：ConverterParameter 为模式序号；取消选中的按钮不回写
    /// </summary>
    public class SingleWaveModeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (int)((SingleWaveMode)value) == (int)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(bool)value) return Binding.DoNothing;

            return (SingleWaveMode)(int)parameter;
        }
    }
}
