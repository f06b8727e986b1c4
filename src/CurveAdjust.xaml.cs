/*
 * Edits App.DisplaySetting.MaxRadiu on a local copy bound to a validated text box, and writes the
 * copy back on close only after OK, so Cancel or any other way of closing leaves the setting
 * untouched.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GarroRa
{
    /// <summary>
    /// CurveAdjust.xaml 的交互逻辑
    /// </summary>
    public partial class CurveAdjust : Window
    {
        #region 构造函数

        public CurveAdjust()
        {
            InitializeComponent();
            // Read before the binding is set so the box opens showing the current setting; this
            // replaces the 3200 initializer.
            _maxRadiuBk = App.DisplaySetting.MaxRadiu;
            var _binding = new Binding("MaxRadiuBk") {Source = this, Converter = new IntToTextConvert()};
            // When this rule fails, the binding does not update MaxRadiuBk, so the field keeps the
            // last accepted value and that is what OK writes back.
            _binding.ValidationRules.Add(new MaxRadiuVaildation());
            txtRadiu.SetBinding(TextBox.TextProperty, _binding);
        }

        #endregion

        public int MaxRadiuBk
        {
            get { return _maxRadiuBk; }
            set { _maxRadiuBk = value; }
        }

        private bool _isPressedOk;
        private int _maxRadiuBk = 3200;

        private void OnOK(object sender, RoutedEventArgs e)
        {
            _isPressedOk = true;
            Close();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            _isPressedOk = false;
            Close();
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            if (_isPressedOk)
            {
                App.DisplaySetting.MaxRadiu = _maxRadiuBk;
            }
        }
    }
}
