/*
 * Shows a modal dialog that edits the exponential amplification settings (on/off, start point,
 * exponent) held in App.DisplaySetting. The bound CExpNode holds the edited start and exponent,
 * and private fields remember the values as they were when the dialog opened. Pressing Enter in a
 * text box or clicking the checkbox applies the edit at once through HandleExpAmlify. That method
 * records an undo group, writes the settings, reprocesses the wave and refreshes the main window.
 * On close, OnWindow_Close either keeps what was applied or restores the opening values and
 * applies them again, depending on IsPressOK.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;

namespace GarroRa
{
    public partial class ExpAmplify : Window
    {
        /// <summary>
        /// Current on/off choice taken from the checkbox; HandleExpAmlify writes this value, not
        /// the checkbox, into DisplaySetting.IsExpAmplify.
        /// </summary>
        private bool EnableExpAmplify;
        /// <summary>
        /// Snapshot of the three settings as they were when the dialog opened; OnWindow_Close uses
        /// them to detect and undo changes that were applied before Cancel.
        /// </summary>
        private bool EnableExpAmplifyBk;
        private int ExpAmplifyStartTBk;
        private int ExpAmpifyValueBk;
        /// <summary>
        /// Set by OK or by a successful Enter, and cleared by Cancel and at the end of
        /// OnWindow_Close; it selects the keep path or the restore path on close.
        /// </summary>
        private bool IsPressOK;

        /// <summary>
        /// Binding source for both text boxes; its values feed every HandleExpAmlify call.
        /// </summary>
        private CExpNode _ExpNode;

        public ExpAmplify()
        {
            InitializeComponent();

            // The exponent is raised to at least 1 for editing, so a stored 0 opens as 1, while
            // the backup below keeps the raw stored 0.
            _ExpNode = new CExpNode() { StartI = App.DisplaySetting.ExpamplifyST, Exp = Math.Max(1, App.DisplaySetting.ExpamlifyValue) };
            this.DataContext = _ExpNode;

            ExpAmplifyStartTBk = App.DisplaySetting.ExpamplifyST;
            ExpAmpifyValueBk = App.DisplaySetting.ExpamlifyValue;
            EnableExpAmplify = EnableExpAmplifyBk = App.DisplaySetting.IsExpAmplify;
            checkExpAmplify.IsChecked = EnableExpAmplify;
            EnableChild(EnableExpAmplify);

            Binding bindingst = new Binding("StartI");
            // PropertyChanged pushes each keystroke into _ExpNode, so pressing Enter can apply the
            // typed value without the text box losing focus first.
            bindingst.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            bindingst.NotifyOnValidationError = true;
            bindingst.Converter = new IntToTextConvert();
            // Start point limits run from 0 to the machine's sample length.
            bindingst.ValidationRules.Add(new CTimeRangeValidationRule() { MinValue = 0, MaxValue = App.myAppFile.Machinepara.SampleLen });
            txtStartT.SetBinding(TextBox.TextProperty, bindingst);

            Binding bindingexp = new Binding("Exp");
            bindingexp.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            bindingexp.NotifyOnValidationError = true;
            bindingexp.Converter = new IntToTextConvert();
            // Exponent limits run from 1 to 100.
            bindingexp.ValidationRules.Add(new CTimeRangeValidationRule() { MinValue = 1,
                                                                            MaxValue = 100 });
            txtExp.SetBinding(TextBox.TextProperty, bindingexp);
        }

        private void OnBtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Unless ShareElement.IsValid accepts the window, the dialog stays open and IsPressOK
            // stays unchanged.
            if (!ShareElement.IsValid(this))
            {
                return;
            }
            IsPressOK = true;
            this.Close();
        }

        private void OnBtnCancel_Click(object sender, RoutedEventArgs e)
        {
            IsPressOK = false;
            this.Close();
        }

        /// <summary>
        /// A checkbox click applies at once instead of waiting for OK.
        /// </summary>
        private void OnBtncheckExpAmplify_Click(object sender, RoutedEventArgs e)
        {
            EnableExpAmplify = checkExpAmplify.IsChecked.Value;
            EnableChild(EnableExpAmplify);

            // Turning the feature off applies without validation, because the text values are then
            // not in use; turning it on applies only when the window passes ShareElement.IsValid.
            if (!EnableExpAmplify || ShareElement.IsValid(this))
            {
                HandleExpAmlify(_ExpNode.StartI, _ExpNode.Exp);
            }
        }

        private void EnableChild(bool bEnable)
        {
            // OK and Cancel are switched together with the inputs, so when the feature is off the
            // dialog closes only through the window frame.
            labelST.IsEnabled = bEnable;
            txtStartT.IsEnabled = bEnable;
            txtExp.IsEnabled = bEnable;
            btnOk.IsEnabled = bEnable;
            btnCancel.IsEnabled = bEnable;
        }

        private void OnWindow_Close(object sender, EventArgs e)
        {
            // When the feature is off at close, nothing is restored or reapplied.
            if (!EnableExpAmplify) { return; }

            if (IsPressOK)
            {
                // OK path: when the edited values already match the stored settings, for example
                // after Enter applied them, no second apply is done.
                if ((_ExpNode.StartI == App.DisplaySetting.ExpamplifyST)
                    && (_ExpNode.Exp == App.DisplaySetting.ExpamlifyValue))
                {
                    return;
                }
            }
            else
            {
                // Cancel or frame-close path: when the stored settings still equal the opening
                // snapshot, nothing was applied, so nothing needs to be undone.
                if ((App.DisplaySetting.IsExpAmplify == EnableExpAmplifyBk) && (App.DisplaySetting.ExpamplifyST == ExpAmplifyStartTBk)
                    && (App.DisplaySetting.ExpamlifyValue == ExpAmpifyValueBk))
                {
                    return;
                }
                // Example: opened with start 10 and exponent 2, then the user typed 20 and pressed
                // Enter. The stored start 20 differs from backup 10, so the node returns to 10 and
                // 2 and is applied again.
                EnableExpAmplify = EnableExpAmplifyBk;
                _ExpNode.StartI = ExpAmplifyStartTBk;
                _ExpNode.Exp = ExpAmpifyValueBk;
            }
            HandleExpAmlify(_ExpNode.StartI, _ExpNode.Exp);
            IsPressOK = false;
        }

        /// <summary>
        /// The undo records are pushed before any setting is assigned, so the undo group holds the
        /// old profile data and the old values of all three properties.
        /// </summary>
        private void HandleExpAmlify(int startT, int Exp)
        {
            UndoOrRedo UndoHelper = App.UndoOrRedo;
            // The true/false pair around the pushes groups them into one undo step.
            UndoHelper.UndoBeginOrEndPush(true);
            // Profiles whose data is null are skipped, so the undo step holds only profiles that
            // exist.
            for (int i = 0; i < (int)ConstFactor.Profile_count; i++)
            {
                ProfileDataCollections profileData = App.myAppFile.GetProfileDataByIndex(i);
                if (profileData != null)
                {
                    UndoHelper.UndoPushType(UndoOrRedoType.ProfileData, profileData);
                }
            }
            UndoHelper.UndoPushType(UndoOrRedoType.PropertyValue, App.DisplaySetting, App.DisplaySetting.IsExpAmplify, App.DisplaySetting.IsExpAmplify.GetType(), "IsExpAmplify");
            UndoHelper.UndoPushType(UndoOrRedoType.PropertyValue, App.DisplaySetting, App.DisplaySetting.ExpamplifyST, App.DisplaySetting.ExpamplifyST.GetType(), "ExpamplifyST");
            UndoHelper.UndoPushType(UndoOrRedoType.PropertyValue, App.DisplaySetting, App.DisplaySetting.ExpamlifyValue, App.DisplaySetting.ExpamlifyValue.GetType(), "ExpamlifyValue");

            UndoHelper.UndoBeginOrEndPush(false);

            App.DisplaySetting.IsExpAmplify = EnableExpAmplify;
            App.DisplaySetting.ExpamplifyST = startT;
            App.DisplaySetting.ExpamlifyValue = Exp;
            // The wave is recomputed with the current interval and the filter settings, with the
            // filter frequencies multiplied by ConstFactor.Kilo, plus the new amplification
            // values.
            App.myAppFile.HandleDigitalWave(App.myAppFile.Machinepara.Interval, 
                                            App.WaveHandleHelper.IsLowFilter, App.WaveHandleHelper.LowFilter * (int)ConstFactor.Kilo, 
                                            App.WaveHandleHelper.IsHighFilter, App.WaveHandleHelper.HighFilter * (int)ConstFactor.Kilo,
                                            App.DisplaySetting.IsExpAmplify, App.DisplaySetting.ExpamplifyST, App.DisplaySetting.ExpamlifyValue);
            (Application.Current.MainWindow as MainWindow).UpdateView(2);
        }

        #region ExpAmplify Binding Value
        private void OnTxTTKey_Down(object sender, KeyEventArgs e)
        {
            // Enter applies the values without closing and counts as OK, so a later close with
            // unchanged values skips the reapply.
            if (e.Key == Key.Enter)
            {
                if (ShareElement.IsValid(this))
                {
                    HandleExpAmlify(_ExpNode.StartI, _ExpNode.Exp);
                    IsPressOK = true;
                }
                e.Handled = true;
                return;
            }

            int iKey = (int)e.Key;
            // With Shift held, the minus and period keys are blocked before the code whitelist
            // below is checked.
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                if (e.Key == Key.OemMinus || e.Key == Key.OemPeriod)
                {
                    e.Handled = true;
                    return;
                }
            }
            // Any key whose code is not in these listed values is marked handled, so the text box
            // never receives it.
            if ((iKey >= 34 && iKey <= 43) || (iKey >= 74 && iKey <= 83)
                || iKey == 144 || iKey == 88)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }
        #endregion
    }

    /// <summary>
    /// Editable start/exponent pair used as the dialog's binding source; each setter raises
    /// PropertyChanged only when the value actually changes.
    /// </summary>
    public class CExpNode : INotifyPropertyChanged
    {
        int _iStartI;
        public int StartI
        {
            get { return _iStartI; }
            set
            {
                if (_iStartI != value)
                {
                    _iStartI = value;
                    OnPropertyChanged("StartI");
                }
            }
        }

        /// <summary>
        /// The exponent starts at 1, the lowest value the exponent validation rule allows.
        /// </summary>
        int _iExp = 1;
        public int Exp
        {
            get
            {
                return _iExp;
            }
            set
            {
                if (_iExp != value)
                {
                    _iExp = value;
                    OnPropertyChanged("Exp");
                }
            }
        }
        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyname)
        {
            // The handler is copied to a local so the null check and the call see the same
            // delegate.
            PropertyChangedEventHandler temp = this.PropertyChanged;
            if (temp != null)
            {
                temp(this, new PropertyChangedEventArgs(propertyname));
            }
        }
        #endregion
    }
    
}
