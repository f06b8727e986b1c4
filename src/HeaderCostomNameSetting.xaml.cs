/*
 * A modal dialog that asks for a name to save a header under; the caller reads IResult and
 * ModeName after the dialog closes.
 */
using System.Windows;

namespace GarroRa
{
    /// <summary>
    /// HeaderCostomNameSetting.xaml 的交互逻辑
    /// 输入保存表头用的名称：IResult 为 1 时 ModeName 为输入的名称，取消或关闭时 IResult 为 0
    /// </summary>
    public partial class HeaderCostomNameSetting : Window
    {
        public int IResult { get; set; }

        public string ModeName { get; set; }

        public HeaderCostomNameSetting()
        {
            InitializeComponent();
            IResult = 0;
            ModeName = "";
            txtModeName.Focus();
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            string strName = txtModeName.Text.Trim();
            // A name that is empty after trimming keeps the dialog open and leaves ModeName
            // unchanged, so whitespace-only input is never returned.
            if (string.IsNullOrEmpty(strName))
            {
                return;
            }

            ModeName = strName;
            IResult = 1;
            DialogResult = true;
        }
    }
}
