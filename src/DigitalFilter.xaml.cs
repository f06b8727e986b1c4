/*
 * Saves the shared wave helper's high and low filter flags and cutoffs when the dialog opens. On
 * close, it writes those saved values back unless the dialog was confirmed, so changes made while
 * it was open are kept only after OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GarroRa
{
    /// <summary>
    /// DigitalFilter.xaml 的交互逻辑
    /// </summary>
    public partial class DigitalFilter : Window
    {
        bool IsHigh;
        bool IsLow;
        int HighFilter = 20;
        int LowFilter = 60;

        public DigitalFilter()
        {
            // This runs before InitializeComponent, so nothing the window sets up can change the
            // saved values first.
            IsHigh = App.WaveHandleHelper.IsHighFilter;
            IsLow = App.WaveHandleHelper.IsLowFilter;
            HighFilter = App.WaveHandleHelper.HighFilter;
            LowFilter = App.WaveHandleHelper.LowFilter;

            InitializeComponent();
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }


        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing without OK or Cancel leaves DialogResult null, and that case restores the
            // saved values just as Cancel does.
            if (this.DialogResult == null || (bool)this.DialogResult == false)
            {
                App.WaveHandleHelper.IsHighFilter = IsHigh;
                App.WaveHandleHelper.IsLowFilter = IsLow;
                App.WaveHandleHelper.HighFilter = HighFilter;
                App.WaveHandleHelper.LowFilter = LowFilter;
            }
        }
    }
}
