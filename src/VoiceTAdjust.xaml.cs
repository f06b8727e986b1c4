/*
 * Edits App.WaveHandleHelper.AmendTime. The value at creation is kept as a backup. Enter validates
 * and applies a typed value at once. Closing applies the typed value after OK or restores the
 * backup after Cancel. Every change goes through HandleAmendTime, which records undo entries and
 * then calls timeAmend for the ticked channels. IsPressOK, set by Enter, OK and Cancel, tells
 * Window_Closed which outcome to carry out.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using _3DTools;
using Microsoft.Win32;
using System.Windows.Threading;

namespace GarroRa
{
    public partial class VoiceTAdjust : Window
    {
        private float AmendTbackup = 0;
        private bool IsPressOK = false;
        public VoiceTAdjust()
        {
            InitializeComponent();
            AmendTbackup = App.WaveHandleHelper.AmendTime;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            float AmendTime;
            // An invalid entry falls back to the live value, which then compares equal below, so
            // nothing changes.
            if (!TryGetAmendTime(out AmendTime))
                AmendTime = App.WaveHandleHelper.AmendTime;
            // Enter also sets IsPressOK, so closing by the window frame after an Enter keeps the
            // applied value.
            if (IsPressOK == true)
            {
                if (AmendTime.CompareTo(App.WaveHandleHelper.AmendTime) == 0)
                    return;
            }
            else
            {
                // The live value differs from the backup only if Enter applied something during
                // this session. In that case the backup is re-applied through the same
                // undo-recorded path.
                AmendTime = App.WaveHandleHelper.AmendTime;
                if (AmendTime.CompareTo(AmendTbackup) == 0)
                    return;
                AmendTime = AmendTbackup;
            }

            HandleAmendTime(AmendTime);
            IsPressOK = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtValue.Text = AmendTbackup.ToString("0.00");
        }

        /// <summary>
        /// 解析输入的声时修正值：须为数字，且在正负采样时长之内
        /// </summary>
        private bool TryGetAmendTime(out float AmendTime)
        {
            bool isNumber = float.TryParse(txtValue.Text, out AmendTime);
            // Both limits are excluded. With 200 samples at Interval 0.5 the limit is 100, so 99.9
            // and -99.9 pass while 100 and -100 fail.
            float MistakeTime = App.myAppFile.Machinepara.SampleLen * App.myAppFile.Machinepara.Interval;
            if (!isNumber || AmendTime <= 0-MistakeTime || AmendTime >= MistakeTime)
                return false;
            return true;
        }

        private void txtValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {//输入回车解析数据
                float AmendTime;
                if (!TryGetAmendTime(out AmendTime))
                {
                    // The box is reset to the live value, not to the backup.
                    ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("VoiceTAdjustMessage.NewAcousticTimeInvalid"));
                    txtValue.Text = App.WaveHandleHelper.AmendTime.ToString("0.00");
                    e.Handled = true;
                    return;
                }
                HandleAmendTime(AmendTime);
                IsPressOK = true;
                e.Handled = true;
                return;
            }

            // Shift with minus or period is swallowed. The four minus and period codes and the
            // ranges 74-83 and 34-43 reach e.Handled = false, while every other key is marked
            // handled in the default branch.
            int key = (int)e.Key;
            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                if (e.Key == Key.OemMinus || e.Key == Key.OemPeriod)
                {
                    e.Handled = true;       //屏蔽shift+减号、shift+句点
                    return;
                }
            }

            switch (key)
            {
                case 88: //数字键盘区"."键
                {
                    break;
                }
                case 144: //"."键
                {
                    break;
                }
                case 87: //数字键盘区"-"键
                {
                    break;
                }
                case 143: //"-"键
                {
                    break;
                }
                default:
                    {
                        if ((key >= 74) && (key <= 83))
                        {
                            break;
                        }
                        else if ((key >= 34) && (key <= 43))
                        {
                            break;
                        }
                        else
                        {
                            e.Handled = true;
                        }
                        return;
                    }
            }

            e.Handled = false;
        }

        private void HandleAmendTime(float AmendTime)
        {
            // The AmendTime entry is pushed before the assignment further down, so it holds the
            // old value.
            App.UndoOrRedo.UndoBeginOrEndPush(true);

            //加入四通道记录
            for (int iIndex = 0; iIndex < 4; iIndex++)
            {
                // All four channels are recorded whichever boxes are ticked; only those returning
                // null are skipped.
                ProfileDataCollections ProfileData = App.myAppFile.GetProfileDataByIndex(iIndex);
                if (ProfileData != null)
                    App.UndoOrRedo.UndoPushType(UndoOrRedoType.ProfileData, ProfileData);
            }

            App.UndoOrRedo.UndoPushType(UndoOrRedoType.PropertyValue, App.WaveHandleHelper, App.WaveHandleHelper.AmendTime, App.WaveHandleHelper.AmendTime.GetType(), "AmendTime");
            App.UndoOrRedo.UndoBeginOrEndPush(false);

            bool[] ProfileChecked = new bool[4];
            GetProfileChecked(ProfileChecked);
            App.myAppFile.timeAmend(AmendTime, false, ProfileChecked);
            App.WaveHandleHelper.AmendTime = AmendTime;
            ProfileChecked = null;
            (Application.Current.MainWindow as MainWindow).UpdateView(2);
        }

        private void OnBtnOK(object sender, RoutedEventArgs e)
        {
            IsPressOK = true;
            Close();
            e.Handled = true;
        }

        private void OnBtnCancel(object sender, RoutedEventArgs e)
        {
            IsPressOK = false;
            Close();
            e.Handled = true;
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            bool bChecked = SelectAll.IsChecked.Value;
            SelectX.IsChecked = bChecked;
            SelectX1.IsChecked = bChecked;
            SelectY.IsChecked = bChecked;
            SelectY1.IsChecked = bChecked;
        }

        private bool GetProfileChecked(bool[] ProfileChecked)
        {
            // Buffer.ByteLength over sizeof(bool), which is 1, equals the array length. Null or
            // short arrays are left untouched, and the callers ignore the result. IsChecked.Value
            // throws if a box is indeterminate (null).
            if (ProfileChecked == null || Buffer.ByteLength(ProfileChecked) / sizeof(bool) < 4)
                return false;

            ProfileChecked[0] = SelectX.IsChecked.Value;
            ProfileChecked[1] = SelectX1.IsChecked.Value;
            ProfileChecked[2] = SelectY.IsChecked.Value;
            ProfileChecked[3] = SelectY1.IsChecked.Value;
            return true;
        }

        private void SelectPart_Click(object sender, RoutedEventArgs e)
        {
            bool[] ProfileChecked = new bool[4];
            GetProfileChecked(ProfileChecked);
            // SelectAll is ticked only when all four boxes are ticked.
            if (!ProfileChecked[0] || !ProfileChecked[1] || !ProfileChecked[2] || !ProfileChecked[3])
                SelectAll.IsChecked = false;
            else
                SelectAll.IsChecked = true;
        }
    }
}
