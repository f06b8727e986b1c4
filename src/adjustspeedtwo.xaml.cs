/*
 * Dialog that sets either one shared speed or separate air and mud speeds, plus a critical depth
 * bound to the analysis results. Window_Loaded takes a snapshot of the speeds, the same-speed flag
 * and the critical depth, and binds the critical depth box with a 0..hole-depth rule.
 * HandleAdjustSpeed reads the boxes, records one undo step for profile data, speeds, the flag, the
 * critical depth and the sample length, then passes the speeds to the file data and refreshes the
 * main window. Enter applies at once; on close, OK applies and Cancel resets the boxes, check box
 * and critical depth to the snapshot.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;


namespace GarroRa
{
    /// <summary>
    /// AdjustSpeedTwo.xaml 的交互逻辑
    /// </summary>
    public partial class AdjustSpeedTwo : Window
    {
        /// <summary>
        /// Set by OK or Enter; Window_Closed uses it to choose between applying and resetting.
        /// </summary>
        bool _bIsPressedOK;

        /// <summary>
        /// Captured in Window_Loaded and written back into the text boxes on cancel.
        /// </summary>
        float _mudSpeedBK;
        float _airSpeedBK;
        float _maxDepth;

        /// <summary>
        /// The first is the value at open, restored on cancel; the second is the value as of the
        /// last apply, used for change detection and as the undo value.
        /// </summary>
        float _criticalDepthBK;
        float _criticalDepthLast;

        /// <summary>
        /// The first restores the check box on cancel; the second is the value recorded in undo,
        /// taken at load.
        /// </summary>
        bool _bIsSameVelocity;
        bool _bIsSameVelocityLast;

        FloatRangeRule _ruler = null;
        public AdjustSpeedTwo()
        {
            InitializeComponent();
            this.DataContext = App.myAppFile.Analysizeres;
        }

        /// <summary>
        /// Replaces any earlier rule with a fresh one bounded by _maxDepth, so Window_Loaded must
        /// set _maxDepth first. The binding names no source, so it resolves against the DataContext
        /// set in the constructor.
        /// </summary>
        private void SetCriticalBinding()
        {
            if (_ruler != null)
                _ruler = null;
            _ruler = new FloatRangeRule()
            {
                Min = (0),
                Max = (_maxDepth),
                Description = CLanguageHelper.FromResourceDictionary("AjustSpeedMessage.CriticalDepth"),
                Unit = "m"
            };
            Binding binding = new Binding("CriticalDepth")
            {
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                NotifyOnValidationError = true
            };
            binding.ValidationRules.Add(_ruler);
            txtCriticalDepth.SetBinding(TextBox.TextProperty, binding);
        }
        private void HandleAdjustSpeed()
        {
            // When checked, one speed from txtSpeed is used for both air and mud; otherwise each
            // comes from its own box.
            bool bSameSpeed = (bool)checkBox_Same.IsChecked;

            float airSpeed = 0, mudSpeed = 0;
            float lastAirSpeed = App.myAppFile.Analysizeres.AirVelocity;
            float lastMudSpeed = App.myAppFile.Analysizeres.MudVelocity;
            float curCriticalDepth = App.myAppFile.Analysizeres.CriticalDepth;
            if (bSameSpeed)
            {
                // Any unparsable box aborts the apply without recording undo or changing data.
                if (!float.TryParse(txtSpeed.Text, out airSpeed))
                    return;
                mudSpeed = airSpeed;
                // Nothing happens when both speeds and the critical depth match the last applied
                // values, so an edit to the critical depth alone still triggers the full apply.
                if (MyMath.Equal(airSpeed, lastAirSpeed) && MyMath.Equal(mudSpeed, lastMudSpeed)
                    && MyMath.Equal(_criticalDepthLast, curCriticalDepth))
                    return;
            }
            else
            {
                if (!float.TryParse(txtAirV.Text, out airSpeed))
                    return;
                if (!float.TryParse(txtMudV.Text, out mudSpeed))
                    return;
                if (MyMath.Equal(airSpeed, lastAirSpeed) && MyMath.Equal(mudSpeed, lastMudSpeed)
                    && MyMath.Equal(_criticalDepthLast, curCriticalDepth ))
                    return;

            }
            //记录当前值
            App.UndoOrRedo.UndoBeginOrEndPush(true);
            for (int i = 0; i < 4; i++)
            {
                ProfileDataCollections profileData = App.myAppFile.GetProfileDataByIndex(i);
                if (profileData != null)
                    App.UndoOrRedo.UndoPushType(UndoOrRedoType.ProfileData, profileData);
            }
            App.UndoOrRedo.UndoPushType(UndoOrRedoType.PropertyValue, App.WaveHandleHelper, App.WaveHandleHelper.AdjustSpeed, App.WaveHandleHelper.AdjustSpeed.GetType(), "AdjustSpeed");
            // Undo stores _criticalDepthLast because the bound box has already written the new
            // critical depth into the results object.
            App.UndoOrRedo.UndoPushType(UndoOrRedoType.PropertyValue, App.myAppFile.Analysizeres, _criticalDepthLast, App.myAppFile.Analysizeres.CriticalDepth.GetType(), "CriticalDepth");
            App.UndoOrRedo.UndoPushType(UndoOrRedoType.PropertyValue, App.myAppFile.Analysizeres, _bIsSameVelocityLast, App.myAppFile.Analysizeres.IsVelociySame.GetType(), "IsVelociySame");
            App.UndoOrRedo.UndoPushType(UndoOrRedoType.PropertyValue, App.myAppFile.Analysizeres, App.myAppFile.Analysizeres.AirVelocity, App.myAppFile.Analysizeres.AirVelocity.GetType(), "AirVelocity");
            App.UndoOrRedo.UndoPushType(UndoOrRedoType.PropertyValue, App.myAppFile.Analysizeres, App.myAppFile.Analysizeres.MudVelocity, App.myAppFile.Analysizeres.MudVelocity.GetType(), "MudVelocity");

            App.UndoOrRedo.UndoPushType(UndoOrRedoType.PropertyValue, App.myAppFile, App.myAppFile.VaildSampleLen, App.myAppFile.VaildSampleLen.GetType(), "VaildSampleLen");

            App.UndoOrRedo.UndoBeginOrEndPush(false);
            // In same-speed mode the mud flag is always false, so only the air change is reported;
            // e.g. air 1500 to 1600 with separate, unchanged mud gives (true, false).
            bool bAirChange = !MyMath.Equal(airSpeed, lastAirSpeed);
            bool bMudChange = (!bSameSpeed) && (!MyMath.Equal(mudSpeed, lastMudSpeed));
            App.myAppFile.AdjustSpeed(airSpeed, bAirChange, mudSpeed, bMudChange);
            App.WaveHandleHelper.AdjustSpeed = airSpeed;
            // Updating the snapshot and the stored velocities makes a second call with the same
            // input return early, as happens when Enter is followed by OK.
            _criticalDepthLast = curCriticalDepth;
            App.myAppFile.Analysizeres.AirVelocity = airSpeed;
            App.myAppFile.Analysizeres.MudVelocity = mudSpeed;
            //刷新运行数据
            (Application.Current.MainWindow as MainWindow).UpdateView(2);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {

            _bIsPressedOK = true;
            Close();
            e.Handled = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _bIsPressedOK = false;
            Close();
            e.Handled = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _bIsSameVelocity = App.myAppFile.Analysizeres.IsVelociySame;
            _bIsSameVelocityLast = _bIsSameVelocity;
            // The air speed is read from WaveHandleHelper rather than the results object; in
            // same-speed mode the mud box shows that same value.
            _airSpeedBK = App.WaveHandleHelper.AdjustSpeed;
            if (_bIsSameVelocity)
                _mudSpeedBK = _airSpeedBK;
            else
                _mudSpeedBK = App.myAppFile.Analysizeres.MudVelocity;
            txtSpeed.Text = _airSpeedBK.ToString();
            txtMudV.Text = _mudSpeedBK.ToString();
            txtAirV.Text = txtSpeed.Text;

            // Hole depth is shown as the end depth and also serves as the critical depth rule's
            // upper limit.
            _maxDepth = App.myAppFile.Experimentpara.Holedeep;
            txtEndDepth.Text = _maxDepth.ToString();
            //critical
            _criticalDepthBK = App.myAppFile.Analysizeres.CriticalDepth;
            _criticalDepthLast = _criticalDepthBK;
            SetCriticalBinding();

        }

        private void Window_Closed(object sender, EventArgs e)
        {
            //退出
            if (!_bIsPressedOK)
            {
                // Cancel resets the controls and the critical depth only; the speeds held in the
                // data are not changed here.
                checkBox_Same.IsChecked = _bIsSameVelocity;
                App.myAppFile.Analysizeres.CriticalDepth = _criticalDepthBK;
                txtAirV.Text = _airSpeedBK.ToString();
                txtMudV.Text = _mudSpeedBK.ToString();
                txtSpeed.Text = txtAirV.Text;
            }
            else
                HandleAdjustSpeed();

        }

        private void txtSpeed_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                //检查合法性，并进行设置
                HandleAdjustSpeed();
                // Marks OK so that closing the window without Cancel applies rather than resets.
                _bIsPressedOK = true;
                e.Handled = true;
                return;
            }
            else
            {
                int nKeyAccess = (int)e.Key;
                // With Shift held, the period key is blocked even though the plain period key
                // passes the filter below.
                if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    if (e.Key == Key.OemMinus || e.Key == Key.OemPeriod)
                    {
                        e.Handled = true;
                        return;
                    }
                }

                // Only digits and the decimal point get through; every other key is swallowed,
                // including minus, so a negative speed cannot be typed.
                if (nKeyAccess == (int)Key.Decimal || nKeyAccess == (int)Key.OemPeriod ||
                    (nKeyAccess >= (int)Key.NumPad0 && nKeyAccess <= (int)Key.NumPad9) ||
                    (nKeyAccess >= (int)Key.D0 && nKeyAccess <= (int)Key.D9))
                {
                    e.Handled = false;
                    return;
                }
                else
                {
                    e.Handled = true;
                    return;
                }
            }

        }
    }
}
