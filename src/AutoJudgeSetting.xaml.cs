/*
 * Dialog for editing App.WaveHandleHelper.JudgeVoiceT. Window_Loaded shows the current value, and
 * the OK button or Enter runs CheckPutIn, setting IsPressOK and closing only on success.
 * Window_Closed writes the text back only when IsPressOK is true, so Cancel or closing the window
 * any other way leaves the setting unchanged. KewDown_AutoJudge swallows keys outside the digit
 * ranges.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace GarroRa
{
    /// <summary>
    /// AutoJudgeSetting.xaml 的交互逻辑
    /// </summary>
    public partial class AutoJudgeSetting : Window
    {
        private bool IsPressOK = false;
        /// <summary>
        /// The last accepted value; it is put back into the box whenever validation fails.
        /// </summary>
        private int freVoiceTBK = 50;

        public AutoJudgeSetting()
        {
            InitializeComponent();
        }

        private void OnBtnOK(object sender, RoutedEventArgs e)
        {
            //如果此条件满足当前声时有可能不准确故赋值前不改变当前值
            if (!CheckPutIn())
            {
                //如果不成功就不能关掉对话框
                e.Handled = true;
                return;
            }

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

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            freVoiceTBK = App.WaveHandleHelper.JudgeVoiceT;

            txtValue.Text = freVoiceTBK.ToString("");//将变量的值赋值到窗体的控件中显示
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (IsPressOK)
            {
                // Conversion relies on CheckPutIn having accepted the text before IsPressOK was
                // set.
                App.WaveHandleHelper.JudgeVoiceT = Convert.ToInt32(txtValue.Text);
            }
        }

        /// <summary>
        /// 检查参数设置，首先不能超过最大延时，另外不允许输入非数字
        /// </summary>
        /// <returns></returns>
        private bool CheckPutIn()
        {
            //不允许超过最大的采样延时，以（采样长度+间隔+最大延时）作为可以测量的最大时间
            float maxDelay = App.myAppFile.Machinepara.Interval + App.myAppFile.Machinepara.SampleLen;
            // The upper bound is Interval + SampleLen + GetMaxDelay(), e.g. 100 + 1024 + 50 =
            // 1174, so an entry of 1200 is rejected.
            maxDelay += App.myAppFile.GetMaxDelay();

            int value;
            // Empty or non-integer text fails here, and the previous value is restored.
            if (!int.TryParse(txtValue.Text, out value))
            {
                txtValue.Text = freVoiceTBK.ToString("");

                return false;
            }

            //如果输入的值不合理
            if (value * 1.0f > maxDelay)
            {
                ShareElement.ShowPromptMessage(CLanguageHelper.FromResourceDictionary("AutoJudgetMessage.AcousticTimeOutRange"));

                txtValue.Text = freVoiceTBK.ToString("");

                return false;
            }

            return true;
        }

        /// <summary>
        /// 检测键盘事件的输入，只接受主键盘和小键盘上的0-9
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KewDown_AutoJudge(object sender, KeyEventArgs e)
        {
            //回车会直接关闭窗体
            if (e.Key == Key.Enter)
            {
                //如果此条件满足当前声时有可能不准确故赋值前不改变当前值
                if (!CheckPutIn())
                {
                    //如果不成功就不能关掉对话框
                    e.Handled = true;
                    return;
                }
                IsPressOK = true;
                // The method goes on after Close; Enter lies outside the digit ranges checked
                // below, so the key still ends up marked handled.
                Close();
            }
            int i = (int)e.Key;

            if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)//判断键盘上的shift键是否被按下
            {
                // Shift combined with minus or period is suppressed explicitly.
                if (e.Key == Key.OemMinus || e.Key == Key.OemPeriod)
                {
                    e.Handled = true;
                    return;
                }
            }
            // WPF Key values 34–43 are D0–D9 and 74–83 are NumPad0–NumPad9. Any other key,
            // including Backspace and the arrows, is swallowed.
            if (((i < 74) || (i > 83)) && ((i < 34) || (i > 43)))//不是主键盘上的0-9,小键盘上的0-9
            {
                e.Handled = true;
                return;
            }

            e.Handled = false;
        }
    }
}
