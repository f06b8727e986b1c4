/*
 * A list dialog that offers 15 report parameters followed by two fixed entries. OK or a
 * double-click reports the chosen entry through ChangeTextEvent and then closes the dialog.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace GarroRa
{
    /// <summary>
    /// HeaderCustom.xaml 的交互逻辑
    /// 选择表头项：第 1~15 项为参数名称表的前 15 个参数，第 16 项只改名称（值不变），第 17 项自定义名称和值；
    /// 选中后以 ChangeTextEvent(名称, 序号) 通知（序号从 1 开始）
    /// </summary>
    public partial class HeaderCustom : Window
    {
        public event ChangeTextHandler ChangeTextEvent;

        //可选参数个数
        private const int ParaItemCount = 15;

        public HeaderCustom()
        {
            InitializeComponent();

            // Keys 0 to 14 must exist in the dictionary, or the indexer throws while the window is
            // being built.
            Dictionary<int, string> dictionaryPara = CReportContents.ReportParameterDictionary();
            for (int i = 0; i < ParaItemCount; i++)
            {
                lstItems.Items.Add(dictionaryPara[i]);
            }
            lstItems.Items.Add("修改名称");
            lstItems.Items.Add("自定义名称和值");
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            ChangeItem();
        }

        private void OnItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ChangeItem();
        }

        private void ChangeItem()
        {
            int nIndex = lstItems.SelectedIndex;
            // With nothing selected, SelectedIndex is -1, so the dialog stays open and the event
            // is not raised.
            if (0 > nIndex)
            {
                return;
            }

            if (null != ChangeTextEvent)
            {
                ChangeTextEvent(lstItems.SelectedItem as string, nIndex + 1);
            }
            // DialogResult is set even when no handler is attached, so the dialog closes either
            // way.
            DialogResult = true;
        }
    }
}
