/*
 * These are three modal dialogs and a plain holder class that keeps four profile images together.
 * WindowSegmentSettings lists the segment lengths shorter than the pile and binds the chosen entry
 * to SegmentIndex, which the caller reads after the dialog closes. WindowThreshold sends threshold
 * values to subscribers through one static handler on Enter, on slider changes and on close.
 * winInterception binds two depth text boxes to a CInterceptionRange through CDepthValidationRule
 * instances, and it accepts OK only when both depths are valid and not equal.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using GarroRa;
using System.Windows.Data;
using System.Globalization;

namespace GarroRa
{
    /// <summary>
    /// 层析图组。
    /// 包括一个单波阵列res图，一个WAVE HAMMER深度法图，两个动弹模量列图。
    /// </summary>
    public class ProfilePicGroup
    {
        /// <summary>
        /// 获取上方动弹模量数值图。
        /// </summary>
        public SelreliaStaff upSelrelia { get; set; }

        /// <summary>
        /// 获取单波阵列图。
        /// </summary>
        public SingeWaveStaff singleStaff { get; set; }

        /// <summary>
        /// 获取WAVE HAMMER深度图。
        /// </summary>
        public DeepDisplayStaff deepStaff { get; set; }

        /// <summary>
        /// 获取下方动弹模量数值图。
        /// </summary>
        public SelreliaStaff downSelrelia { get; set; }
    }

    #region WindowSegmentSettings

    public partial class WindowSegmentSettings : Window
    {
        /// <summary>
        /// Backing dependency property for SegmentIndex; it defaults to 0, so the first combo box
        /// entry is selected when no array entry matches the current segment.
        /// </summary>
        public static readonly DependencyProperty SegmentIndexProperty =
            DependencyProperty.Register("SegmentIndex", typeof(int),
                typeof(WindowSegmentSettings), new UIPropertyMetadata(0));

        /// <summary>
        /// Holds the selected combo box index; the caller reads it after ShowDialog returns,
        /// because the SelectedIndex binding writes the user's choice back here.
        /// </summary>
        public int SegmentIndex
        {
            get { return (int)GetValue(SegmentIndexProperty); }
            set { SetValue(SegmentIndexProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowSegmentSettings"/> class.
        /// </summary>
        /// <param name="fPileLen">The f pile len.桩长,如果桩的长度小于该长度则不显示在窗口中</param>
        /// <param name="fCurMinDepth">The f cur min depth.桩的当前最小深度</param>
        /// <param name="fCurSegment">The f cur segment.当前分段长度</param>
        /// <param name="arrSegments">The arr segments.</param>
        /// <param name="nArrLength">Length of the n arr.分段长度数组的长度</param>
        public WindowSegmentSettings(float fPileLen, float fCurMinDepth, 
            float fCurSegment, float[] arrSegments, int nArrLength)
        {
            InitializeComponent();

            // Reads the first nArrLength entries of arrSegments, so the array must hold at least
            // that many values or indexing throws.
            for (int i = 0; i < nArrLength; i++)
            {
                // Only lengths strictly below the pile length become items; with a pile of 8 and
                // lengths 2, 4, 8, 10, only "2.00 m" and "4.00 m" are listed.
                if (arrSegments[i] < fPileLen)
                {
                    comboBoxSegment.Items.Add(string.Format("{0:F2} m", arrSegments[i]));
                    // The closeness test belongs to MyMath.Equal, not exact float equality, so a
                    // current segment stored with rounding noise is still matched.
                    if (MyMath.Equal(fCurSegment, arrSegments[i]))
                    {
                        this.SegmentIndex = i;
                    }
                }
            }

            // The binding is made after the items are filled, so the index set in the loop lands
            // on an existing item. SelectedIndex binds two-way by default, so later selections
            // flow back into SegmentIndex.
            Binding bindIndex = new Binding("SegmentIndex");
            bindIndex.Source = this;
            comboBoxSegment.SetBinding(ComboBox.SelectedIndexProperty, bindIndex);   
            string strPromptFomat = CLanguageHelper.FromResourceDictionary("WindowSegmentSettings.PromptFormat");     
            // The prompt format receives the pile length as argument 0 and the current minimum
            // depth as argument 1.
            labelPrompt.Content = string.Format(strPromptFomat, fPileLen, fCurMinDepth);
        }
        private void OnBtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, and ShowDialog returns
            // this value to the caller.
            this.DialogResult = true;
        }

        private void OnBtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
    #endregion

    #region  WindowThreshold
    /// <summary>
    /// 阀值对话框
    /// </summary>
    public partial class WindowThreshold : Window
    {
        /// <summary>
        /// This field is static, so every handler added through ThresholdChangedEvent is kept
        /// across all WindowThreshold instances and is called by any of them.
        /// </summary>
        private static ThresholdChangedHandler _thresholdChangedEvent = null;       //阀值改变事件函数

        /// <summary>
        /// Set only by the OK button; Window_Closed reads it to choose between keeping the current
        /// value and going back to the starting one.
        /// </summary>
        private bool _bPressedOK = false;                                   //用于区分哪一个按钮

        /// <summary>
        /// Starting threshold, kept so that closing without OK can return to it.
        /// </summary>
        private int _iThresholdIndexCopy = 10;

        /// <summary>
        /// Last value sent to subscribers. HandleThresholdChanged compares the text box against it
        /// so that an unchanged value raises no event.
        /// </summary>
        private int _iThresholdIndex = 10;

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowThreshold" /> class.
        /// </summary>
        public WindowThreshold()
        {
            this.InitializeComponent();
            txtThreshold.Text = _iThresholdIndex.ToString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowThreshold"/> class.
        /// </summary>
        /// <param name="_thresholdIndex">Index of the _threshold.当前的阀值</param>
        public WindowThreshold(int _thresholdIndex)
        {
            this.InitializeComponent();
            _iThresholdIndex = _thresholdIndex;
            _iThresholdIndexCopy = _iThresholdIndex;
            txtThreshold.Text = _iThresholdIndex.ToString();
        }

        #region 处理文本框的键盘输入响应
        /// <summary>
        /// 判断阀值改变的范围，仅响应0~100的数值，其它输入忽略。
        /// Called when Text field user input.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        private void OnThreshold_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter applies the typed value at once and is marked handled, so the key goes no
            // further.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                HandleThresholdChanged ();

                e.Handled = true;
                return;
            }

            int enumIndex = (int)e.Key;

            // Shift with minus or period is swallowed here, before the general digit check below.
            if ((e.KeyboardDevice.Modifiers & System.Windows.Input.ModifierKeys.Shift) == System.Windows.Input.ModifierKeys.Shift)
            {
                if ((e.Key == System.Windows.Input.Key.OemMinus)
                    || (e.Key == System.Windows.Input.Key.OemPeriod))
                {
                    e.Handled = true;
                    return;
                }
            }

            // Only the top-row digit keys and the numeric keypad digits get through; every other
            // key is marked handled and never reaches the text box.
            if (!((enumIndex >= (int)System.Windows.Input.Key.NumPad0 && enumIndex <= (int)System.Windows.Input.Key.NumPad9)
                || (enumIndex >= (int)System.Windows.Input.Key.D0 && enumIndex <= (int)System.Windows.Input.Key.D9)))
            {
                e.Handled = true;
                return;
            }

            e.Handled = false;
        }
        #endregion

        private void OnBtnOK_Click(object sender, RoutedEventArgs e)
        {
            _bPressedOK = true;
            this.DialogResult = true;
        }

        private void OnBtnCancel_Click(object sender, RoutedEventArgs e)
        {
            _bPressedOK = false;
            this.DialogResult = false;
        }

        #region ThresholdChangedEvent event

        /// <summary>
        /// Occurs when [threshold changed event].阀值改变事件
        /// </summary>
        public event ThresholdChangedHandler ThresholdChangedEvent
        {
            add
            {
                // Each handler is wrapped in a new ThresholdChangedHandler before it is combined
                // into the static delegate.
                _thresholdChangedEvent += new ThresholdChangedHandler(value);
            }
            remove
            {
                _thresholdChangedEvent -= new ThresholdChangedHandler(value);
            }
        }
        #endregion

        /// <summary>
        /// Handles change events when changed event.
        /// </summary>
        private  void HandleThresholdChanged()
        {
            // The text is parsed as a double and truncated to int, so "37.9" gives 37. Text that
            // does not parse is ignored, and nothing is raised.
            double result;
            if (double.TryParse(this.txtThreshold.Text, out result))
            {
                // Subscribers are called before the stored value is updated. For example, with 10
                // stored and "25" typed, the handler receives 25 and then 25 is stored; a second
                // Enter on "25" raises nothing.
                if (_iThresholdIndex != (int)result)
                {
                    if (_thresholdChangedEvent != null)
                    {
                        _thresholdChangedEvent((int)result);
                    }
                    _iThresholdIndex = (int)result;
                }
            }        
        }
 
        private void Window_Closed(object sender, EventArgs e)
        { 
            // When OK was not pressed, the text box goes back to the starting value before it is
            // read once more below.
            if (!_bPressedOK)
            {            
                txtThreshold.Text = _iThresholdIndexCopy.ToString();         
            }
            HandleThresholdChanged();
        }

        private void shiderThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider change also leads to a fresh read of txtThreshold.Text, not of the
            // slider's own value.
            HandleThresholdChanged();
        }
    }
    #endregion

    #region Interception
    /// <summary>
    /// 截取数据范围输入窗口
    /// </summary>
    public partial class winInterception : Window
    {
        /// <summary>
        /// Chooses the label texts only: HoleLine_Interception uses the top and bottom slider
        /// captions, and Show3D_Interception uses the start and end depth captions.
        /// </summary>
        public enum eInterceptionMode
        {
            HoleLine_Interception = 0,
            Show3D_Interception
        }

        /// <summary>
        /// View model bound to both text boxes; it is the window's DataContext and the source for
        /// GetInterceptionDepthRange.
        /// </summary>
        private CInterceptionRange _range;
        private CDepthValidationRule _topRule;
        private CDepthValidationRule _bottomRule;

        public winInterception(float fStartDepth, float fEndDepth, float fTotalDepth, 
            eInterceptionMode interceptionMode = eInterceptionMode.HoleLine_Interception)
        {
            InitializeComponent();

            SetLabelContent(interceptionMode);

            SetDepthRangeBinding(fStartDepth, fEndDepth, fTotalDepth);
        }
        /// <summary>
        /// 获取用户设置的最小深度及最大深度
        /// </summary>
        /// <param name="fMinDepth"></param>
        /// <param name="fMaxDepth"></param>
        public void GetInterceptionDepthRange(out float fMinDepth, out float fMaxDepth)
        {
            // Returns the values the bindings last wrote. Input that failed validation never
            // reaches _range, so these stay in the ranges set by the rules.
            fMinDepth = _range.TopDepth;
            fMaxDepth = _range.BottomDepth;
        }

        private void SetLabelContent(eInterceptionMode interceptionMode)
        {
            if (interceptionMode == eInterceptionMode.HoleLine_Interception)
            {
                labelStartDepth.Content = CLanguageHelper.FromResourceDictionary("winInterception.TopSliderValue");
                labelEndDepth.Content = CLanguageHelper.FromResourceDictionary("winInterception.BottomSliderValue");
            }
            else
            {
                labelStartDepth.Content = CLanguageHelper.FromResourceDictionary("winInterception.StartDepth");
                labelEndDepth.Content = CLanguageHelper.FromResourceDictionary("winInterception.EndDepth");
            }
        }

        private void SetDepthRangeBinding(float fStartDepth, float fEndDepth, float fTotalDepth)
        {
            // Limits are fixed here and not recomputed when the other box changes. With start 2,
            // end 10 and total 12, the top must lie strictly between 0 and 10, and the bottom
            // strictly between 2 and 12.
            _topRule = new CDepthValidationRule()
            {
                MinValue = 0f,
                MaxValue = fEndDepth
            };
            _bottomRule = new CDepthValidationRule()
            {
                MinValue = fStartDepth,
                MaxValue = fTotalDepth
            };
            // Both depths start at the values passed in, which the text boxes show when the dialog
            // opens.
            _range = new CInterceptionRange(fStartDepth, fEndDepth);
            this.DataContext = _range;

            Binding bindTop = new Binding("TopDepth");
            // The source is updated only when a box loses focus, and validation runs at that same
            // moment, not on each keystroke.
            bindTop.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            // Lets validation failures raise the Validation.Error routed event on the text box, in
            // addition to marking it invalid.
            bindTop.NotifyOnValidationError = true;
            bindTop.Converter = new FloatToTextConvert();
            bindTop.ValidationRules.Add(_topRule);
            txtTopDepth.SetBinding(TextBox.TextProperty, bindTop);

            Binding bindBottom = new Binding("BottomDepth");
            bindBottom.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            bindBottom.NotifyOnValidationError = true;
            bindBottom.Converter = new FloatToTextConvert();
            bindBottom.ValidationRules.Add(_bottomRule);
            txtBottomDepth.SetBinding(TextBox.TextProperty, bindBottom);
        }

        private void OnBtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OnBtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Stops here while ShareElement.IsValid reports the window as not valid, so the dialog
            // stays open.
            if (!ShareElement.IsValid(this))
            {
                return;
            }
            // A top equal to (as judged by MyMath.Equal) or below the bottom is refused with a
            // message, and the dialog stays open.
            if (_range.TopDepth > _range.BottomDepth || MyMath.Equal(_range.TopDepth, _range.BottomDepth))
            {
                ShareElement.ShowQuesitionMessage(CLanguageHelper.FromResourceDictionary("InterceptionMessage.DatasLost"));
                return;
            }
            this.DialogResult = true;
        }
    }

    /// <summary>
    /// The depth interception range view model is used to integrate interception values.
    /// </summary>
    public class CInterceptionRange : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private float _fTopDepth;
        private float _fBottomDepth;

        public CInterceptionRange()
        {
        }
        public CInterceptionRange(float _fTop, float _fBottom)
        {
            _fTopDepth = _fTop;
            _fBottomDepth = _fBottom;
        }

        public float TopDepth
        {
            get { return _fTopDepth; }
            set
            {
                // Exact float comparison: PropertyChanged is raised only when the stored value
                // actually changes, so writing back the same value makes no notification.
                if (_fTopDepth != value)
                {
                    _fTopDepth = value;
                    OnPropertyChanged("TopDepth");
                }
            }
        }
        public float BottomDepth
        {
            get { return _fBottomDepth; }
            set
            {
                if (_fBottomDepth != value)
                {
                    _fBottomDepth = value;
                    OnPropertyChanged("BottomDepth");
                }
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// A validation rule for checking the value of depth interception range.
    /// </summary>
    public class CDepthValidationRule : ValidationRule
    {
        private float _fMinValue;
        private float _fMaxValue;
        public float MinValue
        {
            get { return _fMinValue; }
            set { _fMinValue = value; }
        }
        public float MaxValue
        {
            get { return _fMaxValue; }
            set { _fMaxValue = value; }
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            float fDepth;
            // value.ToString() is parsed with the current culture. Both bounds are exclusive, so
            // with MinValue 0 and MaxValue 10, the inputs "0" and "10" fail, while "0.5" and
            // "9.99" pass.
            if (float.TryParse(value.ToString(), out fDepth)
                && fDepth > this.MinValue
                && fDepth < this.MaxValue)
            {
                return ValidationResult.ValidResult;
            }
            // On failure the message format receives MinValue as argument 0 and MaxValue as
            // argument 1.
            string strValidationRuleFormat = CLanguageHelper.FromResourceDictionary("DepthValidationRuleMessage.Range");

            string strErrorMsg = string.Format(strValidationRuleFormat, this.MinValue, this.MaxValue);
            return new ValidationResult(false, strErrorMsg);
        }
    }
    #endregion
}
