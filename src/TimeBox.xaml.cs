/*
 * Lets the user edit a start and end index in two text boxes bound two-way to a CTimeRange, each
 * checked by its own CTimeRangeValidationRule on every keystroke. SetTimeRange loads the current
 * range, sets each rule's limits from the other index and records backup values. Pressing Return,
 * or closing after OK, raises ChangeTimeRangeEvent with the edited range when ShareElement.IsValid
 * passes. Closing any other way raises the event with the backed-up range, only if the edits
 * changed something.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Input;

namespace GarroRa
{
    /// <summary>
    /// TimeBox.xaml 的交互逻辑
    /// </summary>
    public partial class TimeBox : Window
    {
        CTimeRange _timeRange;
        CTimeRangeValidationRule _startIRule;
        CTimeRangeValidationRule _endIRule;
        /// <summary>
        /// Backup of the range given to SetTimeRange, reported by Window_Closed when the dialog
        /// closes without OK; defaults 0 and 2048 match CTimeRange's initial values.
        /// </summary>
        private int _startIBk;
        private int _endIBk = 2048;
        bool IsPressOK;//关闭窗口是不是按下了ok按钮
        public event ChangeTimeRangeHandler ChangeTimeRangeEvent;//change time range
        public TimeBox()
        {
            InitializeComponent();

            _timeRange = new CTimeRange();
            this.DataContext = _timeRange;
            _timeRange.PropertyChanged += (s, args) =>
            {
                _startIRule.MaxValue = _timeRange.EndI;
                _endIRule.MinValue = _timeRange.StartI;
            };

            // The initial limits come from the source's starting values and are replaced by
            // SetTimeRange and whenever either index changes. With
            // UpdateSourceTrigger.PropertyChanged the rule runs on every keystroke, and a failing
            // value is not written to StartI.
            _startIRule = new CTimeRangeValidationRule() { MinValue=0, MaxValue = _timeRange.EndI };
            Binding startbinding = new Binding("StartI");
            startbinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            startbinding.NotifyOnValidationError = true;
            startbinding.Converter = new IntToTextConvert();
            startbinding.ValidationRules.Add(_startIRule);
            txtStartTime.SetBinding(TextBox.TextProperty, startbinding);

            _endIRule = new CTimeRangeValidationRule() { MinValue = _timeRange.StartI, MaxValue = 2048 };
            Binding endbinding = new Binding("EndI");
            endbinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            endbinding.NotifyOnValidationError = true;
            endbinding.Converter = new IntToTextConvert();
            endbinding.ValidationRules.Add(_endIRule);
            txtEndTime.SetBinding(TextBox.TextProperty, endbinding);            
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (!ShareElement.IsValid(this))
                return;
            IsPressOK = true;
            this.Close();           
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            IsPressOK = false;
            this.Close();
        }

        /// <summary>
        /// Ignores the call when either index is negative or start exceeds end. Otherwise start
        /// must lie strictly between _min and _end, and end strictly between _start and _max; e.g.
        /// SetTimeRange(100, 500, 2048) accepts starts 1..499 and ends 101..2047.
        /// </summary>
        public void SetTimeRange(int _start, int _end, int _max, int _min = 0)
        {
            if (_start < 0 || _end < 0 || _start > _end)
                return;
            _timeRange.StartI = _start;
            _timeRange.EndI = _end;

            _startIRule.MinValue = _min;
            _startIRule.MaxValue = _end;

            _endIRule.MinValue = _start;
            _endIRule.MaxValue = _max;

            _startIBk = _start;
            _endIBk = _end;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Return in a text box applies the range without closing. It also sets IsPressOK, so a
            // later close reports the current range instead of the backup.
            if (e.Source is TextBox && e.Key == Key.Return)
            {
                if (ShareElement.IsValid(this))
                {
                    if (ChangeTimeRangeEvent != null)
                    {
                        ChangeTimeRangeEvent(_timeRange.StartI, _timeRange.EndI);
                    }
                }
                this.IsPressOK = true;
                e.Handled = true;
            }
            else
            {
                return;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (IsPressOK)
            {
                if (ShareElement.IsValid(this))
                {
                    if (ChangeTimeRangeEvent != null)
                    {
                        ChangeTimeRangeEvent(_timeRange.StartI, _timeRange.EndI);
                    }
                }
            }
            else
            {
                // Closed without OK: the source already equals the backup, so there is nothing to
                // report. Otherwise listeners receive the backed-up range, while the source keeps
                // the edited values.
                if (_timeRange.StartI.Equals(_startIBk) && _timeRange.EndI.Equals(_endIBk))
                    return;
                if (ChangeTimeRangeEvent != null)
                {
                    ChangeTimeRangeEvent(_startIBk, _endIBk);
                }
            }
        }
    }

    //时间轴双向绑定、在响应窗口的时候，整形对象
    public class CTimeRange : INotifyPropertyChanged
    {
        private int _istartI;
        private int _iendI=2048;
        public int StartI
        {
            get { return _istartI; }
            set { 
                if (_istartI != value)
                {
                    _istartI = value;
                    this.OnPropertyChanged("StartI"); 
                }
            }
        }

        public int EndI
        {
            get { return _iendI; }
            set { 
                if (_iendI != value)
                {
                    _iendI = value;
                    this.OnPropertyChanged("EndI");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyname)
        {
            // Copying the delegate to a local ensures that a handler removed between the null
            // check and the call cannot make the call hit null.
            PropertyChangedEventHandler temp = PropertyChanged;
            if (temp != null)
            {
                temp(this, new PropertyChangedEventArgs(propertyname));
            }
        }
    }

    //窗口输入验证
    public class CTimeRangeValidationRule : ValidationRule
    {
        int _iMinValue;
        int _iMaxValue;
        public int MinValue
        {
            get { return _iMinValue; }
            set { _iMinValue = value; }
        }

        public int MaxValue
        {
            get { return _iMaxValue; }
            set { _iMaxValue = value; }       
        }
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int itemp;
            // Passes only text that parses as an int strictly between MinValue and MaxValue; e.g.
            // with 0 and 2048, "0" and "2048" fail while "1" and "2047" pass, and non-numeric text
            // fails with the same message.
            if (int.TryParse(value.ToString(), out itemp))
            {
                if (itemp > MinValue && itemp < MaxValue)
                {
                    return ValidationResult.ValidResult;
                }
            }
            string errstring = string.Format("当前编辑框必须输入大于{0}且小于{1}的正整数.", MinValue, MaxValue);
            return new ValidationResult(false, errstring);
        }
    }
}
