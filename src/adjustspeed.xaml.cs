/*
 * Dialog that edits one speed value together with the start and end depth of the analysis results.
 * HandleAdjustSpeed records one undo step for the profile data and the current speed, then passes
 * the new speed to the file data and refreshes the main window. Pressing Enter applies the speed
 * at once, and closing either keeps or reverts it. The depth boxes are bound directly to the
 * results object with range rules that OnDepthChanged keeps in step, so start stays within 0..end
 * and end within start..test length; the depths saved at open are restored on cancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
namespace GarroRa
{
    /// <summary>
    /// AdjustSpeed.xaml 的交互逻辑
    /// </summary>
    public partial class AdjustSpeed : Window
    {
        /// <summary>
        /// Speed at the moment the dialog opened, which cancel restores; the 3000 initializer is
        /// replaced in the constructor.
        /// </summary>
        float mudspeed = 3000;
        /// <summary>
        /// Depth range at open, written back on cancel because the bindings push edits into the
        /// results object as they are typed.
        /// </summary>
        private float _startDepthBk;
        private float _endDepthBk;

        public AdjustSpeed()
        {
            InitializeComponent();
            mudspeed = App.WaveHandleHelper.AdjustSpeed;
            txtSpeed.Text = mudspeed.ToString("0.000");
            // Subscribed here and removed in Window_Closed; while subscribed, each depth box's
            // limit follows the other box's value.
            App.myAppFile.Analysizeres.PropertyChanged += OnDepthChanged;
            _startDepthBk = App.myAppFile.Analysizeres.VStartDepth;
            _endDepthBk = App.myAppFile.Analysizeres.VEndDepth;
            SetRangeBinding();
        }

        /// <summary>
        /// Set by OK or by Enter; Window_Closed uses it to decide whether the typed speed is kept
        /// or the opening speed restored.
        /// </summary>
        bool IsPressOK;

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // OK is refused and the dialog stays open while ShareElement.IsValid returns false for
            // this window.
            if (!ShareElement.IsValid(this))
                return;
            IsPressOK = true;
            Close();
            e.Handled = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            IsPressOK = false;
            Close();
            e.Handled = true;
        }

        private void txtSpeed_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                //检查合法性，并进行设置
                float fVal;
                // Text that is not a number is ignored on Enter, leaving the dialog open with
                // nothing applied.
                if (!float.TryParse(txtSpeed.Text, out fVal))
                {
                    e.Handled = true;
                    return;
                }
                HandleAdjustSpeed(fVal);
                // Marking OK here means a later close keeps the value just applied instead of
                // restoring the opening speed.
                IsPressOK = true;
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

        private void HandleAdjustSpeed(float speed)
        {
            // Exact float comparison; an unchanged speed records no undo step and does no work.
            if (speed == App.WaveHandleHelper.AdjustSpeed)
                return;
            //记录当前值
            App.UndoOrRedo.UndoBeginOrEndPush(true);
            for (int i = 0; i < 4; i++)
            {
                ProfileDataCollections profileData = App.myAppFile.GetProfileDataByIndex(i);
                if (profileData != null)
                    App.UndoOrRedo.UndoPushType(UndoOrRedoType.ProfileData, profileData);
            }
            App.UndoOrRedo.UndoPushType(UndoOrRedoType.PropertyValue, App.WaveHandleHelper, App.WaveHandleHelper.AdjustSpeed, App.WaveHandleHelper.AdjustSpeed.GetType(), "AdjustSpeed");
            App.UndoOrRedo.UndoBeginOrEndPush(false);

            // The same value goes into both speed slots with both change flags true, and the file
            // data is updated before WaveHandleHelper.AdjustSpeed receives the new speed.
            App.myAppFile.AdjustSpeed(speed, true, speed, true);
            App.WaveHandleHelper.AdjustSpeed = speed;
            //刷新运行数据
            (Application.Current.MainWindow as MainWindow).UpdateView(2);
        }


        private void Window_Closed(object sender, EventArgs e)
        {
            // Removes the handler so the results object no longer holds a reference to this closed
            // dialog.
            App.myAppFile.Analysizeres.PropertyChanged -= OnDepthChanged;
            //检查合法性，并进行设置
            float fVal;
            // Unparsable text falls back to the current speed, which then counts as no change.
            if (!float.TryParse(txtSpeed.Text, out fVal))
                fVal = App.WaveHandleHelper.AdjustSpeed;
           
            // With OK, an unchanged speed returns early, otherwise the typed value is applied. On
            // cancel the depths are restored and, if Enter applied a different speed during the
            // dialog, the opening speed is applied again, e.g. open at 1500, Enter 1600, Cancel
            // brings it back to 1500.
            if (IsPressOK)
            {
                if (MyMath.Equal(fVal, App.WaveHandleHelper.AdjustSpeed))
                    return;
            }
            else
            {
                fVal = App.WaveHandleHelper.AdjustSpeed;
                
                App.myAppFile.Analysizeres.VStartDepth = _startDepthBk;
                App.myAppFile.Analysizeres.VEndDepth = _endDepthBk;
            
                if (MyMath.Equal(fVal, mudspeed))
                  return;
                else
                    fVal = mudspeed;
            }

            HandleAdjustSpeed(fVal);
            IsPressOK = false;
        }
        
        private void SetRangeBinding()
        {
            // Start depth is limited to 0..end depth and end depth to start depth..test length;
            // the limits are read once here and afterwards updated by OnDepthChanged.
            FloatRangeRule ruler1 = new FloatRangeRule()
            {
                Min = (0),
                Max = (App.myAppFile.Analysizeres.VEndDepth),
                Description = CLanguageHelper.FromResourceDictionary("AjustSpeedMessage.StartDepth"),
                Unit = "m"
            };
            Binding myBinding1 = new Binding("VStartDepth") {
                Source = App.myAppFile.Analysizeres,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                NotifyOnValidationError = true
            };
            myBinding1.ValidationRules.Add(ruler1);
            txtStartDepth.SetBinding(TextBox.TextProperty, myBinding1);

            // Kept so OnDepthChanged can adjust this rule's limits later.
            _rule1 = ruler1;
            
            FloatRangeRule ruler2 = new FloatRangeRule()
            {
                Min = (App.myAppFile.Analysizeres.VStartDepth),
                Max = (App.myAppFile.Analysizeres.TestLength),
                Description = CLanguageHelper.FromResourceDictionary("AjustSpeedMessage.EndDepth"),
                Unit = "m"
            };
            Binding myBinding2 = new Binding("VEndDepth")
            {
                Source = App.myAppFile.Analysizeres,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                NotifyOnValidationError = true
            };
            myBinding2.ValidationRules.Add(ruler2);
            txtEndDepth.SetBinding(TextBox.TextProperty, myBinding2);

            _rule2 = ruler2;
        }

        FloatRangeRule _rule1;
        FloatRangeRule _rule2;
        private void OnDepthChanged(object sender, PropertyChangedEventArgs e)
        {
            // A start change raises the end box's lower limit and an end change lowers the start
            // box's upper limit, e.g. setting end to 8 m means start must now lie within 0..8 m;
            // the other box is re-validated only the next time its own text changes.
            if (e.PropertyName == "VStartDepth")
            {
                _rule2.Min = App.myAppFile.Analysizeres.VStartDepth;
            }
            else if(e.PropertyName == "VEndDepth")
            {
                _rule1.Max = App.myAppFile.Analysizeres.VEndDepth;
            }
            Console.WriteLine("_rule2.Min:" + _rule2.Min.ToString());
            Console.WriteLine("_rule1.Max:" + _rule1.Max.ToString());
        }
    }

}
